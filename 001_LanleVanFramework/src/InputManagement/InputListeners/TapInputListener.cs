/*
 * Turns tracked inputs into tap and double-tap messages sent through Messenger. ProcessInput keeps
 * only inputs that ended this frame after a short, nearly motionless press outside every ignore
 * region, then either treats them as screen taps or raycasts from Camera.main to find a tapped
 * object, depending on TapMode. SendScreenMessage and SendObjectMessage pick single or double tap
 * from the time since lastTapTime, which ProcessInput updates only after sending. Each accepted
 * tap is also stored per slot with its time, so DrawDebugGUI can draw fading dots at recent tap
 * positions.
 */
using System.Collections.Generic;
using UnityEngine;
using OnGUIUtils = LanleVan.Framework.OnGUI.OnGUIUtils;
using GUI = UnityEngine.GUI;

namespace LanleVan.Framework.InputManagement.InputListeners
{
    public class TapInputListener : InputListener
    {
        /// <summary>
        /// ScreenOnly never raycasts; ObjectOnly never sends screen messages; ScreenAndObject sends
        /// both messages when the ray hits; ScreenOrObject sends the object message on a hit and
        /// the screen message otherwise.
        /// </summary>
        public enum TapMode { ScreenOnly, ObjectOnly, ScreenAndObject, ScreenOrObject };
        /// <summary>
        /// Upper bound on an input's DurationDown for it to count as a tap.
        /// </summary>
        public const float DEFAULT_TAP_DELAY = 0.15f;
        /// <summary>
        /// Maximum realtimeSinceStartup gap, in seconds, between taps for the second one to count
        /// as a double tap.
        /// </summary>
        public const float DEFAULT_DOUBLE_TAP_DELAY = 0.5f;
        /// <summary>
        /// Maximum travel between press and release as a fraction of the screen, so 0.025 allows
        /// 2.5%.
        /// </summary>
        public const float DEFAULT_TAP_PERCENTAGE_TRAVELED_MAX = 0.025f;

        /// <summary>
        /// Each entry is tested against the input's release position; a match drops that tap.
        /// </summary>
        private List<IIgnoreRegion> _ignoreRegions = new List<IIgnoreRegion>();

        //message sent when a screen tap is detected
        private string screenTapMessage;

        //message sent when a screen doubletap is detected
        private string screenDoubleTapMessage;

        //message sent when an object tap is detected
        private string objectTapMessage;

        //message sent when a object doubletap is detected
        private string objectDoubleTapMessage;

        //flag to enable single tap
        private bool singleTap;

        //flag to enable double tap
        private bool doubleTap;

        //amount of delay between single taps
        private float tapDelay;

        //amount of delay between double taps
        private float doubleTapDelay;

        //used internally for drawing recent taps in the debug GUI
        private float[] tapTimes = new float[InputManager.MAX_INPUTS];
        /// <summary>
        /// Written by slot index in ProcessInput, while DrawDebugGUI reads tapTimes by each stored
        /// input's InputID.
        /// </summary>
        private TrackedInput[] tapInputs = new TrackedInput[InputManager.MAX_INPUTS];

        //used internally for remembering when the last tap message was sent
        private float lastTapTime ;

        //used internally to calculate if the input traveled a max amount
        //tapPercentageTraveledMax is a percentage of 0-1 with 1 being the full screen
        private float tapPercentageTraveledMax;
        
        //used internally for denoting whether the tap should be sent regardless of consumed state
        private bool processConsumed;

        //mask used for specifying what layers should be checked for during expensive raycasts, etc
        private int layerMask;

        //used internally for specifying what input listener type is desired
        private TapMode tapMode;

        /// <summary>
        /// The full constructor; every other constructor chains to it and fills the missing
        /// arguments with the defaults above.
        /// </summary>
        public TapInputListener(string screenTapMessage,
            string objectTapMessage,
            string screenDoubleTapMessage,
            string objectDoubleTapMessage,
            bool singleTap,
            bool doubleTap,
            float tapDelay,
            float doubleTapDelay,
            bool processConsumed,
            TapMode tapMode,
            int layerMask,
            float tapPercentageTraveledMax)
        {
            this.screenTapMessage = screenTapMessage;
            this.objectTapMessage = objectTapMessage;
            this.screenDoubleTapMessage = screenDoubleTapMessage;
            this.objectDoubleTapMessage = objectDoubleTapMessage;
            this.singleTap = singleTap;
            this.doubleTap = doubleTap;
            this.tapDelay = tapDelay;
            this.doubleTapDelay = doubleTapDelay;
            this.processConsumed = processConsumed;
            this.tapMode = tapMode;
            this.layerMask = layerMask;
            this.tapPercentageTraveledMax = tapPercentageTraveledMax;
            // Unused slots are marked with InputID -1, so DrawDebugGUI skips them.
            for (int i = 0; i < tapInputs.Length; i++) tapInputs[i].Reset();
        }

