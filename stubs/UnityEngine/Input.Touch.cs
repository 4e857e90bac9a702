// Stand-in for Unity's touch input: the player has no touch screen, so no finger is down.
namespace UnityEngine
{
    public static partial class Input
    {
        public static int touchCount { get { return 0; } }
    }
}
