using UnityEngine;
using LanleVan.Framework;
using LanleVan.Framework.Messenger;

namespace LanleVan.Framework.InputManagement.InputListeners
{
    /// <summary>
    /// Listens for a single input that begins within a defined area
    /// </summary>
    public class SingleInputListener : InputListener
    {
        #region Private Properties

        /// <summary>
        /// This delegate allows callback for other classes see how this listener updated its data recently.
        /// </summary>
        public delegate UpdateData UpdateDelegate();

        /// <summary>
        /// An object that is sent out by this listener when it transitions to the active state.
        /// </summary>
        public struct UpdateData
        {
            public Vector2 Position { get; set; }
            public Vector2 DownPosition { get; set; }
            public float DurationDown { get; set; }
            public Vector2 Translation { get; set; }
            public Vector2 DeltaTranslation { get; set; }

            /// <summary>
            /// Converts pixels to a 0-1 fraction of the current screen, e.g. x 480 on a 960-wide
            /// screen gives 0.5.
            /// </summary>
            public Vector2 ToScreenPercentage(Vector2 pixelPosition)
            {
                return new Vector2(pixelPosition.x / UnityEngine.Screen.width, pixelPosition.y / UnityEngine.Screen.height);
            }
        }

        #endregion Private Properties

        #region Public Properties

        public const string DEFAULT_ACTIVATE_MESSAGE = "SingleInput_Activate";
        public const string DEFAULT_DEACTIVATE_MESSAGE = "SingleInput_Deactivate";
        private string activateMessage;
        private string deactivateMessage;

        private float activationDelay;

        /// <summary>
        /// Rectangle area within which we will attempt to lock onto an input
        /// </summary>
        public Rect ActivationArea { get; set; }

        #endregion Public Properties

        #region Private Fields

        /// <summary>
        /// Index of the input we are monitoring
        /// </summary>
        private int trackedID = -1;

        /// <summary>
        /// The live updated store of information about the current input, invalid if the listener
        /// is not in the Active state
        /// </summary>
        private UpdateData updateData = new UpdateData();

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Defines a user tracking action that occurs instantly
        /// </summary>
        public SingleInputListener()
            : this(DEFAULT_ACTIVATE_MESSAGE, DEFAULT_DEACTIVATE_MESSAGE, new Rect(0.0f, 0.0f, Screen.width, Screen.height), 0.0f)
        {
        }

        /// <summary>
        /// Defines a user tracking action that occurs instantly
        /// </summary>
        /// <param name="listenArea">Rectangle area within which to lock onto an input</param>
        public SingleInputListener(Rect listenArea)
            : this(DEFAULT_ACTIVATE_MESSAGE, DEFAULT_DEACTIVATE_MESSAGE, listenArea, 0.0f)
        {
        }

        /// <summary>
        /// Defines a user tracking action that occurs instantly
        /// </summary>
        /// <param name="activateMessage">Custom message for when the listener activates</param>
        /// <param name="deactivateMessage">Custom message for when the listener deactivates</param>
        public SingleInputListener(string activateMessage, string deactivateMessage)
            : this(activateMessage, deactivateMessage, new Rect(0.0f, 0.0f, Screen.width, Screen.height), 0.0f)
        {
        }

        /// <summary>
        /// Defines a user tracking action that occurs instantly
        /// </summary>
        /// <param name="activateMessage">Custom message for when the listener activates</param>
        /// <param name="deactivateMessage">Custom message for when the listener deactivates</param>
        /// <param name="listenArea">Rectangle area within which to lock onto an input</param>
        public SingleInputListener(string activateMessage, string deactivateMessage, Rect listenArea, float delay)
        {
            this.activateMessage = activateMessage;
            this.deactivateMessage = deactivateMessage;
            ActivationArea = listenArea;
            updater = OffProcess;
            activationDelay = delay;
        }

        /// <summary>
        /// Gets a copy of the latest data.
        /// </summary>
        /// <returns></returns>
        private UpdateData GetUpdateData()
        {
            return updateData;
        }

        #endregion Public Methods

        #region State Process Updates

        /// <summary>
        /// Initial update for single tap input, listens for a new input down within its activation
        /// area, does nothing if it is outside the area.
        /// </summary>
        /// <param name="inputs"></param>
        /// <returns></returns>
        private bool OffProcess(TrackedInput[] inputs)
        {
            for (int i = 0; i < inputs.Length; i++)
            {
                // The area is tested against where the press went down, not where it is now, so a
                // press dragged in from outside never activates.
                if (inputs[i].Active && !inputs[i].Consumed && ActivationArea.Contains(inputs[i].DownPosition))
                {
                    trackedID = i;
                    updater = PendingProcess;
                    // Pending runs in the same frame, so with a zero delay the press activates on
                    // the frame it is found.
                    updater(inputs);
                    return true;
                }
            }
            return true;                            //Consume all inputs
        }

