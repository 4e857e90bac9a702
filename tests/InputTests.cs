/*
 * Tests the input layer. Each frame InputManager fills an array of TrackedInput slots from
 * StandIn's mouse buttons or touches. It passes that array down an InputListenerStack in the order
 * the listeners were added. The single, double and tap listeners turn held, paired or brief inputs
 * into Messenger messages. Each test registers a fresh manager through Begin and moves StandIn one
 * frame at a time with Mouse, Press and Touch. It then reads what a Spy listener saw or what the
 * Messenger handlers recorded. EngineTest clears managers and Messenger handlers around each test,
 * so every Accept starts from nothing.
 */
using System.Collections.Generic;
using LanleVan.Framework.DebugConsole;
using LanleVan.Framework.InputManagement;
using LanleVan.Framework.InputManagement.InputListeners;
using LanleVan.Framework.Managers;
using UnityEngine;
using Xunit;
using Messenger = LanleVan.Framework.Messenger.Messenger;

namespace LanleVan.Tests
{
    public class InputTests : EngineTest
    {
        /// <summary>
        /// Records what it receives and counts Abandon calls. With Consume set, it marks every
        /// active slot consumed for the listeners after it.
        /// </summary>
        private class Spy : InputListener
        {
            public TrackedInput[] Seen;
            public bool Consume;
            public int Abandoned;

            public override bool ProcessInput(TrackedInput[] inputs)
            {
                // TrackedInput is a struct, so the cloned array is a snapshot. The marks written
                // afterwards reach later listeners but not this copy.
                Seen = (TrackedInput[])inputs.Clone();
                // Only active slots are marked, and each slot's Consumed is set to its Active
                // value.
                for (int i = 0; Consume && i < inputs.Length; i++) inputs[i].Consumed = inputs[i].Active;
                return true;
            }

            public override void Abandon() { Abandoned++; }
        }

        /// <summary>
        /// Listeners are added in argument order, so the first argument sees input first. One frame
        /// runs so the manager picks up the stack before the test's input.
        /// </summary>
        private static InputManager Begin(params InputListener[] listeners)
        {
            InputManager manager = GlobalManager.Register<InputManager>();
            InputListenerStack stack = new InputListenerStack();
            foreach (InputListener l in listeners) stack.Add(l);
            manager.SetInputListenerStack(stack);
            StandIn.Frame();
            return manager;
        }

        /// <summary>
        /// A null button keeps its current state. Button 0 is left and button 2 is middle, and each
        /// call advances one frame.
        /// </summary>
        private static void Mouse(float x, float y, bool? left = null, bool? middle = null)
        {
            StandIn.MousePosition = new Vector3(x, y, 0);
            if (left.HasValue) StandIn.MouseButton(0, left.Value);
            if (middle.HasValue) StandIn.MouseButton(2, middle.Value);
            StandIn.Frame();
        }

        /// <summary>Left button down, held for some frames (moving by dx), then up.</summary>
        private static void Press(float x, float y, int held = 1, float dx = 0)
        {
            Mouse(x, y, left: true);
            for (int i = 0; i < held; i++) Mouse(x + dx, y);
            Mouse(x + dx, y, left: false);
        }

        /// <summary>
        /// Puts the given finger at the given position and advances one frame.
        /// </summary>
        private static void Touch(int finger, float x, float y)
        {
            StandIn.SetTouch(finger, new Vector2(x, y));
            StandIn.Frame();
        }

