using System;
using UnityEngine;
using LanleVan.Framework.Messenger;
using LanleVan.Framework.Utility;

namespace LanleVan.Framework.InputManagement.InputListeners
{
    /// <summary>
    /// Listens for a simultaneous input by watching a pair of inputs, activating if they become
    /// active close together.
    /// </summary>
    public class DoubleInputListener : InputListener
    {
        #region Private Properties

        /// <summary>
        /// A delegate for use with Messenger
        /// </summary>
        public delegate UpdateData UpdateDelegate();

        /// <summary>
        /// This data structure is passed to messages sent by this listener when it activates
        /// </summary>
        public struct UpdateData
        {
            /// <summary>
            /// All positional values are in screen pixels as reported by the tracked inputs;
            /// Translation and Rotation are measured from the two down positions, not from the
            /// previous frame.
            /// </summary>
            public Vector2 Translation { get; internal set; }
            public float Rotation { get; internal set; }
            public float Distance { get; internal set; }
            public float Scale { get; internal set; }
            public Vector2 DeltaTranslation { get; internal set; }
            public float DeltaRotation { get; internal set; }
            public float DeltaDistance { get; internal set; }
            public float DeltaScale { get; internal set; }
            public Vector2 Center { get; internal set; }
            public Vector2 DeltaCenter { get; internal set; }
            public float BecameActiveTime { get; internal set; }
            public float BecameInactiveTime { get; internal set; }
            public Vector2 FirstPosition { get; internal set; }
            public Vector2 SecondPosition { get; internal set; }
        }

        #endregion Private Properties

        #region Public Properties

        public const string ACTIVATE_MESSAGE = "DoubleInput_Activate";
        public const string DEACTIVATE_MESSAGE = "DoubleInput_Deactivate";
        public const float DEFAULT_DELAY = .08f;

        #endregion Public Properties

        #region Private Fields

        /// <summary>
        /// True if we just transitioned to the active state since our update data is invalidated
        /// </summary>
        private bool becameActiveThisFrame = false;

        /// <summary>
        /// If we have aborted due to time being exceeded this is the index of the now abandoned
        /// input, this will be cleared once we have identified a new pair of inputs to use
        /// </summary>
        private int abortedIndex = -1;

        /// <summary>
        /// This will be valid when we are in the active state, it is cleared when we
        /// transition away from the active state
        /// </summary>
        private UpdateData updateData = new UpdateData();

        /// <summary>
        /// Index of the first tracked input we are monitoring
        /// </summary>
        private int firstIndex = -1;

        /// <summary>
        /// Index of the second tracked input we are monitoring
        /// </summary>
        private int secondIndex = -1;

        /// <summary>
        /// Maximum time difference between the downs of our seperate inouts to generate an output
        /// </summary>
        private float delay;

        private bool consumeAllWhenActive;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Constructs the double input listener and sets the delay between the two first taps
        /// </summary>
        /// <param name="secondInputDelay"></param>
        public DoubleInputListener(float secondInputDelay)
            : this(secondInputDelay, false)
        {
        }

        public DoubleInputListener(float secondInputDelay, bool consumeAllWhenActive)
        {
            delay = secondInputDelay;
            this.consumeAllWhenActive = consumeAllWhenActive;
            //Start in the Off state, the starting state for DoubleInput is OffProcess.
            updater = OffProcess;
        }

        private UpdateData GetUpdateData()
        {
            return updateData;
        }

        #endregion Public Methods

        #region Helper Methods

        /// <summary>
        /// Returns the lowest index that is active and unclaimed, or -1 when none is; order is
        /// array order, not press order.
        /// </summary>
        private int GetFirstInputIndex(TrackedInput[] inputs)
        {
            for (int i = 0; i < inputs.Length; i++)
                if (inputs[i].Active && !inputs[i].Consumed)
                    return i;
            return -1;
        }

