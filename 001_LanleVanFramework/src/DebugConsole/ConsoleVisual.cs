using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanleVan.Framework.Extensions;
using LanleVan.Framework.Log;

namespace LanleVan.Framework.DebugConsole
{
    /// <summary>
    /// A MonoBehaviour rendering the console.
    /// </summary>
    public class ConsoleVisual : MonoBehaviour
    {
        private const string DefaultName = "_debugConsole";
        private const int DefaultDepth = 0;
        private const KeyCode DefaultToggleKey = KeyCode.BackQuote;
        private const int DefaultInputHistorySize = 10;
        private const int BorderOffset = 10;
        private const int NavButtonWidth = 45;
        private const int NavButtonSpace = 20;
        private const int GESTURE_FINGER_COUNT = 3;
        private const int GESTURE_TAP_COUNT = 4;
        private const float GESTURE_DELAY = 0.4f;

        /// <summary>
        /// Private logger for this class; it shadows Console.Log inside this type.
        /// </summary>
        private static Notify Log = Notify.GetInstance(typeof(ConsoleVisual));

        //Persistence vars
        protected Rect _drawRect;
        private static ConsoleVisual _instance;
        /// <summary>
        /// The position counts lines scrolled up from the newest entry, where 0 means showing the
        /// latest. It is static and shared by every instance.
        /// </summary>
        private static int _msgHistoryPosition;
        private static KeyCode _toggleKey = DefaultToggleKey;

        //GUI
        private Texture2D _background;
        private Texture2D _backgroundHover;
        private GUIStyle _textStyle;
        private GUIStyle _buttonStyle;
        private GUIStyle _scrollbarStyle;
        private GUIStyle _thumbStyle;
        private GUIStyle _labelStyle;
        private float _scrollbarWidth;
        /// <summary>
        /// The input area text
        /// </summary>
        private string _input;
        private int _renderDepth;

        //Input History
        private List<string> _inputHistory;
        private static int _inputHistorySize = DefaultInputHistorySize;
        private int _inputHistoryPosition;
        private float _contentHeight;
        private bool _isKeyboardVisible = false;
        private static bool _lastFrameWasDown = false;
        private static int _tapCount = 0;
        private static float _timeSinceLastTouch = 0f;

        private bool upPressed = false;
        private bool dnPressed = false;
        private bool guiInitialized = false;

        #region Awake

        private void Awake()
        {
            _inputHistory = new List<string>();

            _inputHistoryPosition = 0;

            // Load Input History
            LoadInputHistory();

            _renderDepth = DefaultDepth;
        }

        private bool IsMobile()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
        }

        #endregion

        #region GUI

        /// <summary>
        /// Init GUI.
        /// </summary>
        private void InitGUI()
        {
            _background = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            _background.Fill(0.5f, 0.5f, 0.5f, 0.5f);

            _backgroundHover = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            _backgroundHover.Fill(0.5f, 0.6f, 0.65f, 0.8f);

            _scrollbarWidth = IsMobile() ? 40 : 12;

            _scrollbarStyle = new GUIStyle(GUI.skin.verticalScrollbar);
            _scrollbarStyle.border.left = 0;
            _scrollbarStyle.border.right = 0;
            _scrollbarStyle.fixedWidth = _scrollbarWidth;
            _scrollbarStyle.normal.background = _background;
            _scrollbarStyle.active.background = _background;

            _thumbStyle = new GUIStyle(GUI.skin.verticalScrollbarThumb);
            _thumbStyle.border.left = 0;
            _thumbStyle.fixedWidth = _scrollbarWidth;
            _thumbStyle.fixedHeight = _scrollbarWidth;
            _thumbStyle.normal.background = _background;
            _thumbStyle.active.background = _background;

            _buttonStyle = new GUIStyle();
            _buttonStyle.fontSize = IsMobile() ? 0 : 16;
            _buttonStyle.fontStyle = FontStyle.Normal;
            _buttonStyle.focused.textColor = Color.white;
            _buttonStyle.hover.textColor = Color.white;
            _buttonStyle.active.textColor = Color.black;
            _buttonStyle.normal.textColor = Color.white;
            _buttonStyle.alignment = TextAnchor.MiddleCenter;
            _buttonStyle.focused.background = _background;
            _buttonStyle.normal.background = _background;
            _buttonStyle.hover.background = _background;
            _buttonStyle.active.background = _backgroundHover;

            _textStyle = new GUIStyle();
            _textStyle.fontSize = IsMobile() ? 0 : 16;
            _textStyle.fontStyle = FontStyle.Normal;
            _textStyle.focused.textColor = Color.white;
            _textStyle.normal.textColor = Color.white;
            _textStyle.focused.background = _background;
            _textStyle.normal.background = _background;
            _textStyle.alignment = TextAnchor.MiddleLeft;

            _labelStyle = new GUIStyle();
            _labelStyle.fontSize = IsMobile() ? 0 : 16;
            _labelStyle.fontStyle = FontStyle.Normal;
            _labelStyle.normal.textColor = Color.white;

            // Height of one text line. "|y" covers ascender and descender so rows don't clip.
            _contentHeight = _textStyle.CalcHeight(new GUIContent("|y"), 1);

            _input = string.Empty;
        }