        private bool PendingProcess(TrackedInput[] inputs)
        {
            // A press taken by another listener before the delay passes cancels this one, and the
            // off state immediately looks for another candidate.
            if (!inputs[trackedID].Active || inputs[trackedID].Consumed)
            {
                trackedID = -1;
                updater = OffProcess;
                updater(inputs);
                return true;
            }

            // activationDelay is the minimum hold time in seconds before activating; zero
            // activates at once.
            if (inputs[trackedID].DurationDown >= activationDelay)
            {
                updater = ActiveProcess;
                updateData.Position = inputs[trackedID].Position;
                updateData.DownPosition = inputs[trackedID].DownPosition;
                updateData.DurationDown = inputs[trackedID].DurationDown;
                updateData.Translation = Vector2.zero;
                updateData.DeltaTranslation = Vector2.zero;
                // The message is sent before the active update runs, so a subscriber that reads
                // the data straight away sees zero translation.
                Messenger.Messenger.Send<UpdateDelegate>(activateMessage, GetUpdateData);
                updater(inputs);
                return true;
            }
            return true;
        }

        /// <summary>
        /// Active update for single input, keeps the tracked input consumed and updates its
        /// position and translation until it ends or is consumed elsewhere.
        /// </summary>
        /// <param name="inputs"></param>
        /// <returns></returns>
        private bool ActiveProcess(TrackedInput[] inputs)
        {
            if (!inputs[trackedID].Active || inputs[trackedID].Consumed)
            {
                trackedID = -1;
                Messenger.Messenger.Send(deactivateMessage);
                updater = OffProcess;
                updater(inputs);
            }
            else
            {
                // Marking the press consumed every frame keeps it from other listeners; since this
                // runs after the consumed check above, a press consumed by an earlier listener
                // ends tracking instead.
                inputs[trackedID].Consumed = true;
                updateData.Position = inputs[trackedID].Position;
                updateData.DownPosition = inputs[trackedID].DownPosition;
                updateData.DurationDown = inputs[trackedID].DurationDown;
                Vector2 prevTranslation = updateData.Translation;
                updateData.Translation = updateData.Position - updateData.DownPosition;
                updateData.DeltaTranslation = updateData.Translation - prevTranslation;
            }
            return true;
        }

        #endregion State Process Updates

        #region Manual Deactivation

        /// <summary>
        /// Manual shutdown of the single tap listener
        /// </summary>
        public override void Abandon()
        {
            // Abandon only acts while active; a press in the pending state stays tracked.
            if (updater == ActiveProcess)
            {
                trackedID = -1;
                Messenger.Messenger.Send(deactivateMessage);
                updater = OffProcess;
            }
        }

        #endregion Manual Deactivation

        #region Main Update

        /// <summary>
        /// Main listener update routine
        /// </summary>
        /// <param name="inputs"></param>
        /// <returns></returns>
        public override bool ProcessInput(TrackedInput[] inputs)
        {
            return updater(inputs);
        }

        #endregion Main Update

        #region Debug Info

        /// <summary>
        /// Draws additional output data about the state of the listener
        /// </summary>
        public override void DrawDebugGUI(TrackedInput[] inputs, bool details)
        {
            if (details)
            {
                GUI.Label(new Rect(0, 0, 80, 30), "SingleInput");
                GUI.Label(new Rect(80, 0, 80, 30), updater.Method.Name.Replace("Process", ""));
                GUI.Label(new Rect(160, 0, 200, 30), updateData.Position.ToString());
            }

            // Leaves the manager's group to draw in screen space, then opens an empty group so the
            // manager's EndGroup stays balanced.
            GUI.EndGroup();
            if (updater == ActiveProcess)
            {
                LanleVan.Framework.OnGUI.OnGUIUtils.DrawLine(
                    new Vector2(updateData.DownPosition.x, Screen.height - updateData.DownPosition.y),
                    new Vector2(updateData.Position.x, Screen.height - updateData.Position.y), Color.green);
            }
            GUI.BeginGroup(new Rect(0, 0, 0, 0));
        }

        #endregion Debug Info
    }
}
