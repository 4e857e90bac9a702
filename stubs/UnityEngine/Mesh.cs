// Stand-in for Unity's Mesh, MeshFilter and renderers (Renderer, MeshRenderer) and for
// GameObject.CreatePrimitive: meshes hold their arrays (copies in and out, as Unity's do) and
// submesh index lists; bounds are computed from the vertices. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed partial class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        private Vector4[] _tangents = new Vector4[0];
        private Vector2[] _uv = new Vector2[0], _uv1 = new Vector2[0], _uv2 = new Vector2[0];
        private Color[] _colors = new Color[0];
        private List<int[]> _subMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = Copy(value); } }
        public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = Copy(value); } }
        public Vector4[] tangents { get { return (Vector4[])_tangents.Clone(); } set { _tangents = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = Copy(value); } }
        public Vector2[] uv1 { get { return (Vector2[])_uv1.Clone(); } set { _uv1 = Copy(value); } }
        public Vector2[] uv2 { get { return (Vector2[])_uv2.Clone(); } set { _uv2 = Copy(value); } }
        public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = Copy(value); } }
        public int vertexCount { get { return _vertices.Length; } }
        public Bounds bounds { get; set; }

        /// <summary>All submeshes' indices together; setting it makes one submesh.</summary>
        public int[] triangles
        {
            get { return _subMeshes.SelectMany(s => s).ToArray(); }
            // Unlike Unity, setting triangles here does not recalculate bounds; RecalculateBounds
            // has to be called.
            set { _subMeshes = new List<int[]> { Copy(value) }; }
        }

        public int subMeshCount
        {
            get { return _subMeshes.Count; }
            set
            {
                while (_subMeshes.Count > Math.Max(1, value)) _subMeshes.RemoveAt(_subMeshes.Count - 1);
                while (_subMeshes.Count < value) _subMeshes.Add(new int[0]);
            }
        }

        public int[] GetTriangles(int submesh) { return (int[])_subMeshes[submesh].Clone(); }
        public void SetTriangles(int[] indices, int submesh) { _subMeshes[submesh] = Copy(indices); }
        /// <summary>
        /// Every submesh reports Triangles in this stub, unlike Unity, which returns the topology
        /// the submesh's indices were set with.
        /// </summary>
        public MeshTopology GetTopology(int submesh) { return MeshTopology.Triangles; }

        public void RecalculateBounds()
        {
            Bounds b = new Bounds(_vertices.Length > 0 ? _vertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>
        /// Does nothing in this stub; Unity reorders the mesh's vertices and indices for rendering.
        /// </summary>
        public void Optimize() { }

        public void Clear()
        {
            _vertices = new Vector3[0]; _normals = new Vector3[0]; _tangents = new Vector4[0];
            _uv = new Vector2[0]; _uv1 = new Vector2[0]; _uv2 = new Vector2[0]; _colors = new Color[0];
            _subMeshes = new List<int[]> { new int[0] };
        }

        private static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
    }

    public sealed partial class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public partial class Renderer : Component
    {
        private Material _shared;
        private bool _instanced;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get { return _shared; } set { _shared = value; _instanced = false; } }

        /// <summary>The renderer's own copy of its shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!_instanced && _shared != null)
                {
                    _shared = new Material(_shared) { name = _shared.name + " (Instance)" };
                    _instanced = true;
                }
                return _shared;
            }
            set { sharedMaterial = value; }
        }
    }

    public partial class MeshRenderer : Renderer { }

    public sealed partial class GameObject
    {
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        /// <summary>An object with a mesh filter and a renderer holding the default material.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // The mesh added here has no vertices and no collider is added, unlike Unity, which
            // gives the primitive its shape's geometry and a matching collider.
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse" };
            return go;
        }
    }
}
