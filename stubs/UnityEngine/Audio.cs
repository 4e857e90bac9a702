// Stand-in for Unity's audio: clips have a length and play silently. An AudioSource's time
// advances with the frames; it stops at its clip's end unless it loops.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public sealed partial class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);

        private float[] _data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public bool isReadyToPlay { get { return true; } }
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip { samples = lengthSamples, channels = channels, frequency = frequency };
            clip.name = name;
            return clip;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) { return Create(name, lengthSamples, channels, frequency, stream); }
        /// <summary>
        /// The PCM reader callback is never called, so the clip holds no data until SetData, unlike
        /// Unity, which calls it to fill the clip.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback) { return Create(name, lengthSamples, channels, frequency, stream); }

        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++) data[i] = _data != null && offsetSamples + i < _data.Length ? _data[offsetSamples + i] : 0f;
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (_data == null) _data = new float[samples * Math.Max(1, channels)];
            for (int i = 0; i < data.Length && offsetSamples + i < _data.Length; i++) _data[offsetSamples + i] = data[i];
            return true;
        }
    }

    public sealed partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed partial class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> _playing = new List<AudioSource>();
        private static bool _hooked;

        private float _time;
        private bool _isPlaying, _paused;
        private float _delay;
        private readonly List<float> _oneShots = new List<float>();

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float pan { get { return panStereo; } set { panStereo = value; } }
        public float spatialBlend { get; set; }
        /// <summary>Unity 4 name of spatialBlend.</summary>
        public float panLevel { get { return spatialBlend; } set { spatialBlend = value; } }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }

        public bool isPlaying { get { return (_isPlaying && !_paused) || _oneShots.Count > 0; } }

        public float time
        {
            get { return _time; }
            set { _time = clip == null ? 0f : Mathf.Clamp(value, 0f, clip.length); }
        }

        public int timeSamples
        {
            get { return clip == null ? 0 : (int)(_time * clip.frequency); }
            set { time = clip == null ? 0f : (float)value / clip.frequency; }
        }

        private static void Hook()
        {
            if (_hooked) return;
            _hooked = true;
            Engine.Tickers.Add(Tick);
            Engine.OnReset += () => _playing.Clear();
        }

        private static void Tick(float scaled, float unscaled)
        {
            foreach (AudioSource s in _playing.ToArray())
            {
                if (s._destroyed) { _playing.Remove(s); continue; }
                s.Advance(AudioListener.pause && !s.ignoreListenerPause ? 0f : unscaled);
            }
        }

        private void Advance(float dt)
        {
            for (int i = _oneShots.Count - 1; i >= 0; i--)
            {
                _oneShots[i] -= dt;
                if (_oneShots[i] <= 0f) _oneShots.RemoveAt(i);
            }
            if (_isPlaying && !_paused)
            {
                if (_delay > 0f) _delay -= dt;
                else
                {
                    _time += dt * Math.Abs(pitch);
                    float length = clip == null ? 0f : clip.length;
                    if (_time >= length)
                    {
                        if (loop && length > 0f) _time %= length;
                        else if (!loop) { _isPlaying = false; _time = 0f; }
                    }
                }
            }
            if (!_isPlaying && _oneShots.Count == 0) _playing.Remove(this);
        }

        private void Track()
        {
            Hook();
            if (!_playing.Contains(this)) _playing.Add(this);
        }

        public void Play() { Play(0UL); }

        public void Play(ulong delay)
        {
            if (!isActiveAndEnabled || clip == null) return;
            _isPlaying = true;
            _paused = false;
            _time = 0f;
            _delay = clip.frequency > 0 ? (float)delay / 44100f : 0f;
            Track();
        }

        public void PlayDelayed(float delay) { Play(); _delay = delay; }
        /// <summary>
        /// The scheduled time is ignored and the source starts at once, unlike Unity, which starts
        /// it when the audio DSP clock reaches that time.
        /// </summary>
        public void PlayScheduled(double time) { Play(); }
        public void Stop() { _isPlaying = false; _paused = false; _time = 0f; _oneShots.Clear(); }
        public void Pause() { _paused = true; }
        public void UnPause() { _paused = false; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        /// <summary>
        /// The volume scale is ignored, and the one-shot lasts the clip's length whatever the
        /// pitch.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            _oneShots.Add(clip.length);
            Track();
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            // Unity also sets spatialBlend to 1 and scales this delay by Time.timeScale (no lower
            // than 0.01); this stub does neither.
            Destroy(go, clip.length);
        }

        private void OnEnable() { if (playOnAwake && clip != null && !_isPlaying) Play(); }
        private void OnDisable() { Stop(); }
    }
}