        /// <summary>
        /// Same scan as the first-index lookup but skipping firstIndex, so firstIndex must be set
        /// before this is called.
        /// </summary>
        private int GetSecondInputIndex(TrackedInput[] inputs)
        {
            for (int i = 0; i < inputs.Length; i++)
                if (inputs[i].Active && !inputs[i].Consumed && i != firstIndex)
                    return i;
            return -1;
        }

        private void UpdateOutput(TrackedInput first, TrackedInput second)
        {
            //Capture previous values in order to calculate change
            Vector2 prevTranslation = updateData.Translation;
            float prevRotation = updateData.Rotation;
            float prevDistance = updateData.Distance;
            Vector2 prevCenter = updateData.Center;

            //Update position data
            updateData.FirstPosition = first.Position;
            updateData.SecondPosition = second.Position;

            Vector2 downMidpoint = MathHelper.GetMidPoint(first.DownPosition, second.DownPosition);
            Vector2 midpoint = MathHelper.GetMidPoint(first.Position, second.Position);

            updateData.Translation = midpoint - downMidpoint;
            updateData.Center = midpoint;

            Vector2 inputDirection = (second.DownPosition - first.DownPosition);
            Vector2 resultDirection = (second.Position - first.Position);

            updateData.Rotation =
                MathHelper.GetAngle(inputDirection, resultDirection);

            updateData.Distance = resultDirection.magnitude;
            // Scale is current separation over separation at down, e.g. presses 100 apart that
            // spread to 150 give 1.5. If both presses went down on the same point the divisor is
            // zero and the float result is infinity or NaN.
            updateData.Scale = updateData.Distance / inputDirection.magnitude;

            // The previous values are stale on the first active frame (they may belong to an
            // earlier gesture or be zeroed), so deltas are only taken from the second frame on.
            if (!becameActiveThisFrame)
            {
                updateData.DeltaTranslation = updateData.Translation - prevTranslation;
                updateData.DeltaRotation = updateData.Rotation - prevRotation;
                updateData.DeltaDistance = updateData.Distance - prevDistance;
                // DeltaScale is a ratio, not a difference: 150 now over 120 last frame gives 1.25,
                // so a frame with no change yields 1 rather than 0.
                updateData.DeltaScale = updateData.Distance / prevDistance;
                updateData.DeltaCenter = updateData.Center - prevCenter;
            }
            else
            {
                //Clear flag and set all "delta" data back to 0 (to prevent massive jumps
                //after things like becoming active)
                becameActiveThisFrame = false;
                updateData.DeltaTranslation = Vector2.zero;
                updateData.DeltaRotation = 0.0f;
                updateData.DeltaDistance = 0.0f;
                // One is the neutral value for a ratio, matching the DeltaScale formula above.
                updateData.DeltaScale = 1.0f;
                updateData.DeltaCenter = Vector2.zero;
            }
        }

        #endregion Helper Methods

        #region State Process Updates

        /// <summary>
        /// Initial update for DoubleInput, waiting for an input to down
        /// </summary>
        /// <param name="inputs">Our tracked inputs for determining gesture</param>
        /// <returns>True if the input was consumed, false otherwise</returns>
        private bool OffProcess(TrackedInput[] inputs)
        {
            // Off state: claims the first free press but does not consume it, so other listeners
            // still see it while we wait for a partner.
            int index = GetFirstInputIndex(inputs);

            if (index >= 0)
            {
                firstIndex = index;
                updater = PendingProcess;            //If we have an active input, switch state to pending
                return false;                        //And return false to pass the input on
            }
            return true;                             //If we did not find an input, consume all input
        }

