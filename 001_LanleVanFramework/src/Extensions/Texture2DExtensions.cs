/*
 * Fills every pixel of a texture with one color, calling Apply once after all SetPixel calls to
 * upload the change; the RGBA overload builds the Color and forwards to the first.
 */
using UnityEngine;

namespace LanleVan.Framework.Extensions
{
    public static class Texture2DExtensions
    {
        public static void Fill(this Texture2D instance, Color color) 
        {
            if (instance == null) throw new System.NullReferenceException();
     
            for (int x = 0; x < instance.width; ++x)
            {
                for (int y = 0; y < instance.height; ++y) instance.SetPixel(x, y, color);
            }
     
            instance.Apply();
        }

        public static void Fill(this Texture2D instance, float r, float g, float b, float a) 
        {
            Fill(instance, new Color(r, g, b, a));
        }
    }
}
