/*
 * Holds the per-frame state of one touch or pointer: its phase, its positions, and how long it has
 * been down or up. Update clears the per-frame flags and adds to the durations, so it has to run
 * before SetInput within a frame. In the other order, EndedThisFrame would be cleared in the same
 * frame it was set.
 */
using JsonFx.Json;
using UnityEngine;

namespace LanleVan.Framework.InputManagement
{
    public struct TrackedInput
    {
        public bool Consumed { get; set; }

        public bool Discarded { get; set; }

        public float DeltaTime { get; private set; }
        public Vector2 DeltaPosition { get; private set; }

        public int InputID { get; set; }

        public TouchPhase Phase { get; private set; }
        public Vector2 Position { get; private set; }
        public bool Active { get; private set; }
        public bool EndedThisFrame { get; set; }
        public float DurationDown { get; private set; }
        public float DurationUp { get; private set; }
        public Vector2 DownPosition { get; private set; }
        public Vector2 UpPosition { get; private set; }

        public GameObject TargetObject { get; set; }

        public void Reset()
        {
            Consumed = false;
            Discarded = false;
            DeltaTime = 0;
            DeltaPosition = Vector2.zero;
            // An ID of -1 with phase Canceled marks an unused slot; Update then adds to DurationUp
            // for it, as for any ended input.
            InputID = -1;
            Phase = TouchPhase.Canceled;
            Position = Vector2.zero;
            Active = false;
            EndedThisFrame = false;
            DurationDown = 0;
            DurationUp = 0;
            DownPosition = Vector2.zero;
            UpPosition = Vector2.zero;
        }

        public void Update(float dt)
        {
            EndedThisFrame = false;
            Discarded = false;

            // A Began frame adds to neither duration, so DurationDown counts only the frames after
            // the press.
            if (Phase == TouchPhase.Moved || Phase == TouchPhase.Stationary)
                DurationDown += dt;
            else if (Phase == TouchPhase.Ended || Phase == TouchPhase.Canceled)
                DurationUp += dt;

            Consumed = false;
        }

        public void SetInput(Touch touch)
        {
            DeltaPosition = touch.deltaPosition;
            DeltaTime = touch.deltaTime;

            // The other overload leaves DeltaPosition and DeltaTime untouched, so only touch
            // sources fill them.
            SetInput(touch.fingerId, touch.phase, touch.position);
        }

        public void SetInput(int inputID, TouchPhase touchPhase, Vector2 inputPosition)
        {
            InputID = inputID;
            Phase = touchPhase;
            Position = inputPosition;

            if (Phase == TouchPhase.Began)
            {
                Active = true;
                DurationDown = 0;
                DurationUp = 0;
                DownPosition = Position;
            }
            else if (Phase == TouchPhase.Ended || Phase == TouchPhase.Canceled)
            {
                // DurationUp restarts at release, while DurationDown keeps the time held because
                // Update stops adding to it.
                DurationUp = 0;
                EndedThisFrame = true;
                Active = false;
                UpPosition = Position;
            }
        }

        /// <summary>
        /// Divides by the screen size: (960, 540) on a 1920×1080 screen gives (0.5, 0.5).
        /// </summary>
        public static Vector2 ToScreenPercentage(Vector2 pixelPosition)
        {
            return new Vector2(pixelPosition.x / Screen.width, pixelPosition.y / Screen.height);
        }
    }
}