        /// <summary>
        /// Pending update, we have one tracked input and are waiting for a second
        /// </summary>
        /// <param name="inputs">Our tracked inputs for determining gesture</param>
        /// <returns>True if the input was consumed, false otherwise</returns>
        private bool PendingProcess(TrackedInput[] inputs)
        {
            //If our first tracked input is no longer active we want to
            //drop back to the off state and start over
            if (!inputs[firstIndex].Active)
            {
                firstIndex = -1;
                updater = OffProcess;
                return false;
            }

            //If our first tracked input has overstayed their welcome, we want to abort
            //if this is the case we transition to the aborted state
            if (inputs[firstIndex].DurationDown >= delay)
            {
                abortedIndex = firstIndex;
                firstIndex = -1;
                // Cleared so listeners further down the stack may take this press as a single
                // input.
                inputs[abortedIndex].Consumed = false;
                updater = AbortedProcess;
                return false;                        //And return false to pass the input on
            }

            //Otherwise we want to look for a second tracked input, if we find one we transition
            //to the active state
            int index = GetSecondInputIndex(inputs);
            if (index >= 0)
            {
                secondIndex = index;
                // Both presses are consumed before the first active update so that the active
                // state finds them claimed by us and keeps them.
                inputs[firstIndex].Consumed = true;
                inputs[secondIndex].Consumed = true;

                //Set a flag so that deltas are not screwy this initial frame, process our
                //first frame of input, and send out a message
                becameActiveThisFrame = true;
                updateData.BecameActiveTime = Time.time;
                updater = ActiveProcess;
                // Runs the active update immediately so the data handed out with the activate
                // message already holds this frame's positions.
                updater(inputs);
                Messenger.Messenger.Send<UpdateDelegate>(ACTIVATE_MESSAGE, GetUpdateData);
            }
            return false;                            //Return false to pass the input on
        }

        /// <summary>
        /// Active update, the gesture has been triggered and we are tracking the two inputs...
        /// When the gesture ends, we transition to the previous state (meaning to watch for a
        /// further tap on one of the inputs).
        /// </summary>
        /// <param name="inputs">Our tracked inputs for determining gesture</param>
        /// <returns>True if the input was consumed, false otherwise</returns>
        private bool ActiveProcess(TrackedInput[] inputs)
        {
            //Make sure that our tracked inputs are still active and not being consumed by another
            //entity, if they are, consume them so that the gesture will end, otherwise lose track
            //of the now inactive input
            if (inputs[firstIndex].Active) inputs[firstIndex].Consumed = true;
            else firstIndex = -1;

            if (inputs[secondIndex].Active) inputs[secondIndex].Consumed = true;
            else secondIndex = -1;

            //If we have an invalid input or have just lost one of our inputs, we want to become
            //inactive (meaning to allow a tap to generate the gesture again)
            bool oneEnded = firstIndex < 0 || secondIndex < 0;
            // The Active rechecks repeat the ones above; once either index is -1 the short-circuit
            // keeps the array from being read at -1.
            if (oneEnded || !inputs[firstIndex].Active || !inputs[secondIndex].Active)
            {
                updateData.BecameInactiveTime = Time.time;
                updateData.Translation = Vector2.zero;
                updateData.Rotation = 0.0f;
                updateData.Scale = 1.0f;

                // On release the listener keeps the surviving press and waits in the previous
                // state, so pressing a second finger again restarts the gesture without the delay
                // window.
                updater = PreviousProcess;
                Messenger.Messenger.Send(DEACTIVATE_MESSAGE);
                return false;
            }

            if (consumeAllWhenActive)
            {
                for (int i = 0; i < inputs.Length; i++)
                    inputs[i].Consumed = true;
            }

            //If not, we just want to grab current location data and keep a running total of
            //changes
            UpdateOutput(inputs[firstIndex], inputs[secondIndex]);

            return false;
        }

        /// <summary>
        /// Aborted update, this update is here because, we want one input to be considered
        /// active immediately upon down in case that input is later joined by another input.
        /// When classifying that first "aborted" input, we don't want the InputComponent to
        /// consume the input, but we also don't want to just have the runtime ignore the
        /// input because if any other components have joined the input we would lose them.
        /// </summary>
        /// <param name="inputs">Our tracked inputs for determining gesture</param>
        /// <returns>True if the input was consumed, false otherwise</returns>
        private bool AbortedProcess(TrackedInput[] inputs)
        {
            // While the aborted press is still down no input is reported consumed, so others may
            // take it as a single input; a pair only forms after it lifts.
            if (inputs[abortedIndex].Active) return false;
            firstIndex = GetFirstInputIndex(inputs);
            secondIndex = GetSecondInputIndex(inputs);
            if (firstIndex >= 0 && secondIndex >= 0)
            {
                becameActiveThisFrame = true;
                // Only the second press is marked here; the active update called below marks the
                // first one.
                inputs[secondIndex].Consumed = true;
                updateData.BecameActiveTime = Time.time;
                updater = ActiveProcess;

                if (consumeAllWhenActive)
                {
                    for (int i = 0; i < inputs.Length; i++)
                        inputs[i].Consumed = true;
                }

                updater(inputs);
                Messenger.Messenger.Send<UpdateDelegate>(ACTIVATE_MESSAGE, GetUpdateData);
            }
            else
            {
                abortedIndex = -1;
                updater = OffProcess;
            }
            return true;
        }

