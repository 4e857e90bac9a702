/*
 * Plays a flipbook from a texture sheet by moving the material's main texture offset. Start picks
 * the shared or per-object material, builds one offset per tile and scales the texture to one
 * tile. Update advances the frame, in order or at random, each time elapsed passes TotalTime
 * divided by the frame count. It can pause while the renderer is off screen.
 */
using UnityEngine;

namespace LanleVan.Framework.Effects
{
    public class AnimatedTextureSheet : MonoBehaviour
    {
        [Range(1, 16)]
        public int XTile;

        [Range(1, 16)]
        public int YTile;

        /// <summary>
        /// The shared material changes every renderer using it, while material gives this renderer
        /// its own copy.
        /// </summary>
        public bool UseSharedMaterial = false;

        public float TotalTime;

        public bool Randomize;

        /// <summary>
        /// visible starts false, so with this set the sheet holds still until the first
        /// OnBecameVisible.
        /// </summary>
        public bool RendererDependent;

        private float elapsed = 0;

        private int currentIndex = 0;

        private bool visible = false;

        private Vector2[] offsets;

        private Material material;

        private void Start()
        {
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();

            if (meshRenderer != null)
            {
                material = UseSharedMaterial ? meshRenderer.sharedMaterial : meshRenderer.material;
                CalculateUVs();
            }
            else
            {
                Debug.LogWarning("Unable to find Mesh Renderer on this game object");
            }
        }

        private void OnBecameVisible()
        {
            visible = true;
        }

        private void OnBecameInvisible()
        {
            visible = false;
        }

        private void Update()
        {
            if (!visible && RendererDependent)
                return;

            // This also covers a missing MeshRenderer, since offsets is then never built.
            if (offsets == null || offsets.Length == 0)
                return;

            // Example: TotalTime 2 with 4×2 tiles gives 8 frames, switching after just over 0.25
            // seconds. The frame that crosses the limit adds no time.
            if (elapsed > TotalTime / offsets.Length)
            {
                elapsed = 0;

                if (Randomize)
                    currentIndex = Random.Range(0, offsets.Length);
                else
                    currentIndex = (currentIndex + 1) % offsets.Length;
            }
            else
            {
                elapsed += Time.deltaTime;
            }

            material.SetTextureOffset("_MainTex", offsets[currentIndex]);

            // Rebuilds offsets when tile counts change at runtime, such as from the inspector, and
            // keeps the current frame within the new count.
            if(offsets.Length != (XTile * YTile))
            {
                CalculateUVs();
                currentIndex %= offsets.Length;
            }
        }

        private void CalculateUVs()
        {
            offsets = new Vector2[XTile * YTile];

            int currentIndex = 0;

            for (int y = 0; y < YTile; y++)
            {
                for (int x = 0; x < XTile; x++)
                {
                    // Example: XTile 4, YTile 2 puts index 5 at x=1, y=1, offset (0.25, 0.5).
                    offsets[currentIndex] = new Vector2((float)x / XTile, (float)y / YTile);
                    ++currentIndex;
                }
            }

            // The scale shows exactly one tile, e.g. (0.25, 0.5) for 4×2.
            Vector2 scale = new Vector2(1.0f / XTile, 1.0f / YTile);

            material.SetTextureScale("_MainTex", scale);
        }

    }
}