        public TapInputListener(string screenTapMessage,
            string objectTapMessage,
            string screenDoubleTapMessage,
            string objectDoubleTapMessage,
            bool singleTap,
            bool doubleTap,
            float tapDelay,
            float doubleTapDelay,
            bool processConsumed,
            TapMode tapMode,
            int layerMask) : this(screenTapMessage, objectTapMessage, screenDoubleTapMessage, objectDoubleTapMessage, singleTap, doubleTap, tapDelay, doubleTapDelay, processConsumed, tapMode, layerMask, DEFAULT_TAP_PERCENTAGE_TRAVELED_MAX)
        {
        }

        /// <summary>
        /// Uses the default delays and travel limit and processes consumed inputs.
        /// </summary>
        public TapInputListener(string screenTapMessage,
            string objectTapMessage,
            string screenDoubleTapMessage,
            string objectDoubleTapMessage,
            bool singleTap,
            bool doubleTap,
            TapMode tapMode,
            int layerMask)
            : this(screenTapMessage, objectTapMessage, screenDoubleTapMessage, objectDoubleTapMessage, singleTap, doubleTap, DEFAULT_TAP_DELAY, DEFAULT_DOUBLE_TAP_DELAY, true, tapMode, layerMask, DEFAULT_TAP_PERCENTAGE_TRAVELED_MAX)
        {
        }

        /// <summary>
        /// Single taps only: both double-tap messages are null and doubleTap is false.
        /// </summary>
        public TapInputListener(string screenTapMessage,
            string objectTapMessage,
            TapMode tapMode,
            int layerMask)
            : this(screenTapMessage, objectTapMessage, null, null, true, false, DEFAULT_TAP_DELAY, DEFAULT_DOUBLE_TAP_DELAY, true, tapMode, layerMask, DEFAULT_TAP_PERCENTAGE_TRAVELED_MAX)
        {
        }

        /// <summary>
        /// Screen-only single taps; the layer mask of 0 has no effect because ScreenOnly never
        /// raycasts.
        /// </summary>
        public TapInputListener(string screenTapMessage,
            float tapDelay,
            bool processConsumed)
            : this(screenTapMessage, null, null, null, true, false, tapDelay, DEFAULT_DOUBLE_TAP_DELAY, processConsumed, TapMode.ScreenOnly, 0, DEFAULT_TAP_PERCENTAGE_TRAVELED_MAX)
        {
        }

        public TapInputListener(string screenTapMessage)
            : this(screenTapMessage, null, null, null, true, false, DEFAULT_TAP_DELAY, DEFAULT_DOUBLE_TAP_DELAY, true, TapMode.ScreenOnly, 0, DEFAULT_TAP_PERCENTAGE_TRAVELED_MAX)
        {
        }

        /// <summary>
        /// Object-only single taps, so no screen message is ever sent.
        /// </summary>
        public TapInputListener(string objectTapMessage,
            float tapDelay,
            bool processConsumed,
            int layerMask)
            : this(null, objectTapMessage, null, null, true, false, tapDelay, DEFAULT_DOUBLE_TAP_DELAY, processConsumed, TapMode.ObjectOnly, layerMask, DEFAULT_TAP_PERCENTAGE_TRAVELED_MAX)
        {
        }

        public TapInputListener(string objectTapMessage, int layerMask)
            : this(null, objectTapMessage, null, null, true, false, DEFAULT_TAP_DELAY, DEFAULT_DOUBLE_TAP_DELAY, true, TapMode.ObjectOnly, layerMask, DEFAULT_TAP_PERCENTAGE_TRAVELED_MAX)
        {
        }

        public void AddIgnoreRegion(IIgnoreRegion newRegion)
        {
            _ignoreRegions.Add(newRegion);
        }

        public void AddIgnoreCircle(Vector2 center, float radius)
        {
            AddIgnoreRegion(new IgnoreCircle(center, radius));
        }

        public void AddIgnoreRect(Rect newRect)
        {
            AddIgnoreRegion(new IgnoreRect(newRect));
        }

        /// <summary>
        /// Linear scan that stops at the first region containing the point; with no regions it
        /// returns false.
        /// </summary>
        public bool InIgnoreRegion(TrackedInput input)
        {
            for (int a = 0; a < _ignoreRegions.Count; a++)
            {
                if (_ignoreRegions[a].PointIgnored(input.Position))
                {
                    return true;
                }
            }

            return false;
        }

