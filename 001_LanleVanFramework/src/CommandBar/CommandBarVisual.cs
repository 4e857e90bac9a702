using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using LanleVan.Framework.Extensions;
using LanleVan.Framework.OnGUI;

namespace LanleVan.Framework.CommandBar
{
	/// <summary>
	/// Implements distplay of the command bar, you may create custom implementations by subclassing
	/// this visual implementation.
	/// </summary>
	public class CommandBarVisual : MonoBehaviour
	{
		private static string GO_NAME = "_commandBarVisual";

		private static KeyCode DEFAULT_TOGGLE_KEY = KeyCode.F1; // Windows/linux/OSX
		/// <summary>
		/// Input.touchCount must equal this exactly; any other count ends the current tap.
		/// </summary>
		private static int GESTURE_FINGER_COUNT = 3;
		private static int GESTURE_TAP_COUNT = 4;
		/// <summary>
		/// Pixels added to one button height when sizing the bar; see InitGUI.
		/// </summary>
		private static int GAP = 11;

		private static CommandBarVisual _instance = null;
		private static bool _guiInitialized = false;

		/// <summary>
		/// Gesture state is static, so taps are counted even while the bar is hidden or not yet
		/// created.
		/// </summary>
		private static bool _lastFrameWasDown = false;
		private static int _tapCount = 0;
		private static float _timeSinceLastTouch = 0.0f;

		/*
		 * toggle the menu:
		 * we do 4 taps of 3 fingers to show/hide the menu
		 */

		protected Rect _drawRect;
		private float _barHeight;
		private float _buttonHeight;
		private Texture2D _background;
		
		private Vector2 _scroller;
		private IList<CommandBarInfo> _systemMenuList;

		/// <summary>
		/// Only the first call creates the object; later calls, even with another T, keep the
		/// existing instance. The bar starts hidden.
		/// </summary>
		public static void Create<T>()where T:CommandBarVisual
		{
			if (_instance != null)return;

			GameObject go = new GameObject(GO_NAME);
			Object.DontDestroyOnLoad (go);
			
			// going to use instance fields so stuff will be initialized, 
			// awake/start wont be called
			_instance = go.AddComponent<T> ();
			_instance.gameObject.SetActive (false);
		}

		public static void Create()
		{
			Create<CommandBarVisual>();
		}

		public static void Destroy()
		{
			if (_instance == null)
				return;
			
			GameObject.Destroy (_instance.gameObject);
			_instance = null;
			_guiInitialized = false;
		}

		/// <summary>
		/// Method to initiate caching of the keystroke to detect whether it is the trigger key.
		/// </summary>
		public static void ProcessInput<T>()where T:CommandBarVisual
		{
			// Detect Keystroke
			if (Event.current.keyCode == DEFAULT_TOGGLE_KEY && Event.current.type == EventType.KeyUp)
				Toggle<T>();
			
			// Touch is checked on every call, including several OnGUI passes per frame; the down
			// flag keeps one held touch from counting twice.
			CheckTouchToggle<T> ();
		}

		public static void ProcessInput()
		{
			ProcessInput<CommandBarVisual> ();
		}

		private static void CheckTouchToggle<T>()where T:CommandBarVisual
		{
			// Check that were are touching the screen
			// if we are touching
			// and did not touch before
			// set touched state to true
			// otherwise do nothing

			// if we are not touching while
			// touched state is true
			// set touched state to false, tap completed
			// otherwise do nothing

			// if the time since last touch is greater 
			// than GESTURE_FINGER_COUNT seconds reset the gesture attempt

			if (Input.touchCount == GESTURE_FINGER_COUNT) {
				// Counts only the press edge, so holding three fingers over several frames is one
				// tap.
				if (!_lastFrameWasDown) {
					_lastFrameWasDown = true;
					
					_tapCount ++;
					// The timer only advances through DetectUpdate; unless that runs each frame
					// the gesture never times out.
					_timeSinceLastTouch = 0.0f; // reset timer
					
					if (_tapCount == GESTURE_TAP_COUNT) {
						// Reset before toggling so the next gesture starts from zero taps.
						ResetTouch ();
						Toggle<T>();
					}
				}
			} else {
				// Detect touch is up
				_lastFrameWasDown = false;
			}
			
			// Example: three taps and then a pause above 3 seconds start the count again at zero.
			if (_timeSinceLastTouch > GESTURE_FINGER_COUNT)  // reset timer
				ResetTouch ();
		}

