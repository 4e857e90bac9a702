namespace LanleVan.Framework.Utility
{
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// A FPS counter with some options.
    /// </summary>
    public class FPSCounter : MonoBehaviour
    {
        /// <summary>
        /// A single counter exists at a time; Activate reuses it.
        /// </summary>
        private static FPSCounter _instance = null;
        private float _accum = 0.0f;
        private int _frames = 0;
        private float _timeleft = 0.0f;
        private bool _showVisibly = true;

        /// <summary>
        /// Determines which part of the screen focus should be applied
        /// to the counter.
        /// </summary>
        public enum Anchor
        {
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight,
        }

        public Anchor anchor;

        /// <summary>
        /// How often to make an update.
        /// </summary>
        public float updateInterval = 1.0f;

        /// <summary>
        /// How far should the counter be from anchor point in pixels.
        /// </summary>
        public Vector2 pixelOffset = new Vector2(10.0f, 10.0f);

        /// <summary>
        /// The Frames Per Second.
        /// </summary>
        public static float GetFPS
        {
            get
            {
                // Shared across instances and updated every frame as the running average of the
                // current interval.
                return _fps;
            }
        }
        private static float _fps;
        private GUIStyle _labelStyle;
        private string _text;
        private Rect _labelRect;

        /// <summary>
        /// Activates the FPS counter and makes it visible on screen.
        /// </summary>        
        public static FPSCounter Activate()
        {
            return Activate(true);
        }

        /// <summary>
        /// Same as Activate(), but with an option of whether or not to actually draw
        /// the continer on screen.
        /// </summary>        
        public static FPSCounter Activate(bool showVisibly)
        {
            // IsActive checks Unity's null, so a counter destroyed with its scene object also
            // counts as inactive.
            if (!IsActive)
            {
                GameObject go = new GameObject("_fpsCounter");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<FPSCounter>();
            }

            // Visibility is set even on an existing counter, so Activate(false) hides without
            // destroying.
            _instance._showVisibly = showVisibly;

            return _instance;
        }

        /// <summary>
        /// If it's active, sets whether or not the FPS counter shows visibly.
        /// If not active, makes the FPS counter active and is set to show visibly.
        /// </summary>
        public static void Toggle()
        {
            // Switches between visible and hidden; it never destroys the counter.
            if (!IsActive || !_instance._showVisibly)
                Activate();
            else
                Deactivate();
        }

        /// <summary>
        /// Deactivates the FPS counter entirely. To only set the counter to be invisible (but still alive),
        /// use the Activate(boolean showVisibily) version.
        /// </summary>        
        public static void Deactivate()
        {
            Deactivate(false);
        }

        /// <summary>
        /// Destroys the FPS counter which also makes the FPS counter completely inactive. If destory is false,
        /// just sets the FPS counter to be invisible.
        /// </summary>
        /// <param name="destroy"></param>
        public static void Deactivate(bool destroy)
        {
            if (!IsActive)
                return;

            if (destroy)
            {
                Destroy(_instance.gameObject);
                _instance = null;
            }
            else
                Activate(false);
        }

        /// <summary>
        /// Is the FPS counter active (but possibily not visible)?
        /// </summary>
        public static bool IsActive
        {
            get
            {
                return _instance != null;
            }
        }

        /// <summary>
        /// Is the counter active and visible?
        /// </summary>
        public static bool IsVisible
        {
            get
            {
                return _instance != null ? _instance._showVisibly : false;
            }
        }
        #region MonoBehaviour Methods
        private void Start()
        {
            this._timeleft = this.updateInterval;
        }

        private void Update()
        {
            this._timeleft -= Time.deltaTime;
            // Sums instant FPS scaled by timeScale; frames with zero deltaTime add zero but still
            // count.
            this._accum += Time.deltaTime > 0 ? Time.timeScale / Time.deltaTime : 0;
            ++this._frames;
            
            // Example: frames at 0.01 and 0.02 seconds average to (100+50)/2 = 75.
            _fps = (this._accum / this._frames);

            // Interval ended - update GUI text and start new interval
            if (this._timeleft <= 0.0)
            {
                // display two fractional digits (f2 format)
                // Made it so we actually only allocated if there was actually a label style!
                if (this._labelStyle != null)
                {
                    // Instead of having to re-initialize every time, we're going to do a costly check the
                    // first time only to see if the label style is null or not, other we're to assume it's not
                    // and to just calculate the rect coordinates.
                    this._text = "FPS: " + (this._accum / this._frames).ToString("f2");

                    Vector2 size = this._labelStyle.CalcSize(new GUIContent(this._text) );
                    // Extra width so the box edge does not clip the text.
                    size.x += 10;

                    switch (this.anchor)
                    {
                        case Anchor.TopLeft:
                            this._labelRect = new Rect(this.pixelOffset.x, this.pixelOffset.y, size.x, size.y);
                            break;

                        case Anchor.TopRight:
                            // Right and bottom anchors offset inward from the screen edge, using
                            // the size measured at this refresh.
                            this._labelRect = new Rect((Screen.width - this.pixelOffset.x) - size.x, this.pixelOffset.y, size.x, size.y);
                            break;

                        case Anchor.BottomLeft:
                            this._labelRect = new Rect(this.pixelOffset.x, (Screen.height - size.y) - this.pixelOffset.y, size.x, size.y);
                            break;

                        case Anchor.BottomRight:
                            this._labelRect = new Rect((Screen.width - this.pixelOffset.x) - size.x, (Screen.height - size.y) - this.pixelOffset.y, size.x, size.y);
                            break;
                    }
                }

                
                // Counts restart each interval so the reading reflects only recent frames.
                this._timeleft = this.updateInterval;
                this._accum = 0.0f;
                this._frames = 0;
            }
        }

        private void OnGUI()
        {
            if (this._showVisibly)
            {
                if (this._labelStyle == null)
                {
                    // GUI.skin is only usable inside OnGUI, so the style is created here rather
                    // than in Start.
                    this._labelStyle = new GUIStyle(GUI.skin.box);
                    this._labelStyle.normal.textColor = Color.white;
                    this._labelStyle.alignment = TextAnchor.UpperRight;
                }

                GUI.Box(this._labelRect, this._text, this._labelStyle);
            }
        }
        #endregion
    }    
}