        public override bool ProcessInput(TrackedInput[] inputs)
        {
            for(int a = 0; a < inputs.Length; a++)
            {
                // Distance from where the press began to where it is now, converted to a screen
                // fraction.
                float fingerTravel = TrackedInput.ToScreenPercentage(inputs[a].DownPosition - inputs[a].Position).magnitude;

                // A consumed input is still handled when processConsumed is set.
                bool canProcess = !inputs[a].Consumed || processConsumed;
                // DurationDown > 0 excludes zero-length presses; with tapDelay 0.15, a 0.1 hold
                // passes and a 0.2 hold fails.
                bool valid = !inputs[a].Discarded && inputs[a].EndedThisFrame && inputs[a].DurationDown <= tapDelay && inputs[a].DurationDown > 0 && fingerTravel <= tapPercentageTraveledMax;
                bool ignored = InIgnoreRegion(inputs[a]);
                if (canProcess && valid && !ignored)
                {
                    Vector2 position = inputs[a].Position;

                    // Without a main camera every mode takes this path, so ObjectOnly sends
                    // nothing here but still records the tap and its time.
                    if(Camera.main == null || tapMode == TapMode.ScreenOnly)
                    {
                        if(tapMode != TapMode.ObjectOnly)
                            SendScreenMessage(position);
                        tapInputs[a] = inputs[a];
                        tapTimes[a] = Time.time;
                        // Recorded after sending, so the next tap's double-tap check measures the
                        // gap from this one.
                        lastTapTime = Time.realtimeSinceStartup;
					
                        // Goes on to the next input, so other inputs ending in the same frame are
                        // reported too.
                        continue;
                    }

                    //check if tap is an object tap
                    Ray ray = Camera.main.ScreenPointToRay(position);
                    RaycastHit hit = new RaycastHit();
                    // The ray has no distance limit; layerMask restricts which colliders it can
                    // hit.
                    if(UnityEngine.Physics.Raycast(ray, out hit, float.MaxValue, layerMask))
                    {	
                        SendObjectMessage(hit.collider.gameObject, hit);
                        // Only ScreenAndObject also sends a screen message on a hit;
                        // ScreenOrObject sends just the object message.
                        if(tapMode == TapMode.ScreenAndObject)
                            SendScreenMessage(position);
                    }
                        // Else it is a screen tap
                    else
                    {
                        if(tapMode != TapMode.ObjectOnly)
                            SendScreenMessage(position);
                    }

                    // The tap is recorded whether or not any message was actually sent.
                    tapInputs[a] = inputs[a];
                    tapTimes[a] = Time.time;
                    lastTapTime = Time.realtimeSinceStartup;
                }
            }

            // Always reports true, whether or not any tap was found.
            return true;
        }

        private void SendScreenMessage(Vector2 screenPosition)
        {
            // Example: previous tap at 10.0 and now 10.3 with a 0.5 delay gives 0.3, a double tap;
            // a gap of exactly 0.5 fires neither message.
            float timeDiff = Time.realtimeSinceStartup - lastTapTime;

            // With doubleTap off the single tap is always sent; with it on, single taps are held
            // back inside the double-tap window.
            if(singleTap && (!doubleTap || timeDiff > doubleTapDelay) && !string.IsNullOrEmpty(screenTapMessage))
                Messenger.Messenger.Send(screenTapMessage, screenPosition);
            if(doubleTap && timeDiff < doubleTapDelay && !string.IsNullOrEmpty(screenDoubleTapMessage))
                Messenger.Messenger.Send(screenDoubleTapMessage, screenPosition);
        }

        /// <summary>
        /// Same single/double rules as SendScreenMessage, sharing lastTapTime with it, so a screen
        /// tap followed by an object tap can count as a double tap.
        /// </summary>
        private void SendObjectMessage(GameObject go, RaycastHit hit)
        {
            float timeDiff = Time.realtimeSinceStartup - lastTapTime;

            if(singleTap && (!doubleTap || timeDiff > doubleTapDelay) && !string.IsNullOrEmpty(objectTapMessage))
                Messenger.Messenger.Send(objectTapMessage, go, hit);
            if(doubleTap && timeDiff < doubleTapDelay && !string.IsNullOrEmpty(objectDoubleTapMessage))
                Messenger.Messenger.Send(objectDoubleTapMessage, go, hit);
        }

        public override void DrawDebugGUI(TrackedInput[] inputs, bool details)
        {
            if (details)
            {
                GUI.Label(new Rect(0, 0, 80, 30), "TapInput");
                GUI.Label(new Rect(80, 0, 80, 30), tapMode.ToString());
                GUI.Label(new Rect(160, 0, 200, 30), "Mask: " + layerMask);
                GUI.Label(new Rect(250, 0, 200, 30), "TapDelay: " + tapDelay);
            }
            // Closes the GUI group the caller has open so the dots below are drawn in screen
            // coordinates; the zero-size BeginGroup at the end gives the caller's own EndGroup a
            // group to close.
            GUI.EndGroup();

            foreach(TrackedInput input in tapInputs)
            {
                // Reset slots have InputID -1 and are skipped, as is any ID outside tapTimes.
                if(input.InputID >= 0 && input.InputID < tapTimes.Length)
                {
                    // Alpha fades linearly over one second: a tap 0.25 s old gives 0.75, and after
                    // a second it reaches 0 or below.
                    float t = 1f - (((Time.time - tapTimes[input.InputID]) / 1f));

                    // GUI.color is saved and restored around DrawDot so any color change it makes
                    // does not leak into later GUI drawing.
                    Color orgColor = GUI.color;
                    OnGUIUtils.DrawDot(input.Position, input.InputID.ToString(), new Color(0.8f, 0.2f, 0.1f, t), true);
                    GUI.color = orgColor;
                }
            }

            GUI.BeginGroup(new Rect(0, 0, 0, 0));
        }
    }
}
