// Stand-in for Unity's touch input (Touch, TouchPhase, Input.touches, TouchScreenKeyboard.visible)
// and the platform switch a test needs to reach the touch path. Tests hold fingers down with StandIn.SetTouch and lift them
// with StandIn.EndTouch; each frame reports them as Unity does: Began on the first frame, then
// Moved or Stationary, Ended on the frame after the lift.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static partial class Input
    {
        public static int touchCount { get { return TouchScreen.Current.Length; } }
        public static Touch[] touches { get { return (Touch[])TouchScreen.Current.Clone(); } }
        public static Touch GetTouch(int index) { return TouchScreen.Current[index]; }
    }

    /// <summary>The on-screen keyboard: only whether it shows, which a test sets with StandIn.KeyboardVisible.</summary>
    public class TouchScreenKeyboard
    {
        public static bool visible { get; internal set; }
    }

    internal static class TouchScreen
    {
        /// <summary>Fingers the test holds down, by id.</summary>
        internal static readonly SortedDictionary<int, Vector2> Held = new SortedDictionary<int, Vector2>();
        private static Touch[] _current = new Touch[0];
        private static int _frame = -1;

        static TouchScreen()
        {
            Engine.OnReset += () => { Held.Clear(); _current = new Touch[0]; _frame = -1; TouchScreenKeyboard.visible = false; Application.platform = RuntimePlatform.WindowsPlayer; };
            // A frame in which nobody reads the touches still moves them on.
            Engine.Tickers.Add((scaled, unscaled) => Refresh());
        }

        internal static void SetPlatform(RuntimePlatform platform) { Application.platform = platform; }
        internal static void SetKeyboard(bool visible) { TouchScreenKeyboard.visible = visible; }

        internal static Touch[] Current { get { Refresh(); return _current; } }

        private static void Refresh()
        {
            if (_frame == Time.frameCount) return;
            _frame = Time.frameCount;
            Dictionary<int, Touch> last = _current.ToDictionary(t => t.fingerId);
            List<Touch> next = new List<Touch>();
            foreach (int id in last.Keys.Union(Held.Keys).OrderBy(i => i))
            {
                Touch prev;
                bool live = last.TryGetValue(id, out prev) && prev.phase != TouchPhase.Ended && prev.phase != TouchPhase.Canceled;
                Vector2 pos;
                Touch t = new Touch { fingerId = id, deltaTime = Time.unscaledDeltaTime };
                if (Held.TryGetValue(id, out pos))
                {
                    t.position = pos;
                    t.phase = !live ? TouchPhase.Began : pos != prev.position ? TouchPhase.Moved : TouchPhase.Stationary;
                    if (live) t.deltaPosition = pos - prev.position;
                }
                else if (live)
                {
                    t.position = prev.position;
                    t.phase = TouchPhase.Ended;
                }
                else continue;
                next.Add(t);
            }
            _current = next.ToArray();
        }
    }

    public static partial class StandIn
    {
        /// <summary>The platform Application reports (WindowsPlayer until a test sets another; reset restores it).</summary>
        public static RuntimePlatform Platform
        {
            get { return Application.platform; }
            set { TouchScreen.SetPlatform(value); }
        }

        /// <summary>Puts a finger down at the position, or moves a held one there, from the next frame.</summary>
        public static void SetTouch(int fingerId, Vector2 position) { TouchScreen.Held[fingerId] = position; }

        /// <summary>Lifts the finger: the next frame reports it Ended.</summary>
        public static void EndTouch(int fingerId) { TouchScreen.Held.Remove(fingerId); }

        /// <summary>Shows or hides the on-screen keyboard (hidden until a test shows it; reset hides it).</summary>
        public static bool KeyboardVisible
        {
            get { return TouchScreenKeyboard.visible; }
            set { TouchScreen.SetKeyboard(value); }
        }
    }
}
