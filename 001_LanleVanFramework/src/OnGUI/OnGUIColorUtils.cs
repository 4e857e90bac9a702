using UnityEngine;

namespace LanleVan.Framework.OnGUI
{
    /// <summary>
    /// Fixed editor-style colours, returned as new values on each read.
    /// </summary>
    public static class OnGUIColorUtils
    {
        /// <summary>
        /// A basic purple color.
        /// </summary>
        public static Color EditorProSelectedPurple
        {
            // Channels are 76/255, 126/255 and 255/255.
            get { return new Color(0.29803923f, 0.49411765f, 1f); }
        }

        /// <summary>
        /// A default editor gray color.
        /// </summary>
        public static Color EditorProLightGrey
        {
            // 89/256 in every channel gives a neutral grey.
            get { return new Color(0.34765625f, 0.34765625f, 0.34765625f); }
        }
    }
}