        /// <summary>
        /// Draws the console
        /// </summary>
        protected virtual void OnGUI()
        {
            // GUI.skin may only be touched inside OnGUI, so styles are built lazily on the first
            // call.
            if (!guiInitialized)
            {
                InitGUI();

                guiInitialized = true;
            }
            // setup the console using the current screen width and height
            var consoleHeight = Screen.height / 2f;

            GUI.depth = _renderDepth;

            _drawRect = new Rect(0, 0, Screen.width, consoleHeight);
            GUI.DrawTexture(_drawRect, _background);

            float inputfieldHeight = GetTextFieldHeight();

            // process console input
            Rect inputfield = new Rect(BorderOffset, consoleHeight - inputfieldHeight - BorderOffset, Screen.width - NavButtonSpace, inputfieldHeight);
            _textStyle.focused.textColor = Color.white;

            GUI.SetNextControlName("console_input");
            _input = GUI.TextField(inputfield, _input, _textStyle);

            // never allow the console toggle character to be added to the string!
            var toggleChar = new string((char)_toggleKey, 1);
            if (_input.Contains(toggleChar))
                _input = _input.Replace(toggleChar, string.Empty);

            // draw the console text area
            inputfield.width -= _scrollbarWidth;

            // iterate the log contents in reverse
            for (var i = Console.MessageHistory.Count - 1; i >= 0; i--)
            {
                // Draws from the newest line upward, stepping one row height per line until the
                // top of the panel is reached.
                var pos = i - _msgHistoryPosition; // relative pos for console scrolling
                if (pos < 0)
                {
                    // first message in the list is above the viewable area
                    break;
                }

                inputfield.y -= _contentHeight;
                if (inputfield.y < 0)
                {
                    // last visible message
                    break;
                }

                _labelStyle.normal.textColor = Console.MessageHistory[pos].Color;
                GUI.Label(inputfield, Console.MessageHistory[pos].Text, _labelStyle);
            }

            DrawScrollbar();
            HandleInput();

            // console.txt needs to remain focused to process input, so make sure that nothing else 
            // can steal it.  The only situation this doesn't fully cover is when you set the textbox
            // text AFTER losing and regaining focus.
            if (!IsMobile())
                GUI.FocusControl("console_input");
        }

        private float GetTextFieldHeight()
        {
            return _contentHeight * (IsMobile() ? 4 : 1);
        }

        private void DrawScrollbar()
        {
            float inputfieldHeight = GetTextFieldHeight();
            var consoleHeight = Screen.height / 2f;
            // The scrollbar fills the panel minus the top border, the input field, and the gaps
            // around it.
            float scrollbarHeight = consoleHeight - 3 * BorderOffset - inputfieldHeight;

            // custom skin for the scrollbar slider
            if (Console.MessageHistory.Count == 0f) GUI.enabled = false; // sets skin to disabled skin for slider.
            var oldScrollbarSkin = GUI.skin.verticalSlider;
            var oldThumbSkin = GUI.skin.verticalSliderThumb;
            GUI.skin.verticalSlider = _scrollbarStyle;
            GUI.skin.verticalSliderThumb = _thumbStyle;

            // y needs to be 0 as top (largest value), because slider's top is 0
            var sliderPos = _msgHistoryPosition;
            var bottomValue = 0f;
            // The message count is the top value and 0 the bottom, so dragging up scrolls toward
            // older lines.
            float scrollbarReturnVal = GUI.VerticalSlider(new Rect(Screen.width - BorderOffset - _scrollbarWidth, BorderOffset, _scrollbarWidth, scrollbarHeight),
                sliderPos, Console.MessageHistory.Count, bottomValue);
            GUI.skin.verticalSlider = oldScrollbarSkin;
            GUI.skin.verticalSliderThumb = oldThumbSkin;
            GUI.enabled = true;

            // Only set the _msgHistoryPosition if the scrollbar value has actually changed.
            // If we always do it, we get caught in pagedown/pageup locks when there is no
            // scrollbar movement.
            if ((int)scrollbarReturnVal != _msgHistoryPosition)
            {
                _msgHistoryPosition = (int)scrollbarReturnVal;
            }
        }

