/*
 * Draws editor-style progress bars and horizontal splitter lines with immediate-mode GUILayout, so
 * runtime OnGUI code can mimic editor widgets. A static constructor picks a white texture and
 * builds the shared styles around it: the editor's own texture when running in the editor, or a
 * generated 2x2 one otherwise. Both drawing methods reserve layout space on every event but paint
 * only on repaint. They tint the white texture through GUI.color and restore the previous color
 * afterwards.
 */
using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using UnityEngine;

namespace LanleVan.Framework.OnGUI
{
    //To use, just replace the OnGUI functions you are trying to re-create in the editor
    //EditorGUILayout.Progress(progress);
    //OnGUILayoutUtils.Progress(progress);
    public static class OnGUILayoutUtils
    {
        /// <summary>
        /// Shared white background for the progress and splitter styles; the visible colors come
        /// from GUI.color tinting this texture at draw time.
        /// </summary>
        public static readonly Texture2D WhiteTexture;

        public static readonly GUIStyle DefaultProgessStyle;
        public static readonly GUIStyle DefaultProgessTextStyle;
        public static readonly GUIStyle DefaultSplitterStyle;

        private const int ProgressBarHeight = 20;

        /// <summary>
        /// Runs once before first use; the texture must exist before the styles below reference it.
        /// </summary>
        static OnGUILayoutUtils()
        {
            if (Application.isEditor)
                WhiteTexture = GetEditorWhiteTexture();
            else
                WhiteTexture = CreateWhiteTexture();

            DefaultProgessStyle = new GUIStyle();
            DefaultProgessStyle.normal.background = WhiteTexture;
            DefaultProgessStyle.stretchWidth = true;
            DefaultProgessStyle.margin = new RectOffset(0, 0, 7, 7);

            // Copies the current skin's label style, so only alignment, weight and size differ
            // from a normal label.
            DefaultProgessTextStyle = new GUIStyle(GUI.skin.label);
            DefaultProgessTextStyle.alignment = TextAnchor.MiddleCenter;
            DefaultProgessTextStyle.fontStyle = FontStyle.Bold;
            // A font size of 0 tells Unity to use the font's default size.
            DefaultProgessTextStyle.fontSize = 0;

            DefaultSplitterStyle = new GUIStyle();
            DefaultSplitterStyle.normal.background = WhiteTexture;
            DefaultSplitterStyle.stretchWidth = true;
            DefaultSplitterStyle.margin = new RectOffset(0, 0, 7, 7);
        }

        /// <summary>
        /// Reserves a 20-pixel-high row on every event so the layout and repaint passes agree on
        /// positions, then fills an inset bar in proportion to progress. With a 204-wide row and
        /// progress 0.5, the fill starts 2 pixels in and is (204 - 4) * 0.5 = 100 wide.
        /// </summary>
        public static void Progress(float progress)
        {
            // Values outside 0..1 are clamped, so -0.2 draws empty and 1.5 draws full at 100%.
            var prog = Mathf.Clamp01(progress);

            //Get the progress bar area
            Rect rect = GUILayoutUtility.GetRect(GUIContent.none, DefaultProgessStyle, GUILayout.Height(ProgressBarHeight));

            //Make the progress bar fill area
            Rect fillRect = new Rect(rect.xMin + 2, rect.yMin + 2, rect.width - 4, rect.height - 4);

            //Calculate the progress bar width
            fillRect.width = fillRect.width * prog;

            //Only draw during the repaint event
            if (Event.current.type == EventType.repaint)
            {
                // Draw order matters: grey background, blue fill on top, then the percentage
                // label, with the caller's color put back last.
                var currColor = GUI.color;
                GUI.color = Color.grey;
                DefaultProgessStyle.Draw(rect, false, false, false, false);
                GUI.color = Color.blue;
                DefaultProgessStyle.Draw(fillRect, false, false, false, false);
                GUI.color = Color.white;
                // The percentage is truncated, so 0.999 shows 99%.
                GUI.Label(rect, (int)(prog * 100) + "%", DefaultProgessTextStyle);
                GUI.color = currColor;
            }
        }

        public static void Splitter(float thickness = 1)
        {
            Splitter(OnGUIColorUtils.EditorProLightGrey, thickness);
        }

        public static void Splitter(Color rgb, float thickness = 1)
        {
            // Thickness becomes the row height, so a thickness of 3 reserves a 3-pixel line
            // spanning the available width.
            var rect = GUILayoutUtility.GetRect(GUIContent.none, DefaultSplitterStyle, GUILayout.Height(thickness));

            //Only draw during the repaint event
            if (Event.current.type == EventType.repaint)
            {
                var currColor = GUI.color;
                // The finally block restores the caller's GUI color even if drawing throws.
                try
                {
                    GUI.color = rgb;
                    DefaultSplitterStyle.Draw(rect, false, false, false, false);
                }
                finally
                {
                    GUI.color = currColor;
                }
            }
        }

        private static Texture2D CreateWhiteTexture()
        {
            var tex = new Texture2D(2, 2);
            for (int y = 0; y < tex.height; ++y)
            {
                for (int x = 0; x < tex.width; ++x)
                {
                    tex.SetPixel(x, y, Color.white);
                }
            }
            // Apply uploads the SetPixel changes to the GPU; without it the texture would not show
            // the white pixels.
            tex.Apply();

            return tex;
        }

        #region Editor Only Code

        private static Texture2D GetEditorWhiteTexture()
        {
            // Looked up by name through reflection so this code compiles without referencing the
            // UnityEditor assembly; where that type is absent, null comes back.
            var classType = Type.GetType("UnityEditor.EditorGUIUtility, UnityEditor");

            if (classType == null)
            {
                Debug.LogError("GetEditorWhiteTexture() should not be invoked when not running within the editor!");
                return null;
            }

            var propInfo = classType.GetProperty("whiteTexture");

            if (propInfo == null)
            {
                Debug.LogError("UnityEditor.EditorGUIUtility.whiteTexture does not exist! Looks like Unity renamed the API???");
                return null;
            }

            // It is a static property, so no instance and no index arguments are passed. Either
            // failure branch above returns null, which leaves the styles without a background.
            return (Texture2D)propInfo.GetValue(null, null);
        }

        #endregion
    }
}