        [Fact]
        public void Manager_FeedsMouseSlotsToListenersInOrder_AndAbandons()
        {
            Spy first = new Spy { Consume = true }, second = new Spy();
            InputManager manager = Begin(first, second);

            // The left button fills slot 0. The consuming first listener sees Consumed false in
            // its own snapshot, while the second listener sees true.
            Mouse(100, 50, left: true);
            Assert.True(first.Seen[0].Active);
            Assert.Equal(TouchPhase.Began, first.Seen[0].Phase);
            Assert.Equal(new Vector2(100, 50), first.Seen[0].Position);
            Assert.False(first.Seen[0].Consumed);
            Assert.True(second.Seen[0].Consumed);

            // The middle button fills slot 1. Slot 0 moves from (100, 50) to (130, 50), a travel
            // of (30, 0) from its down position.
            Mouse(130, 50, middle: true);
            Assert.Equal(TouchPhase.Moved, first.Seen[0].Phase);
            Assert.Equal(new Vector2(30, 0), first.Seen[0].Position - first.Seen[0].DownPosition);
            Assert.True(first.Seen[1].Active);
            Assert.Equal(new Vector2(150, 50), first.Seen[1].Position);

            // Releasing the left button ends slot 0 in that frame while slot 1 stays active.
            Mouse(130, 50, left: false);
            Assert.True(first.Seen[0].EndedThisFrame);
            Assert.False(first.Seen[0].Active);
            Assert.True(first.Seen[1].Active);

            // After AbandonCurrentInputs, the next frame calls Abandon on the listener and clears
            // the slots. A cleared slot has an InputID of -1.
            manager.AbandonCurrentInputs();
            Mouse(130, 50);
            Assert.Equal(1, first.Abandoned);
            Assert.False(first.Seen[1].Active);
            Assert.Equal(-1, first.Seen[0].InputID);

            // When disabled, no listener receives input, and the second listener has been
            // abandoned twice.
            manager.Enabled = false;
            first.Seen = null;
            Mouse(130, 50, left: true);
            Assert.Equal(2, second.Abandoned);
            Assert.Null(first.Seen);
        }

        [Fact]
        public void Manager_OnTouchPlatform_FillsTheFingersSlots()
        {
            // On Android the manager uses MultiTouch. Each finger id fills the slot with the same
            // index, and the slot keeps that id.
            StandIn.Platform = RuntimePlatform.Android;
            Spy spy = new Spy();
            Begin(spy);
            Assert.Equal(InputManager.InputType.MultiTouch, InputManager.Instance.PlatformInputType);

            Touch(3, 10, 20);
            Assert.True(spy.Seen[3].Active);
            Assert.Equal(3, spy.Seen[3].InputID);
            Assert.Equal(new Vector2(10, 20), spy.Seen[3].Position);
            Assert.False(spy.Seen[0].Active);

            StandIn.EndTouch(3);
            StandIn.Frame();
            Assert.True(spy.Seen[3].EndedThisFrame);
        }

        [Fact]
        public void SingleListener_ActivatesAfterHoldInArea_TracksAndDeactivates()
        {
            // The blocker sits before the single listener, so consuming input there takes it away
            // from the single listener.
            Spy blocker = new Spy();
            SingleInputListener single = new SingleInputListener("on", "off", new Rect(0, 0, 200, 200), 0.05f);
            SingleInputListener.UpdateDelegate data = null;
            int offs = 0;
            Messenger.Accept<SingleInputListener.UpdateDelegate>("on", d => data = d);
            Messenger.Accept("off", () => offs++);
            Begin(blocker, single);

            // A hold outside the 200 by 200 area never activates.
            Press(300, 300, 4);
            Assert.Null(data);

            // Inside the area, activation waits until the hold passes 0.05 s. Here that happens on
            // the fourth frame.
            Mouse(100, 100, left: true);
            Mouse(100, 100);
            Mouse(100, 100);
            Assert.Null(data);
            Mouse(100, 100);
            Assert.NotNull(data);

            Mouse(160, 120);
            // Translation is measured from the down position, DeltaTranslation from the previous
            // frame, e.g. (160, 120) to (160, 130) gives (0, 10).
            Assert.Equal(new Vector2(60, 20), data().Translation);
            Assert.Equal(new Vector2(100, 100), data().DownPosition);
            Assert.True(data().DurationDown > 0.05f);
            Mouse(160, 130);
            Assert.Equal(new Vector2(0, 10), data().DeltaTranslation);
            Assert.Equal(new Vector2(160, 130), data().Position);

            // Releasing the button sends the deactivate message once.
            Mouse(160, 130, left: false);
            Assert.Equal(1, offs);

            data = null;
            // A fresh press held long enough in the area activates and then deactivates again on
            // release.
            Press(50, 50, 4);
            Assert.NotNull(data);
            Assert.Equal(2, offs);

            Mouse(50, 50, left: true);
            for (int i = 0; i < 3; i++) Mouse(50, 50);
            // Once the earlier listener consumes the press, the active single listener
            // deactivates.
            blocker.Consume = true;
            Mouse(50, 50);
            Assert.Equal(3, offs);
        }

