// Stand-in for the engine members the framework's debug tools call (crash logs, console, FPS
// counter, fader): SystemInfo, reporting this machine where .NET can tell and fixed values for
// the graphics device, which the stand-in does not have.
using System;

namespace UnityEngine
{
    public static partial class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return Environment.Is64BitProcess ? "x86_64" : "x86"; } }
        public static int systemMemorySize { get { return 4096; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static string graphicsDeviceVersion { get { return "Null device (stand-in)"; } }
        public static int graphicsShaderLevel { get { return 30; } }
        public static int graphicsMemorySize { get { return 0; } }
    }
}

namespace UnityEngine
{
    public partial class GUIStyle
    {
        /// <summary>Nothing is drawn: a style's background shows no text for the screen.</summary>
        public void Draw(Rect position, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
    }

    public partial class GUILayout
    {
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return scrollPosition; }
    }
}
