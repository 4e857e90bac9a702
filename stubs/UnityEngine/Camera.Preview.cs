// Stand-in for the Camera, Light, RenderTexture and Renderer members that the asset bundle
// preview (F/OnGUI/AssetBundlePreview.cs) sets and reads: data holders, nothing is rendered.
// Camera and Renderer are partial so other areas' members of them can join these.
namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public int cullingMask { get; set; } = -1;
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2 }

    public partial class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public int cullingMask { get; set; } = -1;
    }

    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }
    }

    public partial class Renderer : Component
    {
        /// <summary>World bounds; the stand-in keeps what it is given.</summary>
        public Bounds bounds { get; internal set; }
    }
}