        private void HandleInput()
        {
            bool inputReceived = false;

            // Check if Keyboard just disappeared -> Execute Command
            if (IsMobile())
            {
                // Key events on mobile are only logged as warnings here.
                if (Event.current.type == EventType.KeyUp || Event.current.type == EventType.KeyDown)
                    Log.Warning(Event.current.keyCode + "," + Event.current.type);

                if (_isKeyboardVisible != TouchScreenKeyboard.visible)
                {
                    _isKeyboardVisible = TouchScreenKeyboard.visible;
                    if (!_isKeyboardVisible)
                        ExecuteCommand();
                }
            }

            // process console commands and clear command line
            if ((Event.current.keyCode == KeyCode.Return)
                && Event.current.type == EventType.KeyUp
                && !string.IsNullOrEmpty(_input))
            {
                ExecuteCommand();
            }

            // process keyboard shortcuts for scrolling console history
            if (Event.current.keyCode == KeyCode.PageUp) MsgHistoryPrev();
            if (Event.current.keyCode == KeyCode.PageDown) MsgHistoryNext();
            // PageUp and PageDown act on every event carrying that key code, not only on KeyUp.
            if (Event.current.keyCode == KeyCode.Home && Event.current.type == EventType.KeyUp) ResetMsgHistory(); // reset _msgHistoryPosition on Home

            // handle up/down arrows for input history cycling.
            if (upPressed || (Event.current.keyCode == KeyCode.UpArrow && Event.current.type == EventType.KeyUp))
            {
                upPressed = false;
                // Position 1 is the newest entry and Count is the oldest. Both ends clamp so the
                // index below stays in range.
                _inputHistoryPosition++;
                
                if (_inputHistoryPosition <= _inputHistory.Count) inputReceived = true;
                else _inputHistoryPosition = _inputHistory.Count;
            }
            if (dnPressed || (Event.current.keyCode == KeyCode.DownArrow && Event.current.type == EventType.KeyUp))
            {
                dnPressed = false;
                _inputHistoryPosition--;

                // When the history is empty, the clamp leaves position 1 and inputReceived stays
                // false, so no index happens.
                if (_inputHistoryPosition >= 1) inputReceived = true;
                else _inputHistoryPosition = 1;
            }

            // when the input History position has been modified, put that string in the input field.
            if (inputReceived)
            {
                // InputHistory and the console display are stacks, so we need to reverse the position we
                // use for input history, so previous commands don't appear at the top of the stack.
                _input = _inputHistory[_inputHistory.Count - _inputHistoryPosition];
                inputReceived = false;
            }
        }

        /// <summary>
        /// Scrolling is reset before logging the echoed input, so the new lines are visible. The
        /// finally block clears the field even if the command throws.
        /// </summary>
        private void ExecuteCommand()
        {
            // due to the processing order, we need to set our position back to the
            // end of the buffer here before we call UpdateLog so the new entry is actually
            // visible to the user.
            try
            {
                _msgHistoryPosition = 0;
                Console.Log(_input, Color.grey);
                UpdateInputHistory(_input);

                Console.ExecuteCommand(_input);
            }
            finally
            {
                _input = string.Empty;
            }
        }

        private void UpdateInputHistory(string input)
        {
            // The oldest entry is dropped once the size is exceeded. PlayerPrefs keys are then
            // rewritten from index 0, so stale higher keys are only overwritten, never deleted.
            _inputHistory.Add(input);
            if (_inputHistory.Count > _inputHistorySize)
                _inputHistory.RemoveAt(0); // remove the bottom element.

            for (int i = 0; i < _inputHistory.Count; i++)
                PlayerPrefs.SetString("ConsoleHistory" + i, _inputHistory[i]);
        }

        private void LoadInputHistory()
        {
            // load up to _inputHistorySize from PlayerPrefs.
            for (int i = 0; i < _inputHistorySize; i++)
            {
                string key = "ConsoleHistory" + i;
                if (PlayerPrefs.HasKey(key))
                    _inputHistory.Add(PlayerPrefs.GetString(key));
                else
                    return;
            }
        }
        #endregion

        #region Static Interface

