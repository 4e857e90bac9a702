// Stand-in for Unity's Resources and asset types (TextAsset, Texture, Texture2D, Sprite, Font).
// Assets are files under a "Resources" folder beside the built assembly (or a folder a host
// adds). A "*.asset" file is a ScriptableObject stored as JSON: "$class" names its class and the
// other keys are its serialized fields; the asset's name is its file name. .txt, .json, .bytes
// (and other text files) load as TextAssets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        private readonly byte[] _bytes;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { _bytes = System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(_bytes); } }
        public byte[] bytes { get { return _bytes; } }
        public override string ToString() { return text; }
    }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }

    public sealed partial class Texture2D : Texture
    {
        private Color[] _pixels;
        public TextureFormat format { get; private set; }
        /// <summary>
        /// Always 1 here, even for a texture made with mipmaps, where Unity would count the whole
        /// mip chain.
        /// </summary>
        public int mipmapCount { get { return 1; } }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipmap flag is ignored here; Unity builds a mip chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            base.width = width; base.height = height; this.format = format;
            _pixels = new Color[Math.Max(0, width * height)];
        }

        /// <summary>
        /// A new 4x4 texture on each read; Unity hands back one shared built-in texture.
        /// </summary>
        public static Texture2D whiteTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray()); return t; } }
        public static Texture2D blackTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels(Enumerable.Repeat(Color.black, 16).ToArray()); return t; } }

        /// <summary>
        /// Out-of-range coordinates always clamp here, whatever wrapMode says; Unity repeats them
        /// when the wrap mode is Repeat.
        /// </summary>
        public Color GetPixel(int x, int y) { return _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = c; }
        public Color[] GetPixels() { return (Color[])_pixels.Clone(); }
        public Color[] GetPixels(int mipLevel) { return GetPixels(); }
        public Color32[] GetPixels32() { return _pixels.Select(c => (Color32)c).ToArray(); }
        public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
        public void SetPixels(Color[] colors, int mipLevel)
        {
            if (colors == null || colors.Length != _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, _pixels, colors.Length);
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors) { SetPixels(colors.Select(c => (Color)c).ToArray()); }
        /// <summary>
        /// Empty: pixels live only in this array, while Unity uploads them to the GPU here.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int w, int h) { width = w; height = h; _pixels = new Color[w * h]; return true; }
        /// <summary>
        /// Decodes nothing: size and pixels stay as they were and the result only says whether data
        /// is non-empty, where Unity decodes PNG or JPG data and resizes the texture to fit.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        /// <summary>
        /// Always an empty array, unlike Unity, which returns the texture encoded as PNG.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
    }

    public sealed partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot is dropped here; Unity keeps it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
    }

    public sealed partial class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize { get; set; }
    }

    public static partial class Resources
    {
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<string> Folders = new List<string>();
        private static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };

        static Resources() { Engine.OnReset += () => _cache.Clear(); }

        private static IEnumerable<string> Roots()
        {
            List<string> dirs = new List<string>(Folders);
            dirs.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"));
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic || a.GlobalAssemblyCache) continue;
                string location;
                try { location = a.Location; } catch (NotSupportedException) { continue; }
                if (string.IsNullOrEmpty(location)) continue;
                dirs.Add(Path.Combine(Path.GetDirectoryName(location), "Resources"));
            }
            return dirs.Select(Path.GetFullPath).Distinct().Where(Directory.Exists);
        }

        private static bool IsAssetFile(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            return ext == ".asset" || TextExtensions.Contains(ext);
        }

        private static string Relative(string root, string file)
        {
            string rel = file.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar, '/').Replace('\\', '/');
            return rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
        }

        private static IEnumerable<Object> Find(string path, Type type, bool all)
        {
            path = (path ?? string.Empty).Replace('\\', '/').Trim('/');
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (!all) foreach (Object held in FindInMemory(path, type)) yield return held;
            foreach (string root in Roots())
            {
                foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (!IsAssetFile(file)) continue;
                    string rel = Relative(root, file);
                    bool match = all ? (path.Length == 0 || rel.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase) || string.Equals(rel, path, StringComparison.OrdinalIgnoreCase))
                                     : string.Equals(rel, path, StringComparison.OrdinalIgnoreCase);
                    if (!match || !seen.Add(rel + Path.GetExtension(file))) continue;
                    Object asset = LoadFile(file);
                    if (asset != null && type.IsInstanceOfType(asset)) yield return asset;
                }
            }
        }

        private static Object LoadFile(string file)
        {
            Object asset;
            if (_cache.TryGetValue(file, out asset) && asset != null) return asset;
            string name = Path.GetFileNameWithoutExtension(file);
            if (Path.GetExtension(file).ToLowerInvariant() == ".asset")
                asset = AssetJson.Read(File.ReadAllText(file), name);
            else
            {
                asset = new TextAsset(File.ReadAllBytes(file));
                asset.name = name;
            }
            _cache[file] = asset;
            return asset;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance) { return Find(path, systemTypeInstance, false).FirstOrDefault(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance) { return Find(path, systemTypeInstance, true).ToArray(); }
        public static T[] LoadAll<T>(string path) where T : Object { return Find(path, typeof(T), true).Cast<T>().ToArray(); }
        /// <summary>
        /// Does nothing here, while Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// Unloads nothing and just returns a new AsyncOperation, unlike Unity, which frees assets
        /// no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    /// <summary>
    /// The JSON form of a serialized asset, shared by Resources and AssetBundle: an object whose
    /// "$class" names the class and whose other keys are the serialized fields.
    /// </summary>
    internal static class AssetJson
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        internal static Object Read(string json, string name)
        {
            JObject data = JObject.Parse(json);
            string className = (string)data["$class"];
            Type type = className == null ? null : Engine.FindType(className);
            if (type == null || !typeof(Object).IsAssignableFrom(type))
            {
                Debug.LogWarning("Asset " + name + " names an unknown class: " + className);
                return null;
            }
            data.Remove("$class");
            Object asset = (Object)Activator.CreateInstance(type, true);
            JsonConvert.PopulateObject(data.ToString(), asset, Settings);
            FillNulls(asset, 0);
            asset.name = name;
            ScriptableObject so = asset as ScriptableObject;
            if (so != null) Engine.SendAssetAwake(so);
            return asset;
        }

        /// <summary>Unity never leaves a serialized list, array or [Serializable] class null after loading.</summary>
        private static void FillNulls(object target, int depth)
        {
            if (target == null || depth > 7) return;
            for (Type t = target.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Engine.IsSerialized(f) || typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(string) || f.FieldType.IsValueType) continue;
                    object value = f.GetValue(target);
                    if (value == null)
                    {
                        if (f.FieldType.IsArray) value = Array.CreateInstance(f.FieldType.GetElementType(), 0);
                        else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(f.FieldType);
                        else if (f.FieldType.IsSerializable && !f.FieldType.IsAbstract && !typeof(Delegate).IsAssignableFrom(f.FieldType)) value = FormatterServices.GetUninitializedObject(f.FieldType);
                        else continue;
                        f.SetValue(target, value);
                    }
                    if (value is System.Collections.IEnumerable)
                        foreach (object item in (System.Collections.IEnumerable)value) { if (item != null && !item.GetType().IsValueType && !(item is string) && !(item is Object)) FillNulls(item, depth + 1); }
                    else FillNulls(value, depth + 1);
                }
        }

        internal static string Write(Object asset)
        {
            JObject data = JObject.FromObject(asset, JsonSerializer.Create(Settings));
            data.AddFirst(new JProperty("$class", asset.GetType().FullName));
            return data.ToString();
        }

        /// <summary>Unity's rule: public or [SerializeField] fields, no properties; Unity object references stay null.</summary>
        private class UnityFieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (Engine.IsSerialized(f) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                if (typeof(Object).IsAssignableFrom(p.PropertyType)) p.Ignored = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.DefaultCreatorNonPublic = true;
                // No constructor runs for a class without a parameterless one (its other constructors are not Unity's to call).
                if (!objectType.IsAbstract && !objectType.IsInterface && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    contract.DefaultCreator = () => FormatterServices.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }
        }
    }
}
