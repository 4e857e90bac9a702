// The stand-in's own host API, for the player (stubs/UnityPlayer) and tests only: it starts a
// game assembly, runs frames, feeds input and prints the screen. Project code never calls it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static partial class StandIn
    {
        /// <summary>Unscaled seconds each frame advances.</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Game seconds that run on after each player action.</summary>
        public static float SecondsPerAction = 12f;

        public static bool QuitRequested { get; internal set; }

        /// <summary>Exceptions the engine caught in project code (Unity logs them and goes on).</summary>
        public static IList<string> Errors { get { return Engine.Errors; } }

        public static void AddResourceFolder(string folder)
        {
            if (!Resources.Folders.Contains(folder)) Resources.Folders.Add(folder);
        }

        /// <summary>Destroys every object and clears input, GUI, timers and prefs.</summary>
        public static void Reset()
        {
            Engine.ResetAll();
            Application.OpenedUrls.Clear();
            Time.timeScale = 1f;
            QuitRequested = false;
        }

        public static void Seed(int seed) { Random.InitState(seed); }

        /// <summary>Calls the assembly's [RuntimeInitializeOnLoadMethod] methods, before-scene ones first.</summary>
        public static void Start(Assembly assembly)
        {
            List<MethodInfo> methods = new List<MethodInfo>();
            foreach (Type t in assembly.GetTypes())
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false).Length > 0) methods.Add(m);
            foreach (MethodInfo m in methods.OrderBy(m => ((RuntimeInitializeOnLoadMethodAttribute)m.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false)[0]).loadType == RuntimeInitializeLoadType.BeforeSceneLoad ? 0 : 1))
                m.Invoke(null, null);
        }

        public static void Frame() { Engine.Frame(); }

        /// <summary>Runs frames until this many unscaled seconds have passed.</summary>
        public static void Run(float seconds)
        {
            double end = Time._realtime + seconds - 1e-6;
            while (Time._realtime < end && !QuitRequested) Engine.Frame();
        }

        public static void KeyDown(KeyCode key) { Input.Queue(key, true); }
        public static void KeyUp(KeyCode key) { Input.Queue(key, false); }

        /// <summary>Presses the key for one frame and releases it the next.</summary>
        public static void Press(KeyCode key)
        {
            KeyDown(key);
            Frame();
            KeyUp(key);
            Frame();
        }

        public static Vector3 MousePosition { get { return Input.mousePosition; } set { Input.mousePosition = value; } }
        public static void MouseButton(int button, bool down) { Input.Queue(KeyCode.Mouse0 + button, down); }

        /// <summary>Types text into the focused IMGUI text field (and Input.inputString).</summary>
        public static void Type(string text)
        {
            Input.QueueText(text);
            Frame();
        }

        /// <summary>Clicks the active, visible uGUI Button with this GameObject name, or else the IMGUI button with this label.</summary>
        public static bool Click(string name)
        {
            UI.Button button = VisibleObjects().SelectMany(go => go.GetComponents<UI.Button>())
                                               .FirstOrDefault(b => b.name == name && b.isActiveAndEnabled);
            if (button != null)
            {
                button.Press();
                Frame();
                return true;
            }
            if (!GUI.Shown.Contains("[" + name + "]") && !GUI.Shown.Any(l => l.Length > 4 && l.Substring(4) == name)) return false;
            GUI.QueueClick(name);
            Frame();
            return true;
        }

        /// <summary>
        /// One player action: an empty line is any key; "key K", "click NAME", "type TEXT",
        /// "wait SECONDS". Game time then runs on. Returns false for a line it can't take.
        /// </summary>
        public static bool Do(string line)
        {
            line = line ?? string.Empty;
            string trimmed = line.Trim();
            int space = trimmed.IndexOf(' ');
            string verb = space < 0 ? trimmed : trimmed.Substring(0, space);
            string arg = space < 0 ? string.Empty : line.Substring(line.IndexOf(verb, StringComparison.Ordinal) + verb.Length + 1);
            bool ok = true;
            switch (verb)
            {
                case "":
                    Press(KeyCode.Space);
                    break;
                case "key":
                    KeyCode key = Input.KeyFromName(arg.Trim());
                    if (key == KeyCode.None) ok = false; else Press(key);
                    break;
                case "click":
                    ok = Click(arg.Trim());
                    break;
                case "type":
                    Type(arg);
                    break;
                case "wait":
                    float seconds;
                    if (!float.TryParse(arg.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return false;
                    Run(seconds);
                    return true;
                default:
                    return false;
            }
            Run(SecondsPerAction);
            return ok;
        }

        private static bool Visible(GameObject go)
        {
            if (!go.activeInHierarchy) return false;
            for (Transform t = go.transform; t != null; t = t._parent)
                if (t._localScale.x == 0f || t._localScale.y == 0f) return false;
            return true;
        }

        private static IEnumerable<GameObject> VisibleObjects() { return Engine.AllInOrder().Where(Visible); }

        /// <summary>
        /// The screen: the active, visible uGUI Texts and Buttons in hierarchy order (a Button as
        /// [name]), then what OnGUI showed, then any link the project opened.
        /// </summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in VisibleObjects())
            {
                foreach (Component c in go._components)
                {
                    UI.Button b = c as UI.Button;
                    if (b != null && b.isActiveAndEnabled) sb.AppendLine("[" + go.name + "]");
                    UI.Text t = c as UI.Text;
                    if (t != null && t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text)) sb.AppendLine(t.text);
                }
            }
            foreach (string line in GUI.Shown) sb.AppendLine(line);
            foreach (string url in Application.OpenedUrls) sb.AppendLine(url);
            Application.OpenedUrls.Clear();
            return sb.ToString();
        }
    }
}
