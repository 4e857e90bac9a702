// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, GUIContent, Event).
// Nothing is drawn: each call records what it shows, for the player's screen. A button returns
// true once when the player clicks its label; a text field returns what the player typed into
// the focused field.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each OnGUI frame is played as passes: a Layout pass, then one pass per queued input event,
    /// then a Repaint pass. Only the Repaint pass fills Shown. Before each pass the control
    /// counters, colours, enabled and matrix are reset. A queued click matches the first button or
    /// toggle, in any pass, whose label equals the clicked label; that control returns true and the
    /// click is consumed. Focus changes only through FocusControl, never by clicking a field.
    /// Layout options, styles and rectangles are accepted but do not affect which controls respond
    /// or what they return.
    /// </summary>
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, repaint = 7, Layout = 8, DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12, DragExited = 15, ContextClick = 16 }

    [Flags]
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }

    public sealed partial class Event
    {
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public EventModifiers modifiers { get; set; }
        public string commandName { get; set; }
        internal string typedText;
        internal string clickLabel;

        public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } }
        public bool control { get { return (modifiers & EventModifiers.Control) != 0; } }
        public bool alt { get { return (modifiers & EventModifiers.Alt) != 0; } }
        public bool command { get { return (modifiers & EventModifiers.Command) != 0; } }
        public bool functionKey { get { return keyCode >= KeyCode.UpArrow && keyCode <= KeyCode.F15; } }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public bool isMouse { get { return type >= EventType.MouseDown && type <= EventType.MouseDrag; } }
        public EventType rawType { get { return type; } }

        public static Event current { get; set; }

        public void Use() { type = EventType.Used; }

        internal static Event KeyboardEvent(KeyCode key)
        {
            char c = '\0';
            if (key >= KeyCode.Space && key <= KeyCode.Z) c = (char)key;
            if (key == KeyCode.Return) c = '\n';
            return new Event { type = EventType.KeyDown, keyCode = key, character = c };
        }

        internal static Event TextEvent(string text)
        {
            return new Event { type = EventType.KeyDown, keyCode = KeyCode.None, character = text.Length > 0 ? text[text.Length - 1] : '\0', typedText = text };
        }

        public static Event KeyboardEvent(string key) { return KeyboardEvent(Input.KeyFromName(key)); }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextClipping { Overflow, Clip }
    public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
        public Rect Add(Rect r) { return new Rect(r.x - left, r.y - top, r.width + horizontal, r.height + vertical); }
        public Rect Remove(Rect r) { return new Rect(r.x + left, r.y + top, r.width - horizontal, r.height - vertical); }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public partial class GUIStyle
    {
        public string name = string.Empty;
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
        public RectOffset padding = new RectOffset(), margin = new RectOffset(), border = new RectOffset(), overflow = new RectOffset();
        public int fontSize;
        public FontStyle fontStyle;
        public Font font;
        public TextAnchor alignment;
        public bool wordWrap, richText = true, stretchWidth = true, stretchHeight;
        public float fixedWidth, fixedHeight;
        public TextClipping clipping;
        public ImagePosition imagePosition;
        public Vector2 contentOffset;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; fontSize = other.fontSize; fontStyle = other.fontStyle; font = other.font; alignment = other.alignment;
            wordWrap = other.wordWrap; richText = other.richText; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
            fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; clipping = other.clipping; imagePosition = other.imagePosition;
            contentOffset = other.contentOffset;
            normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
            onNormal = Copy(other.onNormal); onHover = Copy(other.onHover); onActive = Copy(other.onActive); onFocused = Copy(other.onFocused);
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
            border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom);
        }

        private static GUIStyleState Copy(GUIStyleState s) { return new GUIStyleState { textColor = s.textColor, background = s.background }; }

        public static GUIStyle none { get { return new GUIStyle { name = "none" }; } }
        public float lineHeight { get { return (fontSize > 0 ? fontSize : 12) * 1.25f; } }

        /// <summary>A plain estimate: characters times half the font size, lines times the line height.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string text = content == null ? string.Empty : content.text ?? string.Empty;
            string[] lines = text.Split('\n');
            float size = fontSize > 0 ? fontSize : 12;
            return new Vector2(lines.Max(l => l.Length) * size * 0.6f + padding.horizontal, lines.Length * lineHeight + padding.vertical);
        }

        /// <summary>
        /// The width is ignored, so the height counts only explicit line breaks; Unity wraps the
        /// text at that width when the style's wordWrap is on.
        /// </summary>
        public float CalcHeight(GUIContent content, float width) { return CalcSize(content).y; }
        public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth) { minWidth = maxWidth = CalcSize(content).x; }
        public static implicit operator GUIStyle(string name) { return GUI.skin.GetStyle(name); }
    }

    public sealed partial class GUISkin : ScriptableObject
    {
        public Font font;
        public GUIStyle box = new GUIStyle { name = "box" }, button = new GUIStyle { name = "button" }, toggle = new GUIStyle { name = "toggle" };
        public GUIStyle label = new GUIStyle { name = "label" }, textField = new GUIStyle { name = "textfield" }, textArea = new GUIStyle { name = "textarea" };
        public GUIStyle window = new GUIStyle { name = "window" }, scrollView = new GUIStyle { name = "scrollview" };
        public GUIStyle horizontalSlider = new GUIStyle { name = "horizontalslider" }, horizontalSliderThumb = new GUIStyle { name = "horizontalsliderthumb" };
        public GUIStyle verticalSlider = new GUIStyle { name = "verticalslider" }, verticalSliderThumb = new GUIStyle { name = "verticalsliderthumb" };
        public GUIStyle horizontalScrollbar = new GUIStyle { name = "horizontalscrollbar" }, verticalScrollbar = new GUIStyle { name = "verticalscrollbar" };
        public GUIStyle verticalScrollbarThumb = new GUIStyle { name = "verticalscrollbarthumb" }, horizontalScrollbarThumb = new GUIStyle { name = "horizontalscrollbarthumb" };
        public GUIStyle[] customStyles = new GUIStyle[0];

        private IEnumerable<GUIStyle> All()
        {
            return new[] { box, button, toggle, label, textField, textArea, window, scrollView, horizontalSlider, horizontalSliderThumb,
                           verticalSlider, verticalSliderThumb, horizontalScrollbar, verticalScrollbar, verticalScrollbarThumb,
                           horizontalScrollbarThumb }.Concat(customStyles ?? new GUIStyle[0]);
        }

        public GUIStyle FindStyle(string styleName) { return All().FirstOrDefault(s => s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)); }
        public GUIStyle GetStyle(string styleName) { return FindStyle(styleName) ?? new GUIStyle { name = styleName }; }
    }

    public class GUIContent
    {
        public string text = string.Empty;
        public Texture image;
        public string tooltip = string.Empty;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }
        public GUIContent(GUIContent src) { text = src.text; image = src.image; tooltip = src.tooltip; }
        public static GUIContent none { get { return new GUIContent(); } }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string Kind;
        internal readonly float Value;
        internal GUILayoutOption(string kind, float value) { Kind = kind; Value = value; }
    }

    public partial class GUI
    {
        public delegate void WindowFunction(int id);

        private static GUISkin _skin;
        private static readonly List<Event> _events = new List<Event>();
        private static List<string> _lines = new List<string>();
        private static string _nextControlName;
        private static string _focused;
        private static string _firstField;
        private static string _pendingClick;
        private static int _fieldCounter;
        private static bool _recording;

        /// <summary>What the last repaint showed, one line per control.</summary>
        internal static List<string> Shown = new List<string>();

        static GUI() { Engine.OnReset += () => { _events.Clear(); Shown.Clear(); _focused = null; _pendingClick = null; }; }

        public static GUISkin skin
        {
            get { if (_skin == null) _skin = ScriptableObject.CreateInstance<GUISkin>(); return _skin; }
            set { _skin = value; }
        }

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }
        public static string tooltip { get; set; } = string.Empty;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        internal static void QueueEvent(Event e) { _events.Add(e); }
        internal static void QueueClick(string label) { _pendingClick = label; _events.Add(new Event { type = EventType.MouseUp, clickLabel = label }); }
        internal static bool ClickPending { get { return _pendingClick != null; } }

        /// <summary>Runs OnGUI for a layout pass, each queued input event, then a repaint pass that records the screen.</summary>
        internal static void RunPasses(List<MonoBehaviour> behaviours)
        {
            List<Event> passes = new List<Event> { new Event { type = EventType.Layout } };
            passes.AddRange(_events);
            _events.Clear();
            passes.Add(new Event { type = EventType.Repaint });
            foreach (Event e in passes)
            {
                Event.current = e;
                _recording = e.type == EventType.Repaint;
                _lines = new List<string>();
                _fieldCounter = 0;
                _firstField = null;
                color = Color.white; backgroundColor = Color.white; contentColor = Color.white;
                enabled = true; matrix = Matrix4x4.identity; depth = 0;
                foreach (MonoBehaviour mb in behaviours)
                    if (!mb._destroyed && mb.isActiveAndEnabled) Engine.Send(mb, "OnGUI");
                if (_recording) Shown = _lines;
                if (e.clickLabel != null && _pendingClick == e.clickLabel) _pendingClick = null;
            }
            Event.current = null;
            _recording = false;
        }

        internal static void Record(string line) { if (_recording && !string.IsNullOrEmpty(line)) _lines.Add(line); }

        private static bool Clicked(string label)
        {
            Event e = Event.current;
            if (e == null || e.clickLabel == null || !enabled || label != e.clickLabel || _pendingClick != label) return false;
            _pendingClick = null;
            changed = true;
            return true;
        }

        internal static bool ButtonControl(string label)
        {
            Record("[" + label + "]");
            return Clicked(label);
        }

        internal static string TextControl(string text)
        {
            string controlName = _nextControlName ?? ("__field" + _fieldCounter);
            _fieldCounter++;
            _nextControlName = null;
            if (_firstField == null) _firstField = controlName;
            text = text ?? string.Empty;
            Event e = Event.current;
            // When no control is focused, typed text goes to the first field drawn in the pass.
            // Unity gives typed text only to the field that has keyboard focus, so here a lone
            // unfocused field still takes input.
            if (e != null && e.typedText != null && (_focused == controlName || (_focused == null && _firstField == controlName)))
            {
                text += e.typedText;
                e.typedText = null;
                changed = true;
            }
            Record("field: " + text);
            return text;
        }

        internal static bool ToggleControl(bool value, string text)
        {
            Record((value ? "[x] " : "[ ] ") + text);
            return Clicked(text) ? !value : value;
        }

        internal static float SliderControl(float value, float min, float max)
        {
            Record(string.Format("slider: {0:0.##} ({1:0.##}-{2:0.##})", value, min, max));
            return value;
        }

        public static void Label(Rect position, string text) { Record(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Record(text); }
        public static void Label(Rect position, GUIContent content) { Record(content.text); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { Record(content.text); }
        public static void Label(Rect position, Texture image) { }
        public static void Box(Rect position, string text) { Record(text); }
        public static void Box(Rect position, string text, GUIStyle style) { Record(text); }
        public static void Box(Rect position, GUIContent content) { Record(content.text); }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { Record(content.text); }
        public static void Box(Rect position, Texture image) { }
        public static bool Button(Rect position, string text) { return ButtonControl(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return ButtonControl(text); }
        public static bool Button(Rect position, GUIContent content) { return ButtonControl(content.text); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return ButtonControl(content.text); }
        public static bool Button(Rect position, Texture image) { return ButtonControl(image == null ? string.Empty : image.name); }
        /// <summary>
        /// This behaves like Button, returning true once per queued click; Unity's RepeatButton
        /// returns true on every frame while the mouse is held down over it.
        /// </summary>
        public static bool RepeatButton(Rect position, string text) { return ButtonControl(text); }
        public static string TextField(Rect position, string text) { return TextControl(text); }
        /// <summary>
        /// maxLength is ignored, so the typed text is never cut short; Unity stops the text at
        /// maxLength characters.
        /// </summary>
        public static string TextField(Rect position, string text, int maxLength) { return TextControl(text); }
        public static string TextField(Rect position, string text, GUIStyle style) { return TextControl(text); }
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return TextControl(text); }
        public static string TextArea(Rect position, string text) { return TextControl(text); }
        public static string TextArea(Rect position, string text, GUIStyle style) { return TextControl(text); }
        public static bool Toggle(Rect position, bool value, string text) { return ToggleControl(value, text); }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return ToggleControl(value, text); }
        public static bool Toggle(Rect position, bool value, GUIContent content) { return ToggleControl(value, content.text); }
        /// <summary>
        /// The value always comes back unchanged, because the player cannot drag the thumb here; in
        /// Unity a drag returns the new value between the two ends.
        /// </summary>
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return SliderControl(value, leftValue, rightValue); }
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return SliderControl(value, topValue, bottomValue); }
        /// <summary>
        /// Scrollbars record nothing and return the value as passed, unlike Unity, where dragging
        /// the bar returns a new value.
        /// </summary>
        public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue) { return value; }
        public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue) { return value; }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
        public static void BeginGroup(Rect position) { }
        public static void BeginGroup(Rect position, string text) { Record(text); }
        public static void BeginGroup(Rect position, GUIStyle style) { }
        public static void EndGroup() { }
        /// <summary>
        /// The scroll position is returned as passed, so content never scrolls; Unity returns the
        /// position after the player scrolls with the wheel or the bars.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void SetNextControlName(string name) { _nextControlName = name; }
        public static string GetNameOfFocusedControl() { return _focused ?? string.Empty; }
        public static void FocusControl(string name) { _focused = name; }
        public static void FocusWindow(int windowID) { }
        public static void BringWindowToFront(int windowID) { }
        /// <summary>
        /// Dragging does nothing here, so Window always returns the rectangle it was given; in
        /// Unity a drag moves the window and Window returns the moved rectangle.
        /// </summary>
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
        public static void UnfocusWindow() { }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return WindowControl(id, clientRect, func, text); }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { return WindowControl(id, clientRect, func, text); }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content) { return WindowControl(id, clientRect, func, content.text); }

        internal static Rect WindowControl(int id, Rect clientRect, WindowFunction func, string text)
        {
            Record("== " + text + " ==");
            func(id);
            return clientRect;
        }
    }

    public partial class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption MinWidth(float v) { return new GUILayoutOption("MinWidth", v); }
        public static GUILayoutOption MaxWidth(float v) { return new GUILayoutOption("MaxWidth", v); }
        public static GUILayoutOption MinHeight(float v) { return new GUILayoutOption("MinHeight", v); }
        public static GUILayoutOption MaxHeight(float v) { return new GUILayoutOption("MaxHeight", v); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand ? 1 : 0); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("ExpandHeight", expand ? 1 : 0); }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Record(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record(text); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Record(content.text); }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Record(content.text); }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Record(text); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record(text); }
        public static void Box(GUIContent content, params GUILayoutOption[] options) { GUI.Record(content.text); }
        public static void Box(Texture image, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.ButtonControl(text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.ButtonControl(text); }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.ButtonControl(content.text); }
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.ButtonControl(content.text); }
        public static bool Button(Texture image, params GUILayoutOption[] options) { return GUI.ButtonControl(image == null ? string.Empty : image.name); }
        public static bool RepeatButton(string text, params GUILayoutOption[] options) { return GUI.ButtonControl(text); }
        public static bool RepeatButton(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.ButtonControl(text); }
        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.TextControl(text); }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.TextControl(text); }
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return GUI.TextControl(text); }
        public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.TextControl(text); }
        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.TextControl(text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.ToggleControl(value, text); }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.ToggleControl(value, text); }
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return GUI.ToggleControl(value, content.text); }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return GUI.SliderControl(value, leftValue, rightValue); }
        public static float VerticalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return GUI.SliderControl(value, leftValue, rightValue); }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record(text); }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record(text); }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, string text) { GUI.Record(text); }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void BeginArea(Rect screenRect, string text, GUIStyle style) { GUI.Record(text); }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { return GUI.WindowControl(id, screenRect, func, text); }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.WindowControl(id, screenRect, func, text); }
    }

    public partial class GUILayoutUtility
    {
        /// <summary>
        /// The same fixed rectangle is returned whatever was drawn; Unity returns the rectangle of
        /// the last control placed by GUILayout.
        /// </summary>
        public static Rect GetLastRect() { return new Rect(0, 0, 100, 20); }
        /// <summary>
        /// The rectangle always sits at the origin with the requested size; Unity places it within
        /// the current layout group.
        /// </summary>
        public static Rect GetRect(float width, float height) { return new Rect(0, 0, width, height); }
        public static Rect GetRect(float width, float height, params GUILayoutOption[] options) { return new Rect(0, 0, width, height); }
        public static Rect GetRect(float width, float height, GUIStyle style, params GUILayoutOption[] options) { return new Rect(0, 0, width, height); }
        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { Vector2 s = style.CalcSize(content); return new Rect(0, 0, s.x, s.y); }
    }
}