        /// <summary>
        /// Previous update, the gesture has ended and we are waiting to see if the previous input,
        /// or a new input is tapped again to allow for the gesture to restart more quickly.
        /// </summary>
        /// <param name="inputs">Our tracked inputs for determining gesture</param>
        /// <returns>True if the input was consumed, false otherwise</returns>
        private bool PreviousProcess(TrackedInput[] inputs)
        {
            // If only the second press survived, it is moved into the first slot so the scan for a
            // partner skips it.
            if (firstIndex == -1 && secondIndex != -1)
            {
                firstIndex = secondIndex;
                secondIndex = -1;
            }

            // A first press that has lifted is replaced by any free active press; with none left
            // the listener returns to off.
            if (firstIndex == -1 || !inputs[firstIndex].Active)
            {
                firstIndex = GetFirstInputIndex(inputs);
                if (firstIndex < 0)
                {
                    updater = OffProcess;
                    return false;
                }
            }

            int index = GetSecondInputIndex(inputs);
            if (index >= 0)
            {
                secondIndex = index;
                becameActiveThisFrame = true;
                inputs[secondIndex].Consumed = true;
                updateData.BecameActiveTime = Time.time;
                updater = ActiveProcess;
                updater(inputs);
                Messenger.Messenger.Send<UpdateDelegate>(ACTIVATE_MESSAGE, GetUpdateData);
            }
            return false;
        }

        #endregion State Process Updates

        #region Manual Activate / Deactivate

        /// <summary>
        /// Overrides the parent Abandon method, used to convert the current state back to off state
        /// </summary>
        public override void Abandon()
        {
            // The deactivate message is sent only if activation was announced, so subscribers
            // always see activate and deactivate in pairs.
            if (updater == ActiveProcess)
            {
                updateData.BecameInactiveTime = Time.time;
                updateData.Translation = Vector2.zero;
                updateData.Rotation = 0.0f;
                updateData.Scale = 1.0f;
                Messenger.Messenger.Send(DEACTIVATE_MESSAGE);
            }

            firstIndex = -1;
            secondIndex = -1;
            abortedIndex = -1;
            updater = OffProcess;
        }

        #endregion Manual Activate / Deactivate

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
                GUI.Label(new Rect(0, 0, 80, 30), "DoubleInput");
                GUI.Label(new Rect(80, 0, 80, 30), updater.Method.Name.Replace("Process", ""));
                GUI.Label(new Rect(160, 0, 200, 30), firstIndex + "  " + secondIndex);
            }

            // The listener group opened by the manager is closed so the line can be drawn in
            // full-screen coordinates, then a zero-size group is opened so the manager's closing
            // EndGroup still has a group to pair with.
            GUI.EndGroup();
            if (updater == ActiveProcess)
            {
                // Input positions have their origin at the bottom-left while GUI space starts
                // top-left, so y is flipped against Screen.height.
                LanleVan.Framework.OnGUI.OnGUIUtils.DrawLine(
                    new Vector2(updateData.FirstPosition.x, Screen.height - updateData.FirstPosition.y),
                    new Vector2(updateData.SecondPosition.x, Screen.height - updateData.SecondPosition.y), Color.red);
            }
            GUI.BeginGroup(new Rect(0, 0, 0, 0));
        }

        #endregion Debug Info
    }
}
