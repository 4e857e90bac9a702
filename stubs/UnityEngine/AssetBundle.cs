// Stand-in for Unity's AssetBundle and AssetBundleRequest. A bundle is a file in the stand-in's
// own format, UTF-8 JSON:
//   {"assets": {"<asset name>": <asset>, ...}}
// An <asset> is written as a Resources ".asset" file is ({"$class": "Full.Type.Name", ...its
// serialized fields}, see AssetJson in Resources.cs), with an optional "name" (else the asset's
// key is its name). Two classes take other keys: "UnityEngine.TextAsset" holds "text";
// "UnityEngine.GameObject" (a prefab) holds "components", a list of components in that same
// form. A prefab is not in the scene and wakes no component until it is instantiated.
// The framework's asset bundles also hold "header", a LanleVan.Framework.AssetBundles
// BundleHeaderTable whose "Assets" list each asset's key ("AssetGuid"), exported file name
// ("AssetHint") and assembly-qualified type ("AssetType"); a scene bundle has no header.
// Assets are read when first loaded; Load returns the same object each time.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed partial class AssetBundle : Object
    {
        private Dictionary<string, JObject> _entries;
        private readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        internal static AssetBundle FromBytes(byte[] bytes, string source)
        {
            try
            {
                JObject assets = (JObject)JObject.Parse(Encoding.UTF8.GetString(bytes))["assets"];
                AssetBundle bundle = new AssetBundle { _entries = new Dictionary<string, JObject>() };
                foreach (JProperty p in assets.Properties()) bundle._entries[p.Name] = (JObject)p.Value;
                bundle.name = source;
                return bundle;
            }
            catch (Exception e)
            {
                Debug.LogError("The asset bundle '" + source + "' can't be loaded: " + e.Message);
                return null;
            }
        }

        public bool Contains(string name) { return _entries != null && _entries.ContainsKey(name); }

        public Object Load(string name) { return Load(name, typeof(Object)); }

        public Object Load(string name, Type type)
        {
            if (!Contains(name)) return null;
            Object asset;
            if (!_loaded.TryGetValue(name, out asset)) _loaded[name] = asset = Read(_entries[name], name);
            return asset != null && (type ?? typeof(Object)).IsInstanceOfType(asset) ? asset : null;
        }

        public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { asset = Load(name, type) }; }

        /// <summary>Frees the bundle; with unloadAllLoadedObjects the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object asset in _loaded.Values) DestroyImmediate(asset);
            _loaded.Clear();
            _entries = null;
        }

        private static Object Read(JObject data, string key)
        {
            string name = (string)data["name"] ?? key;
            string className = (string)data["$class"];
            if (className == "UnityEngine.TextAsset") return new TextAsset((string)data["text"]) { name = name };
            if (className != "UnityEngine.GameObject") return AssetJson.Read(data.ToString(), name);
            GameObject prefab = new GameObject(name);
            Engine.RemoveRoot(prefab);
            foreach (JObject c in (JArray)data["components"] ?? new JArray())
            {
                Component component = AssetJson.Read(c.ToString(), name) as Component;
                if (component == null) continue;
                component._gameObject = prefab;
                prefab._components.Add(component);
            }
            return prefab;
        }
    }

    public sealed partial class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
