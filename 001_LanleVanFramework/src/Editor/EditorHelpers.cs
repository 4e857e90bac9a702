using System;
using System.Reflection;
using UnityEngine;

namespace LanleVan.Framework.Editor
{
    public static class EditorHelpers
    {
        public const string ASSET_EXT = ".asset";

        /// <summary>
        /// Is Application in Edit mode
        /// </summary>
        public static bool IsEditMode
        {
            get
            {
                return (Application.isEditor && !Application.isPlaying);
            }
        }

        /// <summary>
        /// Gets the name of the current build target.
        /// </summary>
        /// <returns>The name of the active build target.</returns>
        public static string GetCurrentBuildTargetName()
        {
            // Reflection avoids a compile-time reference to UnityEditor. Outside the editor these
            // types resolve to null, and the next line then throws.
            var buildSettingsType = Type.GetType("UnityEditor.EditorUserBuildSettings, UnityEditor");
            var buildTargetType = Type.GetType("UnityEditor.BuildTarget, UnityEditor");
            var activeBuildTarget = buildSettingsType.GetProperty("activeBuildTarget");
            return Enum.GetName(buildTargetType, activeBuildTarget.GetValue(null, null)).ToLower();
        }
    }
}