        [Fact]
        public void DoubleListener_PairsTwoPresses_ReportsTheGesture()
        {
            StandIn.Platform = RuntimePlatform.Android;
            DoubleInputListener.UpdateDelegate data = null;
            int ons = 0, offs = 0;
            Messenger.Accept<DoubleInputListener.UpdateDelegate>(DoubleInputListener.ACTIVATE_MESSAGE, d => { data = d; ons++; });
            Messenger.Accept(DoubleInputListener.DEACTIVATE_MESSAGE, () => offs++);
            Begin(new DoubleInputListener(DoubleInputListener.DEFAULT_DELAY));

            // Two fingers activate the listener, with a starting Scale of 1 at a distance of 100.
            Touch(0, 100, 100);
            Touch(1, 200, 100);
            Assert.Equal(1, ons);
            Assert.Equal(1f, data().Scale);

            // Finger 1 moves from (200, 100) to (100, 300). The vector from finger 0 turns from
            // (100, 0) to (0, 200), giving a rotation of 90, a distance of 200 and a scale of 2.
            // The center moves from (150, 100) to (100, 200), a translation of (-50, 100). Each
            // delta equals its total because this is the first update.
            Touch(1, 100, 300);
            DoubleInputListener.UpdateData u = data();
            Assert.Equal(90f, u.Rotation, 3);
            Assert.Equal(200f, u.Distance, 3);
            Assert.Equal(2f, u.Scale, 3);
            Assert.Equal(new Vector2(100, 200), u.Center);
            Assert.Equal(new Vector2(-50, 100), u.Translation);
            Assert.Equal(90f, u.DeltaRotation, 3);
            Assert.Equal(100f, u.DeltaDistance, 3);
            Assert.Equal(2f, u.DeltaScale, 3);
            Assert.Equal(new Vector2(-50, 100), u.DeltaCenter);

            // Lifting either finger deactivates the listener.
            StandIn.EndTouch(1);
            StandIn.Frame();
            Assert.Equal(1, offs);

            // The held finger pairs again at once, past the delay.
            Touch(2, 100, 0);
            Assert.Equal(2, ons);
        }

        [Fact]
        public void DoubleListener_LateSecondPressAborts_UntilTheFirstLifts()
        {
            StandIn.Platform = RuntimePlatform.Android;
            int ons = 0;
            Messenger.Accept<DoubleInputListener.UpdateDelegate>(DoubleInputListener.ACTIVATE_MESSAGE, d => ons++);
            DoubleInputListener dbl = new DoubleInputListener(DoubleInputListener.DEFAULT_DELAY);
            Begin(dbl);

            Touch(0, 100, 100);
            // No second finger comes within 0.15 s, which the test treats as past the default
            // delay.
            StandIn.Run(0.15f);
            // The aborted press, still held, is not reported consumed.
            TrackedInput[] held = new TrackedInput[InputManager.MAX_INPUTS];
            held[0].SetInput(0, TouchPhase.Began, new Vector2(100, 100));
            // A direct call with only that held slot returns false, meaning the listener does not
            // report the input as consumed.
            Assert.False(dbl.ProcessInput(held));
            // Fingers arriving after the abort do not activate the listener while the first finger
            // is held. Once it lifts, the next frame pairs the remaining fingers.
            Touch(1, 200, 100);
            Touch(2, 300, 100);
            StandIn.Run(0.1f);
            Assert.Equal(0, ons);

            StandIn.EndTouch(0);
            StandIn.Frame();
            Assert.Equal(1, ons);
        }

