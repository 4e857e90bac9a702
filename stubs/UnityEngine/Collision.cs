// Stand-in for Unity's collision data (Collision, ContactPoint), MeshCollider and the Unity 4
// Component.collider shortcut. No collision is simulated: a host builds a Collision and hands it
// to OnCollisionStay, as the engine would.
namespace UnityEngine
{
    public partial struct ContactPoint
    {
        public Vector3 point { get; private set; }
        public Vector3 normal { get; private set; }
        public ContactPoint(Vector3 point, Vector3 normal) : this() { this.point = point; this.normal = normal; }
    }

    public partial class Collision
    {
        /// <summary>The other object, touching at these contacts.</summary>
        public Collision(GameObject gameObject, params ContactPoint[] contacts) { this.gameObject = gameObject; this.contacts = contacts; }
        public GameObject gameObject { get; private set; }
        public ContactPoint[] contacts { get; private set; }
    }

    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public partial class Component
    {
        public Collider collider { get { return GetComponent<Collider>(); } }
    }
}