		private static void ResetTouch ()
		{
			_lastFrameWasDown = false;
			_timeSinceLastTouch = 0.0f;
			_tapCount = 0;
		}
		
		/// <summary>
		/// Method to toggle the visibility state of the command bar.
		/// </summary>
		public static void Toggle()
		{
			Create ();

			_instance.ToggleInternal ();
		}

		public static void Toggle<T>()where T:CommandBarVisual
		{
			Create<T>();

			_instance.ToggleInternal ();
		}

		protected virtual void ToggleInternal()
		{
			// Takes a fresh view when opening, which picks up a list replaced by ClearAll.
			if(!this.gameObject.activeInHierarchy)
			{
				_systemMenuList = CommandBar.Items;
			}

			this.gameObject.SetActive(!this.gameObject.activeInHierarchy);
		}

		/// <summary>
		/// Runs on the first OnGUI pass. Example: a 720-pixel screen gives 720 / 11 = 65 by integer
		/// division, raised to the minimum if smaller.
		/// </summary>
		private void InitGUI()
		{
			// Create color for texturing the bar border
			_background = new Texture2D(2, 2, TextureFormat.RGBA32, false);
			_background.Fill (0.25f, 0.25f, 0.25f, 0.75f);

			// Initialize and layout size
			_barHeight = (Screen.height / 11);

			// Set bar height to minimum needed to display
			int NEED_HEIGHT = OnGUIUtils.BUTTON_HEIGHT * 2 + GAP;
			if (_barHeight < NEED_HEIGHT)
				_barHeight = NEED_HEIGHT;

			// The minimum above keeps this at least one OnGUIUtils button height.
			_buttonHeight = _barHeight - (OnGUIUtils.BUTTON_HEIGHT + GAP);
		}
		
		protected virtual void OnGUI()
		{
			// Static flag reset by Destroy, so a recreated bar sizes itself again.
			if (!_guiInitialized)
			{
				InitGUI();
				_guiInitialized = true;
			}
			
			DrawBackground();
			DrawButtons();
		}
		
		private void DrawBackground()
		{
			// Initialize
			GUI.depth = 0;
			// Recomputed each pass to stay on the bottom edge, while the bar height is fixed at
			// first draw.
			_drawRect = new Rect(0, Screen.height - _barHeight, Screen.width, _barHeight);
			GUI.DrawTexture(_drawRect, _background);
		}

		private void DrawButtons()
		{
			GUILayout.BeginArea(new Rect(0, Screen.height - _barHeight, Screen.width, _barHeight));
			{
				// Horizontal scrollbar always shown and vertical never, so a row wider than the
				// screen scrolls sideways.
				this._scroller = GUILayout.BeginScrollView (this._scroller, true, false, 
				                                           GUI.skin.horizontalScrollbar, GUIStyle.none, 
				                                           GUILayout.Width(Screen.width), GUILayout.Height(_barHeight)); {
					
					
						
					GUILayout.BeginHorizontal (); {
						for (int i = 0; i < _systemMenuList.Count; i++) {
							// Visibility callbacks run on every GUI pass.
							if (!_systemMenuList [i].IsVisible) {
								continue;
							}
							
							Vector2 size = GUI.skin.button.CalcSize (new GUIContent (_systemMenuList [i].label));
							
							// Ten pixels of padding beyond the label's measured width.
							size.x += 10;

							if (GUILayout.Button (_systemMenuList [i].label, GUILayout.Height (_buttonHeight), GUILayout.Width (size.x))) {
								// Runs by label through CommandBar, so a command removed since the
								// list was taken does nothing.
								CommandBar.ExecuteCommand (_systemMenuList [i].label);
							}
						}
					} GUILayout.EndHorizontal ();
				} GUILayout.EndScrollView ();
			} GUILayout.EndArea();
		}

		public static bool IsVisible
		{
			get
			{
				if (_instance == null)return false;
				
				return _instance.gameObject.activeInHierarchy;
			}
		}

		/// <summary>
		/// Must be called once per frame to age the tap timer; ProcessInput never advances it.
		/// </summary>
		public static void DetectUpdate()
		{
			_timeSinceLastTouch += Time.deltaTime;
		}
	}
}
