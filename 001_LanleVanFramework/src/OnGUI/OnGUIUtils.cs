using UnityEngine;

namespace LanleVan.Framework.OnGUI
{
    /// <summary>
    /// Drawing helpers for OnGUI code: lines, labelled dots and bordered boxes, plus the default
    /// skin sizing for touch screens.
    /// </summary>
    public static class OnGUIUtils
    {
        /// <summary>
        /// Height of a default skin button, in pixels.
        /// </summary>
        public const int BUTTON_HEIGHT = 20;

        private const float MOBILE_SCALE = 2f;

        private static Texture2D _pixel;

        private static Texture2D Pixel
        {
            get
            {
                if (_pixel == null)
                {
                    _pixel = new Texture2D(1, 1);
                    _pixel.SetPixel(0, 0, Color.white);
                    _pixel.Apply();
                }
                return _pixel;
            }
        }

        private static bool IsMobile()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
        }

        /// <summary>
        /// Doubles the default skin's font sizes and control heights so they can be used by touch.
        /// With onlyOnMobile set, the skin is left alone on other platforms.
        /// </summary>
        public static void AdjustDefaultSkinForMobile(bool onlyOnMobile)
        {
            if (onlyOnMobile && !IsMobile())
                return;

            GUISkin skin = GUI.skin;
            foreach (GUIStyle style in new GUIStyle[] { skin.label, skin.button, skin.box, skin.textField, skin.textArea, skin.toggle, skin.window })
            {
                style.fontSize = (int)((style.fontSize > 0 ? style.fontSize : 12) * MOBILE_SCALE);
                if (style.fixedHeight > 0)
                    style.fixedHeight *= MOBILE_SCALE;
            }
            skin.verticalScrollbar.fixedWidth = 12 * MOBILE_SCALE;
            skin.verticalScrollbarThumb.fixedWidth = 12 * MOBILE_SCALE;
        }

        /// <summary>
        /// Draws a line between two points in GUI coordinates.
        /// </summary>
        public static void DrawLine(Vector2 from, Vector2 to, Color color)
        {
            Color oldColor = GUI.color;
            Matrix4x4 oldMatrix = GUI.matrix;

            Vector2 delta = to - from;
            float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;

            // A one-pixel texture stretched to the line's length and turned about its start.
            GUI.color = color;
            GUI.matrix = Matrix4x4.TRS(new Vector3(from.x, from.y, 0), Quaternion.Euler(0, 0, angle), Vector3.one) * oldMatrix;
            GUI.DrawTexture(new Rect(0, -0.5f, delta.magnitude, 1), Pixel);

            GUI.matrix = oldMatrix;
            GUI.color = oldColor;
        }

        /// <summary>
        /// Draws a small dot with its label beside it. With invertY the position is in screen
        /// coordinates (origin at the bottom-left) and is flipped into GUI space.
        /// </summary>
        public static void DrawDot(Vector2 position, string label, Color color, bool invertY)
        {
            const float SIZE = 10;

            if (invertY)
                position.y = Screen.height - position.y;

            Color oldColor = GUI.color;
            GUI.color = color;
            GUI.DrawTexture(new Rect(position.x - SIZE / 2, position.y - SIZE / 2, SIZE, SIZE), Pixel);
            GUI.Label(new Rect(position.x + SIZE, position.y - SIZE, 100, BUTTON_HEIGHT), label);
            GUI.color = oldColor;
        }

        /// <summary>
        /// Draws a filled box with a one-pixel border and an optional label.
        /// </summary>
        public static void DrawBox(Rect rect, string label, Color fill, Color border)
        {
            Color oldColor = GUI.color;

            GUI.color = border;
            GUI.DrawTexture(rect, Pixel);
            GUI.color = fill;
            GUI.DrawTexture(new Rect(rect.x + 1, rect.y + 1, rect.width - 2, rect.height - 2), Pixel);
            GUI.color = oldColor;

            if (!string.IsNullOrEmpty(label))
                GUI.Label(rect, label);
        }
    }
}