        /// <summary>
        /// Is the console currently visible.
        /// </summary>
        public static bool IsVisible
        {
            get
            {
                if (_instance == null)
                    return false;

                return _instance.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// The key to use to toggle the console.
        /// </summary>
        public static KeyCode ToggleKey
        {
            get
            {
                return _toggleKey;
            }
            set
            {
                _toggleKey = value;
            }
        }

        public static int InputHistorySize
        {
            get
            {
                return _inputHistorySize;
            }
            set
            {
                _inputHistorySize = value;

                // Resets cycling so the next Up starts from the newest entry.
                if (_instance != null)
                    _instance._inputHistoryPosition = 0;
            }
        }

        /// <summary>
        /// Scrolls down Console message
        /// </summary>
        public static void MsgHistoryPrev()
        {
            // Capped at the message count, the same upper bound the scrollbar uses.
            if (_msgHistoryPosition < Console.MessageHistory.Count)
                _msgHistoryPosition++;
        }

        /// <summary>
        /// Scrolls up Console Message
        /// </summary>
        public static void MsgHistoryNext()
        {
            if (_msgHistoryPosition > 0)
                _msgHistoryPosition--;
        }

        public static void ResetMsgHistory()
        {
            _msgHistoryPosition = 0;
        }

        /// <summary>
        /// Hide or show the console.
        /// </summary>
        public static void Toggle<T>() where T : ConsoleVisual
        {
            // only toggle if the gameobject is currently alive
            if (_instance == null)
            {
                Create<T>();
            }

            _instance.ToggleInternal();
        }

        /// <summary>
        /// Template toggle method of the <see cref="ConsoleVisual"/>.
        /// </summary>
        protected virtual void ToggleInternal()
        {
            gameObject.SetActive(!gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Must be called once per frame so that a touch sequence idle for over 3 seconds is reset.
        /// </summary>
        public static void DetectUpdate()
        {
            _timeSinceLastTouch += Time.deltaTime;
        }

        /// <summary>
        /// Processes console toggle input.
        /// </summary>
        public static void ProcessInput<T>() where T : ConsoleVisual
        {
            // Expects to run inside OnGUI, because Event.current is only set there.
            if (Event.current.keyCode == _toggleKey && Event.current.type == EventType.KeyUp)
                Toggle<T>();

            CheckTouchToggle<T>();
        }

        public static void ProcessInput()
        {
            ProcessInput<ConsoleVisual>();
        }

        /// <summary>
        /// Check if toggle is triggered by a touch.
        /// </summary>
        private static void CheckTouchToggle<T>() where T : ConsoleVisual
        {
            if (Input.touchCount == GESTURE_FINGER_COUNT)
            {
                // Only the frame where three fingers first land counts as a tap. Holding them down
                // does not count again.
                if (!_lastFrameWasDown)
                {
                    _lastFrameWasDown = true;
                    _tapCount++;
                    _timeSinceLastTouch = 0f;

                    if (_tapCount == GESTURE_TAP_COUNT)
                    {
                        ResetTouch();

                        // The gesture toggles the console, creating it first if needed, so it can show
                        // a hidden console as well as hide a visible one.
                        Toggle<T>();
                    }
                }
            }
            else
            {
                _lastFrameWasDown = false;
            }

            if (_timeSinceLastTouch > 3f)
                ResetTouch();
        }

        private static void ResetTouch()
        {
            _lastFrameWasDown = false;
            _timeSinceLastTouch = 0f;
            _tapCount = 0;
        }

        /// <summary>
        /// Creates the <see cref="ConsoleVisual"/> instance.
        /// </summary>
        public static void Create()
        {
            Create<ConsoleVisual>();
        }


        /// <summary>
        /// Creates a specific <see cref="ConsoleVisual"/> instance.
        /// </summary>
        /// <typeparam name="T">Must inherit <see cref="ConsoleVisual"/>.</typeparam>
        public static void Create<T>() where T : ConsoleVisual
        {
            if (_instance != null)
                throw new InvalidOperationException("Console instance already exists!");

            GameObject obj = new GameObject(DefaultName);
            DontDestroyOnLoad(obj);
            _instance = obj.AddComponent<T>();
            // The new console starts hidden, so Toggle right after Create shows it.
            obj.SetActive(false);
        }

        public static void Destroy()
        {
            if (_instance == null)
                throw new InvalidOperationException("Console instance already in a destroyed state!");

            // Destroy is deferred by Unity, but _instance clears immediately, so Create can be
            // called again at once.
            Destroy(_instance.gameObject);
            _instance = null;
        }

        /// <summary>
        /// Checks if the <see cref="ConsoleVisual"/> instance exists.
        /// </summary>
        public static bool IsCreated
        {
            get
            {
                return _instance != null;
            }
        }

        #endregion
    }
}
