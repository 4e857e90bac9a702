// Stand-in for Unity's ParticleSystem and the legacy ParticleEmitter: no particles are drawn. A
// played system is playing for its duration (scaled time) unless it loops; playOnAwake plays it
// when its object wakes. An emitter only counts the particles it was asked to emit.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class ParticleSystem : Component
    {
        private static readonly List<ParticleSystem> _playing = new List<ParticleSystem>();
        private static bool _hooked;
        private float _time;
        private bool _isPlaying;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// Stored only; no particles are emitted from it, whereas in Unity it sets particles per
        /// second.
        /// </summary>
        public float emissionRate { get; set; } = 10f;
        public Color startColor { get; set; } = Color.white;
        public bool isPlaying { get { return _isPlaying; } }

        public void Play() { Play(true); }
        public void Stop() { Stop(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren))
            {
                p._isPlaying = true;
                p._time = 0f;
                if (!_hooked)
                {
                    _hooked = true;
                    Engine.Tickers.Add(Tick);
                    Engine.OnReset += () => _playing.Clear();
                }
                if (!_playing.Contains(p)) _playing.Add(p);
            }
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren)) p._isPlaying = false;
        }

        private ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        private static void Tick(float scaled, float unscaled)
        {
            foreach (ParticleSystem p in _playing.ToArray())
            {
                p._time += scaled;
                if (p._destroyed || !p._isPlaying || (!p.loop && p._time >= p.duration))
                {
                    p._isPlaying = false;
                    _playing.Remove(p);
                }
            }
        }

        private void Awake()
        {
            _isPlaying = false;
            if (playOnAwake) Play(false);
        }
    }

    public sealed partial class ParticleEmitter : Component
    {
        public int particleCount { get; private set; }
        /// <summary>
        /// Only adds to the count, which never falls as particles would die in Unity;
        /// ClearParticles alone resets it.
        /// </summary>
        public void Emit(int count) { particleCount += count; }
        public void ClearParticles() { particleCount = 0; }
    }
}
