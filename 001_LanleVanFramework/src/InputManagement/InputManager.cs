using LanleVan.Framework.Managers;
using LanleVan.Framework.InputManagement.InputCollectors;
using LanleVan.Framework.DebugConsole;
using System;

namespace LanleVan.Framework.InputManagement
{
    /// <summary>
    /// The InputManager uses an IInputCollector to gather along with tracking the lifecycle
    /// of all the inputs on the device. Modules obtain available inputs via the parallel 
    /// listeners goal establishes a rule for capturing a determined set of available inputs.
    /// </summary>
    public class InputManager : BaseSingletonManager<InputManager>
    {
        #region Private Properties

        public enum InputType
        {
            Invalid,
            Mouse,
            SingleTouch,
            MultiTouch
        }

        #endregion Private Properties

        #region Public Properties

        public InputType PlatformInputType { get; private set; }
        
        private const string GAME_OBJECT_NAME = "_InputManager";

        public const int MAX_INPUTS = 10;

        /// <summary>
        /// Toggles accepting inputs from the controller, so that it may be avoided when
        /// not neccessary
        /// </summary>
        public bool Enabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                // Assigning the same value again does nothing, so inputs are only abandoned on a
                // real change from enabled to disabled.
                if (isEnabled != value)
                {
                    isEnabled = value;
                    if (!isEnabled)
                    {
                        AbandonCurrentInputs();
                    }
                    else
                    {
                        // Marks the next Update as the first after enabling, so presses ended
                        // during that frame are cleared before listeners see them.
                        wasEnabled = false;
                    }
                }
            }
        }

        #endregion Public Properties

        #region Private Fields

        private bool showDebugData = false;

        private bool startupDebugData = false;

        private bool debugDetails = false;

        /// <summary>
        /// Used to override the EndedThisFrame flag in case we just become
        /// enabled and we do not want to invalidate an input which was valid
        /// (so that OnInputReceived captures it).
        /// </summary>
        private bool wasEnabled = false;

        /// <summary>
        /// Property that can enable or disable the input manager parsing its input
        /// </summary>
        private bool isEnabled = false;

        /// <summary>
        /// Time the last input update was received, this is used to generate timing
        /// information about inputs in a platform independent way since Unity's input
        /// timing data does not hold across platforms.
        /// </summary>
        private float lastTime = 0.0f;

        /// <summary>
        /// Stack of listeners, which are used to guide the parsing of input data
        /// </summary>
        private InputListenerStack listenerStack;

        /// <summary>
        /// The current tracked input on the system
        /// </summary>
        private TrackedInput[] trackedInput;

        /// <summary>
        /// The secondary input collector which gathered input data, and is polled via the Update
        /// function only when necessary.  This is a base class so it can be set up to handle any
        /// type of input that a platform might possible support so that the rest of this functions
        /// without worrying what the platform is, or possibly waisting memory creating input events.
        /// </summary>
        private IInputCollector inputCollector;

        #endregion Private Fields

        #region Constructor

        /// <summary>
        /// Constructs the controller and checks that we have a valid platform type
        /// </summary>
        private InputManager()
        {
            DebugConsole.Console.RegisterCommand("debuginput", ToggleDebugData);
            listenerStack = new InputListenerStack();
            trackedInput = new TrackedInput[MAX_INPUTS];
            // TrackedInput is a value type, so Reset must be called on each array element in
            // place, not on a copy.
            for (int i = 0; i < trackedInput.Length; i++) trackedInput[i].Reset();
            wasEnabled = true;
            lastTime = UnityEngine.Time.realtimeSinceStartup;
            switch (UnityEngine.Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                case UnityEngine.RuntimePlatform.IPhonePlayer:
                    PlatformInputType = InputType.MultiTouch;
                    inputCollector = new MultiTouchInputCollector();
                    break;
                case UnityEngine.RuntimePlatform.WindowsWebPlayer:
                case UnityEngine.RuntimePlatform.WindowsEditor:
                case UnityEngine.RuntimePlatform.OSXWebPlayer:
                case UnityEngine.RuntimePlatform.OSXEditor:
                case UnityEngine.RuntimePlatform.WindowsPlayer:
                case UnityEngine.RuntimePlatform.OSXPlayer:
                    PlatformInputType = InputType.Mouse;
                    inputCollector = new MouseInputCollector();
                    break;
                default:
                    PlatformInputType = InputType.Invalid;
                    inputCollector = null;
                    // Only the listed platforms have a collector; any other platform fails
                    // construction, so the null collector check in Update covers only a
                    // later-cleared collector.
                    throw new Exception("Platform " + UnityEngine.Application.platform + " is not supported!");
            }
        }

        [CommandDescription("Toggles a debug view of all the screen touches.")]
        private void ToggleDebugData()
        {
            startupDebugData = !startupDebugData;
        }

        #endregion Constructor

        #region BaseGameObjectManager

        public override string ObjectName
        {
            get { return GAME_OBJECT_NAME; }
        }

        /// <summary>
        /// Initializes the "Input Manager" gameObject with its InputManager component
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            IsReady = true;

        }

        /// <summary>
        /// Shuts down the "Input Manager" gameObject, destroying its related components
        /// </summary>
        public override void Shutdown()
        {
            base.Shutdown();
        }

        #endregion BaseGameObjectManager

        #region Unity Callbacks

        private void Update()
        {
            //Skip updates if we are currently disabled
            if (!Enabled) return;
            if (inputCollector == null) return;

            float currentTime = UnityEngine.Time.realtimeSinceStartup;
            // Elapsed time uses realtimeSinceStartup so press durations keep counting when the
            // game's time scale is changed or paused.
            float elapsed = currentTime - lastTime;
            lastTime = currentTime;

            //Update the tracked inputs and see if we have new data about them
            int i;
            // Timers advance before new data is collected, so a press that begins this frame
            // starts with a zero duration.
            for (i = 0; i < trackedInput.Length; i++) trackedInput[i].Update(elapsed);
            inputCollector.CollectInput(ref trackedInput);

            //There is special case processing for cases when the manager has just become enabled.
            //This is to cover the rare case (like advertisements) where the touch has begun but 
            //the controller is disabled and components which are enabling the controller need to
            //see the down data if the user is still holding.  So the wasEnabled flag is true on a
            //frame which just enabled, so that instead of processing inputs were EndedThisFrame is true
            //those tracked inputs are not processed and when not enabled those tracked inputs are set
            //to EndedThisFrame = false to ensure that input listeners can only receive inputs that were not
            //disabled on THIS frame...
            if (!wasEnabled)
            {
                // Only on the first frame after enabling is the ended-this-frame flag cleared
                // before listeners run; TrackedInput.Update clears it on every other frame.
                for (i = 0; i < trackedInput.Length; i++) trackedInput[i].EndedThisFrame = false;
            }
            for (i = 0; i < listenerStack.Listeners.Count; i++) listenerStack.Listeners[i].Update(elapsed);
            // Listeners run in stack order over the same array, so Consumed flags set by an
            // earlier listener are seen by later ones in the same frame.
            for (i = 0; i < listenerStack.Listeners.Count; i++) listenerStack.Listeners[i].ProcessInput(trackedInput);
            // The debug toggle only takes effect on the next Update, and OnGUI does nothing while
            // the manager is disabled.
            showDebugData = startupDebugData;
            wasEnabled = true;
        }

        private void OnGUI()
        {
            if (!showDebugData) return;

            float offset = UnityEngine.Screen.height - 150;
            InputListener li;
            for (int i = 0; i < listenerStack.Listeners.Count; i++)
            {
                li = listenerStack.Listeners[i];
                UnityEngine.GUI.BeginGroup(new UnityEngine.Rect(10, offset, 400, 200));
                li.DrawDebugGUI(trackedInput, debugDetails);
                UnityEngine.GUI.EndGroup();
                // Each listener gets its own 30-pixel row, starting 150 pixels above the bottom
                // edge.
                offset += 30;
            }
            debugDetails = UnityEngine.GUI.Toggle(new UnityEngine.Rect(UnityEngine.Screen.width / 2f - 30, UnityEngine.Screen.height - 30, 60, 30), debugDetails, "Details");

            if (!debugDetails) return;

            UnityEngine.GUI.BeginGroup(new UnityEngine.Rect(UnityEngine.Screen.width - 550, UnityEngine.Screen.height - 300, 550, 300));
            UnityEngine.GUILayout.BeginHorizontal();
            UnityEngine.GUILayout.Label("ID", UnityEngine.GUILayout.Width(40));
            UnityEngine.GUILayout.Label("active", UnityEngine.GUILayout.Width(65));
            UnityEngine.GUILayout.Label("cnsmed", UnityEngine.GUILayout.Width(65));
            UnityEngine.GUILayout.Label("discrd", UnityEngine.GUILayout.Width(65));
            UnityEngine.GUILayout.Label("position", UnityEngine.GUILayout.Width(90));
            UnityEngine.GUILayout.Label("down", UnityEngine.GUILayout.Width(65));
            UnityEngine.GUILayout.Label("up", UnityEngine.GUILayout.Width(65));
            UnityEngine.GUILayout.Label("phase", UnityEngine.GUILayout.Width(65));
            UnityEngine.GUILayout.EndHorizontal();
            for (int t = 0; t < trackedInput.Length; t++)
            {
                UnityEngine.GUILayout.BeginHorizontal();
                UnityEngine.GUILayout.Label(trackedInput[t].InputID.ToString(), UnityEngine.GUILayout.Width(40));
                UnityEngine.GUILayout.Label(trackedInput[t].Active.ToString(), UnityEngine.GUILayout.Width(65));
                UnityEngine.GUILayout.Label(trackedInput[t].Consumed.ToString(), UnityEngine.GUILayout.Width(65));
                UnityEngine.GUILayout.Label(trackedInput[t].Discarded.ToString(), UnityEngine.GUILayout.Width(65));
                UnityEngine.GUILayout.Label(trackedInput[t].Position.ToString(), UnityEngine.GUILayout.Width(90));
                string dwn = trackedInput[t].DurationDown.ToString();
                // Durations are cut to at most five characters to fit the column; the value is
                // truncated, not rounded.
                UnityEngine.GUILayout.Label(dwn.Substring(0, UnityEngine.Mathf.Min(dwn.Length, 5)), UnityEngine.GUILayout.Width(65));
                string up = trackedInput[t].DurationUp.ToString();
                UnityEngine.GUILayout.Label(up.Substring(0, UnityEngine.Mathf.Min(up.Length, 5)), UnityEngine.GUILayout.Width(65));
                UnityEngine.GUILayout.Label(trackedInput[t].Phase.ToString(), UnityEngine.GUILayout.Width(65));
                UnityEngine.GUILayout.EndHorizontal();
            }
            UnityEngine.GUI.EndGroup();
        }

        #endregion Unity Callbacks

        #region Public Methods

        public void SetInputListenerStack(InputListenerStack stack)
        {
            // Listeners on the old stack are abandoned and every press is reset before the swap,
            // so no press held during the change carries into the new listeners.
            AbandonCurrentInputs();
            listenerStack = stack;
            Enabled = true;
        }

        /// <summary>
        /// This functions allows the stack of input lisetners to shutdown, this should be
        /// done any time all current touch activity needs to be stopped.  All inputs are marked as
        /// consumed instead of just ignored so they will not trigger inputs until they return to an
        /// EndedThisFrame state and finish and restart.  This is most useful for when pushing in new
        /// controls down which are triggered by currently active inputs (inputs which never went to
        /// Ended in this case).
        /// </summary>
        public void AbandonCurrentInputs()
        {
            // Listeners are abandoned before the inputs are reset so they can still send their
            // deactivate messages while their indices are valid.
            for (int i = 0; i < listenerStack.Listeners.Count; i++) listenerStack.Listeners[i].Abandon();
            for (int i = 0; i < trackedInput.Length; i++) trackedInput[i].Reset();
        }

        #endregion Public Methods
    }
}
