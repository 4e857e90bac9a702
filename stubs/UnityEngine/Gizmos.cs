// Stand-in for Unity's Gizmos (editor scene-view drawing): nothing is drawn; the colour is kept.
namespace UnityEngine
{
    public static partial class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