        [Fact]
        public void TapListener_SendsScreenObjectAndDoubleTaps()
        {
            // The camera is tagged MainCamera and the box is centered at z 10 with a size of 2, so
            // its front face is at z 9. The object message reports that hit point.
            GameObject cam = new GameObject("Camera") { tag = "MainCamera" };
            cam.AddComponent<Camera>();
            GameObject box = new GameObject("Box");
            box.transform.position = new Vector3(0, 0, 10);
            box.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            List<string> sent = new List<string>();
            Messenger.Accept<Vector2>("tap", p => sent.Add("tap " + p.x));
            Messenger.Accept<Vector2>("dtap", p => sent.Add("dtap " + p.x));
            Messenger.Accept<GameObject, RaycastHit>("objTap", (go, hit) => sent.Add("obj " + go.name + " " + hit.point.z));
            Begin(new TapInputListener("tap", "objTap", "dtap", "objDtap", true, true, TapInputListener.TapMode.ScreenOrObject, Physics.DefaultRaycastLayers));
            // One second passes before the first press, and another second before the next pair,
            // so single presses are not taken as double taps.
            StandIn.Run(1f);

            Press(640, 360);
            StandIn.Run(1f);
            // Two quick presses send a tap for the first and a double tap at the second's
            // position.
            Press(10, 10);
            Press(12, 10);
            Assert.Equal(new[] { "obj Box 9", "tap 10", "dtap 12" }, sent);

            // The overlay marks only the tapped input, none of the unused slots.
            Console.ExecuteCommand("debuginput");
            StandIn.Frame();
            Assert.Single(StandIn.Screen().Split('\n'), line => line == "0");
        }

        [Fact]
        public void TapListener_RejectsLongShortTravelledAndIgnoredPresses()
        {
            List<Vector2> taps = new List<Vector2>();
            Messenger.Accept<Vector2>("tap", p => taps.Add(p));
            // With only a tap message given, a tap is reported as a screen position.
            TapInputListener tap = new TapInputListener("tap");
            tap.AddIgnoreRect(new Rect(0, 0, 100, 100));
            tap.AddIgnoreCircle(new Vector2(500, 500), 50);
            Begin(tap);

            // Of the three presses at (200, 200), held 0, 5 and 4 frames, exactly one is reported,
            // and the test counts the others as too short or too long.
            Press(200, 200, 0);
            Press(200, 200, 5);
            Press(200, 200, 4);
            // Moving 40 during the press rejects it. Moving 20 is accepted and reported at the
            // release point, (420, 200).
            Press(300, 200, 1, 40);
            Press(400, 200, 1, 20);
            // A press inside the ignore rect is dropped. Of the presses near the circle at (500,
            // 500) with radius 50, the one 20 away is dropped and the one 60 away is reported.
            Press(50, 50);
            Press(520, 500);
            Press(560, 500);
            Assert.Equal(new[] { new Vector2(200, 200), new Vector2(420, 200), new Vector2(560, 500) }, taps);
        }

        [Fact]
        public void DebugInputCommand_ShowsOverlay_WithDetails()
        {
            Begin(new SingleInputListener());
            Assert.DoesNotContain("Details", StandIn.Screen());

            // The debuginput command toggles the overlay on, and a frame is needed before it is
            // drawn.
            Console.ExecuteCommand("debuginput");
            StandIn.Frame();
            string screen = StandIn.Screen();
            Assert.Contains("[ ] Details", screen);
            Assert.DoesNotContain("SingleInput", screen);

            // Ticking Details adds each listener's name and state and a table of every slot.
            // Unused slots show the default id of -1, False flags and position (0, 0).
            Assert.True(StandIn.Click("Details"));
            screen = StandIn.Screen();
            Assert.Contains("SingleInput\nOff", screen);
            Assert.Contains("ID\nactive\ncnsmed\ndiscrd\nposition\ndown\nup\nphase", screen);
            Assert.Contains("-1\nFalse\nFalse\nFalse\n(0.0, 0.0)\n0\n", screen);

            Console.ExecuteCommand("debuginput");
            StandIn.Frame();
            Assert.DoesNotContain("Details", StandIn.Screen());
            // Positions become fractions of the screen size, so (640, 180) maps to (0.5, 0.25).
            Assert.Equal(new Vector2(0.5f, 0.25f), TrackedInput.ToScreenPercentage(new Vector2(640, 180)));
        }
    }
}
