// Stand-in for Unity's Input: keys, mouse buttons and position, fed by the player (StandIn),
// with Unity's per-frame semantics (down on the press frame, up on the release frame).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Delete = 127, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
        Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269,
        KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        F13 = 294, F14 = 295, F15 = 296,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47, Colon = 58, Semicolon = 59, Less = 60,
        Equals = 61, Greater = 62, Question = 63, At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94,
        Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightCommand = 309, RightApple = 309,
        RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
    }

    public static partial class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        private static readonly List<KeyValuePair<KeyCode, bool>> _pending = new List<KeyValuePair<KeyCode, bool>>();
        private static string _pendingText = string.Empty;

        static Input() { Engine.OnReset += Clear; }

        internal static void Clear()
        {
            _held.Clear(); _down.Clear(); _up.Clear(); _pending.Clear();
            _pendingText = string.Empty; inputString = string.Empty;
        }

        /// <summary>Queues a key change; it takes effect at the start of the next frame.</summary>
        internal static void Queue(KeyCode key, bool down) { _pending.Add(new KeyValuePair<KeyCode, bool>(key, down)); }
        internal static void QueueText(string text) { _pendingText += text; }

        internal static void BeginFrame()
        {
            foreach (KeyValuePair<KeyCode, bool> change in _pending)
            {
                if (change.Value)
                {
                    if (_held.Add(change.Key)) _down.Add(change.Key);
                    if (change.Key < KeyCode.Mouse0) GUI.QueueEvent(Event.KeyboardEvent(change.Key));
                }
                else if (_held.Remove(change.Key))
                {
                    _up.Add(change.Key);
                    if (change.Key < KeyCode.Mouse0) GUI.QueueEvent(new Event { type = EventType.KeyUp, keyCode = change.Key });
                }
            }
            _pending.Clear();
            inputString = _pendingText;
            if (_pendingText.Length > 0) GUI.QueueEvent(Event.TextEvent(_pendingText));
            _pendingText = string.Empty;
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
        }

        public static string inputString { get; private set; } = string.Empty;
        public static Vector3 mousePosition { get; internal set; }
        public static bool anyKey { get { return _held.Count > 0; } }
        public static bool anyKeyDown { get { return _down.Count > 0; } }
        public static bool mousePresent { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;

        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>
        /// GetAxis and GetAxisRaw ignore the name and always give 0 in this stub, unlike Unity,
        /// which returns the value of the axis set up in the Input Manager and throws
        /// ArgumentException for a name that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        /// <summary>
        /// The three button queries ignore the name and always give false here, unlike Unity, which
        /// reads the Input Manager's virtual buttons and throws for an unknown name.
        /// </summary>
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }

        internal static KeyCode KeyFromName(string name)
        {
            if (string.IsNullOrEmpty(name)) return KeyCode.None;
            if (name.Length == 1 && char.IsLetter(name[0])) return (KeyCode)char.ToLowerInvariant(name[0]);
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            switch (name.ToLowerInvariant())
            {
                case "space": return KeyCode.Space;
                case "return": case "enter": return KeyCode.Return;
                case "escape": return KeyCode.Escape;
                case "tab": return KeyCode.Tab;
                case "backspace": return KeyCode.Backspace;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "`": return KeyCode.BackQuote;
            }
            KeyCode k;
            // A name this stub cannot map gives KeyCode.None, so the string GetKey overloads
            // return false, unlike Unity, which throws ArgumentException for an unknown key name.
            return Enum.TryParse(name, true, out k) ? k : KeyCode.None;
        }
    }
}
