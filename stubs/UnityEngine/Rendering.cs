// Stand-in for Unity's Material, Shader, GL, Gizmos and Resolution. Materials hold their named
// colours and texture offsets/scales; shaders are found by name; GL lines and gizmos are not
// drawn but recorded (in world space) for a host to read through StandIn.Drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public sealed partial class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _known = new Dictionary<string, Shader>();

        private Shader(string name) { this.name = name; }

        /// <summary>A built-in shader, or the first one made from source with that name; null for others.</summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (_known.TryGetValue(name, out s)) return s;
            // Only "Diffuse" or a name already made from source is found here; Unity finds any
            // shader included in the build.
            return name == "Diffuse" ? Known(new Shader(name)) : null;
        }

        internal static Shader FromSource(string source)
        {
            Match m = Regex.Match(source ?? string.Empty, "Shader\\s*\"([^\"]*)\"");
            Shader s = new Shader(m.Success ? m.Groups[1].Value : string.Empty);
            return _known.ContainsKey(s.name) ? s : Known(s);
        }

        private static Shader Known(Shader s) { _known[s.name] = s; return s; }
    }

    public partial class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>(), _scales = new Dictionary<string, Vector2>();

        public Shader shader { get; set; }

        /// <summary>A material with a new shader made from this source.</summary>
        public Material(string contents) { shader = Shader.FromSource(contents); }
        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors);
            _offsets = new Dictionary<string, Vector2>(source._offsets);
            _scales = new Dictionary<string, Vector2>(source._scales);
        }

        public Color GetColor(string propertyName) { Color c; return _colors.TryGetValue(propertyName, out c) ? c : Color.black; }
        public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }
        public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return _offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { _offsets[propertyName] = offset; }
        public Vector2 GetTextureScale(string propertyName) { Vector2 v; return _scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }
        public void SetTextureScale(string propertyName, Vector2 scale) { _scales[propertyName] = scale; }
        /// <summary>
        /// Always reports success without setting up any pass, whereas Unity activates the pass for
        /// drawing and returns false when nothing should be rendered.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    /// <summary>One recorded GL segment or gizmo: its kind, points (world space), colour and any text.</summary>
    public sealed class Drawing
    {
        public string Kind;
        public Vector3[] Points;
        public Color Color;
        public string Text;
        public override string ToString() { return Kind + " " + string.Join(" ", System.Array.ConvertAll(Points, p => p.ToString())) + " " + Color + " " + Text; }
    }

    public static partial class GL
    {
        public const int LINES = 1;
        private static readonly Stack<Matrix4x4> _stack = new Stack<Matrix4x4>();
        private static readonly List<Vector3> _vertices = new List<Vector3>();
        private static Matrix4x4 _matrix = Matrix4x4.identity;
        private static Color _color = UnityEngine.Color.white;
        private static int _mode;

        public static void PushMatrix() { _stack.Push(_matrix); }
        public static void PopMatrix() { _matrix = _stack.Count > 0 ? _stack.Pop() : Matrix4x4.identity; }
        public static void MultMatrix(Matrix4x4 m) { _matrix = _matrix * m; }
        public static void Begin(int mode) { _mode = mode; _vertices.Clear(); }
        public static void Color(Color c) { _color = c; }
        public static void Vertex(Vector3 v) { _vertices.Add(_matrix.MultiplyPoint(v)); }

        /// <summary>Records each pair of vertices as a line (the only mode the project draws in).</summary>
        public static void End()
        {
            if (_mode == LINES)
                for (int i = 0; i + 1 < _vertices.Count; i += 2)
                    StandIn.Drawn.Add(new Drawing { Kind = "GL.Line", Points = new[] { _vertices[i], _vertices[i + 1] }, Color = _color });
            _vertices.Clear();
        }
    }

    public static partial class Gizmos
    {
        public static Color color { get; set; } = UnityEngine.Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { StandIn.Drawn.Add(new Drawing { Kind = "Gizmos.Cube", Points = new[] { center, size }, Color = color }); }
        public static void DrawIcon(Vector3 center, string name) { StandIn.Drawn.Add(new Drawing { Kind = "Gizmos.Icon", Points = new[] { center }, Color = color, Text = name }); }
        /// <summary>
        /// allowScaling is ignored here; in Unity it decides whether the icon scales with its
        /// distance from the camera.
        /// </summary>
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { DrawIcon(center, name); }
        public static void DrawSphere(Vector3 center, float radius) { StandIn.Drawn.Add(new Drawing { Kind = "Gizmos.Sphere", Points = new[] { center, new Vector3(radius, radius, radius) }, Color = color }); }
    }

    public partial struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }
}
