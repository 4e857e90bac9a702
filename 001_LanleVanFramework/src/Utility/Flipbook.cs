/*
 * Plays an animation by showing one GameObject from frames at a time, enabling its renderer and
 * disabling the previous one at frameRate flips per second, looping after the last frame. Play
 * restarts from the first frame, Pause and Resume freeze and shift the timing, and Stop hides
 * every frame.
 */
namespace LanleVan.Framework.Utility
{
    using UnityEngine;

    /// <summary>
    /// A flipbook that shows an animation frame to frame.
    /// </summary>
    public class Flipbook : MonoBehaviour
    {
        /// <summary>
        /// Whether to play on awake or not.
        /// </summary>
        public bool playOnStart = false;

        public GameObject[] frames;

        /// <summary>
        /// How fast to play the animation, in frames per second.
        /// </summary>
        public float frameRate;
        private int currentIndex = 0;
        private float lastFlipTime;
        private float pauseTime;

        public bool Running { get; private set; }

        public void Play()
        {
            // Hiding everything first leaves only frame 0 visible, whatever was showing before.
            this.HideAllFrames();
            this.currentIndex = 0;
            this.lastFlipTime = Time.time;
            this.frames[this.currentIndex].renderer.enabled = true;
            this.Running = true;
        }

        public void Stop()
        {
            this.Running = false;
            HideAllFrames();
        }

        public void Pause()
        {
            this.pauseTime = Time.time;
            this.Running = false;
        }

        public void Resume()
        {
            // Shifting by the paused time keeps the current frame's remaining time: paused for 2 s
            // when 0.05 s into a 0.1 s frame, it still shows for 0.05 s more.
            this.lastFlipTime += (Time.time - this.pauseTime);
            this.Running = true;
        }

        #region Unity Methods
        private void Start()
        {
            if (this.playOnStart)
            {
                this.Play();
            }
        }

        private void Update()
        {
            if (Running)
            {
                // The interval is 1 / frameRate, so a rate of 10 flips every 0.1 s; at most one
                // flip happens per Update, timed from now.
                if (Time.time >= this.lastFlipTime + 1 / this.frameRate)
                {
                    this.frames[this.currentIndex].renderer.enabled = false;
                    this.currentIndex = (this.currentIndex + 1) % this.frames.Length;
                    this.frames[this.currentIndex].renderer.enabled = true;
                    this.lastFlipTime = Time.time;
                }
            }
        }
        #endregion

        private void HideAllFrames()
        {
            foreach (var frame in this.frames)
            {
                frame.renderer.enabled = false;
            }
        }
    }
}
