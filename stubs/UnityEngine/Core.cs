// Stand-in for Unity's Time, Debug, Application, Screen, PlayerPrefs and the attributes the
// project uses. Time is simulated; Debug writes to standard error; PlayerPrefs live in memory.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Time
    {
        internal static double _time, _realtime, _fixedTime;
        internal static bool _inFixed;
        private static float _timeScale = 1f;
        private static float _deltaTime, _unscaledDeltaTime;

        internal static void Advance(float scaled, float unscaled)
        {
            frameCount++;
            _deltaTime = scaled;
            _unscaledDeltaTime = unscaled;
            _time += scaled;
            _realtime += unscaled;
        }

        public static float time { get { return _inFixed ? (float)_fixedTime : (float)_time; } }
        /// <summary>
        /// Unity restarts this when a level loads; here it is the scaled time since the start.
        /// </summary>
        public static float timeSinceLevelLoad { get { return (float)_time; } }
        public static float unscaledTime { get { return (float)_realtime; } }
        /// <summary>
        /// Unity reads the real clock, so its value moves within a frame; here it only steps by
        /// each frame's unscaled time.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)_realtime; } }
        public static float deltaTime { get { return _inFixed ? fixedDeltaTime : _deltaTime; } }
        public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }
        /// <summary>
        /// Unity smooths this over frames; here it is the last frame's deltaTime.
        /// </summary>
        public static float smoothDeltaTime { get { return _deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get { return (float)_fixedTime; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static int captureFramerate { get; set; }
        public static float timeScale { get { return _timeScale; } set { _timeScale = Math.Max(0f, value); } }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static partial class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            Engine.RecordError(exception.ToString());
            Emit(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty);
        }

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// Unity pauses the editor here; this does nothing.
        /// </summary>
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        private static void Write(LogType type, object message)
        {
            Emit(type, message == null ? "Null" : message.ToString(), Environment.StackTrace);
        }

        private static void Emit(LogType type, string text, string stackTrace)
        {
            Console.Error.WriteLine("[" + type + "] " + text);
            Application.DispatchLog(text, stackTrace, type);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
        WebGLPlayer = 17, MetroPlayerX86 = 18, WSAPlayerX86 = 18, MetroPlayerX64 = 19, WSAPlayerX64 = 19, MetroPlayerARM = 20,
        WSAPlayerARM = 20, WP8Player = 21, BlackBerryPlayer = 22, TizenPlayer = 23, PSP2 = 24, PS4 = 25, PSM = 26, XboxOne = 27,
        SamsungTVPlayer = 28, WiiU = 30, tvOS = 31, NaCl = 12, FlashPlayer = 15
    }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static LogCallback _registered;
        public static event LogCallback logMessageReceived;
        private static bool _dispatching;

        /// <summary>URLs the project asked to open, reported on the player's screen.</summary>
        internal static readonly List<string> OpenedUrls = new List<string>();

        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.WindowsPlayer;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isWebPlayer { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get { return "1.0"; } }
        public static string unityVersion { get { return "4.6.0"; } }
        public static string productName { get { return AppDomain.CurrentDomain.FriendlyName; } }
        public static string dataPath { get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string persistentDataPath { get { return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "UnityStandIn"); } }
        public static string temporaryCachePath { get { return System.IO.Path.GetTempPath(); } }
        public static string streamingAssetsPath { get { return System.IO.Path.Combine(dataPath, "StreamingAssets"); } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static void RegisterLogCallback(LogCallback handler) { _registered = handler; }
        public static void RegisterLogCallbackThreaded(LogCallback handler) { _registered = handler; }

        internal static void DispatchLog(string condition, string stackTrace, LogType type)
        {
            if (_dispatching) return;
            _dispatching = true;
            try
            {
                if (_registered != null) _registered(condition, stackTrace, type);
                if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
            }
            finally { _dispatching = false; }
        }

        /// <summary>
        /// Unity opens the address in the browser; here it is only recorded and logged.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add("Opened URL: " + url);
            Debug.Log("OpenURL " + url);
        }

        public static void ExternalEval(string script)
        {
            OpenedUrls.Add("External script: " + script);
        }

        public static void ExternalCall(string functionName, params object[] args)
        {
            OpenedUrls.Add("External call: " + functionName);
        }

        /// <summary>
        /// Unity closes the player; here only a flag is set.
        /// </summary>
        public static void Quit() { StandIn.QuitRequested = true; }
    }

    public enum SystemLanguage { English = 10, Unknown = 42 }

    public static partial class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
        public static float dpi { get { return 96f; } }
        public static bool fullScreen { get; set; }
        /// <summary>
        /// Unity switches resolution when the frame ends; here the new size is visible at once.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static partial class PlayerPrefs
    {
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        static PlayerPrefs() { Engine.OnReset += () => _values.Clear(); }

        public static bool HasKey(string key) { return _values.ContainsKey(key); }
        public static void DeleteKey(string key) { _values.Remove(key); }
        public static void DeleteAll() { _values.Clear(); }
        public static void Save() { }
        public static void SetInt(string key, int value) { _values[key] = value; }
        public static void SetFloat(string key, float value) { _values[key] = value; }
        public static void SetString(string key, string value) { _values[key] = value ?? string.Empty; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return _values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return _values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { object v; return _values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
    }

    #region Attributes
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Field)] public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; private set; }
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }
    #endregion
}
