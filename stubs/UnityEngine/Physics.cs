// Stand-in for Unity's Camera, Collider (Box, Sphere), RaycastHit and Physics.Raycast: data
// holders with real math. A camera projects through its transform, fieldOfView or
// orthographicSize and the Screen; a raycast tests the enabled colliders' world bounds on active
// objects and reports the nearest hit. Nothing is drawn and no collision is simulated.
using System.Linq;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        private float _aspect;
        /// <summary>The screen's ratio until one is set.</summary>
        public float aspect { get { return _aspect > 0f ? _aspect : (float)Screen.width / Screen.height; } set { _aspect = value; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get { return Engine.FindObjects(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        /// <summary>Half the view's height and width at one unit in front of the camera (or in all, when orthographic).</summary>
        private Vector2 HalfExtent
        {
            get
            {
                float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                return new Vector2(h * aspect, h);
            }
        }

        /// <summary>The camera-space point at depth z under a screen position.</summary>
        private Vector3 ScreenToLocal(Vector3 p, float z)
        {
            Vector2 e = HalfExtent;
            float nx = 2f * p.x / Screen.width - 1f, ny = 2f * p.y / Screen.height - 1f;
            float scale = orthographic ? 1f : z;
            return new Vector3(nx * e.x * scale, ny * e.y * scale, z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = transform.position + transform.rotation * ScreenToLocal(position, nearClipPlane);
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        /// <summary>position.z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + transform.rotation * ScreenToLocal(position, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 e = HalfExtent;
            float scale = orthographic ? 1f : local.z;
            return new Vector3((local.x / (e.x * scale) + 1f) * 0.5f * Screen.width, (local.y / (e.y * scale) + 1f) * 0.5f * Screen.height, local.z);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>World bounds; a plain Collider is a point at its transform.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Bounds b = bounds;
            float distance;
            if (!b.IntersectRay(ray, out distance) || distance > maxDistance) return false;
            Vector3 point = ray.GetPoint(distance), normal = Vector3.zero, rel = point - b.center;
            // The face hit is the axis on which the point lies nearest the box's surface.
            int axis = 0;
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float gap = Mathf.Abs(b.extents[i] - Mathf.Abs(rel[i]));
                if (gap < best) { best = gap; axis = i; }
            }
            normal[axis] = rel[axis] < 0f ? -1f : 1f;
            hitInfo = new RaycastHit { point = point, normal = normal, distance = distance, collider = this };
            return true;
        }

        /// <summary>The world box around the local box center +- size/2.</summary>
        protected Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
            return b;
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { return WorldBox(center, size); } }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds { get { return WorldBox(center, Vector3.one * radius * 2f); } }
    }

    public static partial class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, maxDistance, layerMask);
        }

        /// <summary>The nearest hit among the enabled colliders on active objects in the layer mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in Engine.FindObjects(typeof(Collider)).Cast<Collider>())
            {
                RaycastHit hit;
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.Raycast(ray, out hit, maxDistance)) continue;
                if (!found || hit.distance < hitInfo.distance) hitInfo = hit;
                found = true;
            }
            return found;
        }
    }
}
