// Stand-in for Unity's legacy Animation: named clips; a played clip is playing for its length
// (scaled time) and fires its AnimationEvents as a message on its GameObject. Nothing moves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend, Additive }
    public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers, BasedOnClipBounds, BasedOnUserBounds }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        private List<Keyframe> _keys = new List<Keyframe>();
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { _keys = keys.OrderBy(k => k.time).ToList(); }
        public Keyframe[] keys { get { return _keys.ToArray(); } set { _keys = value.OrderBy(k => k.time).ToList(); } }
        public int length { get { return _keys.Count; } }
        public Keyframe this[int index] { get { return _keys[index]; } }
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }
        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
        /// <summary>
        /// A key at a time that already has a key is added as a duplicate here, unlike Unity, which
        /// adds nothing and returns -1.
        /// </summary>
        public int AddKey(Keyframe key) { _keys.Add(key); _keys = _keys.OrderBy(k => k.time).ToList(); return _keys.IndexOf(key); }

        /// <summary>Linear between keys, clamped at the ends.</summary>
        public float Evaluate(float time)
        {
            // Tangents, preWrapMode and postWrapMode are all ignored here, unlike Unity, which
            // interpolates cubically with each key's tangents and applies the wrap modes outside
            // the key range.
            if (_keys.Count == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            for (int i = 1; i < _keys.Count; i++)
                if (time <= _keys[i].time)
                {
                    Keyframe a = _keys[i - 1], b = _keys[i];
                    return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
                }
            return _keys[_keys.Count - 1].value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) { return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd)); }
        /// <summary>
        /// This gives a straight line in this stub, unlike Unity, whose EaseInOut curve has zero
        /// tangents at both keys and so eases in and out.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) { return Linear(timeStart, valueStart, timeEnd, valueEnd); }
    }

    public sealed partial class AnimationEvent
    {
        public string stringParameter = string.Empty;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        public string functionName = string.Empty;
        public float time;
        public SendMessageOptions messageOptions = SendMessageOptions.DontRequireReceiver;
        public AnimationState animationState { get; internal set; }
    }

    public partial class Motion : Object { }

    public sealed partial class AnimationClip : Motion
    {
        private readonly List<AnimationEvent> _events = new List<AnimationEvent>();
        private float _length;
        public float length { get { return _length; } }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public Bounds localBounds { get; set; }
        public AnimationEvent[] events { get { return _events.ToArray(); } set { _events.Clear(); _events.AddRange(value); } }
        public void AddEvent(AnimationEvent evt) { _events.Add(evt); }

        /// <summary>A curve makes the clip last until its last key.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            // Only the clip's length is taken from the curve; the path, type and property are
            // ignored, so no value is ever animated.
            if (curve != null && curve.length > 0) _length = Mathf.Max(_length, curve[curve.length - 1].time);
        }

        public void ClearCurves() { _length = 0f; }
    }

    public sealed partial class AnimationState
    {
        internal bool _playing;
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float length { get { return clip == null ? 0f : clip.length; } }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
        public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }
        public bool enabled { get { return _playing; } set { _playing = value; } }
        public float weight { get; set; } = 1f;
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
    }

    public sealed partial class Animation : Behaviour, IEnumerable
    {
        private static readonly List<Animation> _active = new List<Animation>();
        private static bool _hooked;
        private readonly List<AnimationState> _states = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }
        public Bounds localBounds { get; set; }

        public bool isPlaying { get { return _states.Any(s => s._playing); } }
        public AnimationState this[string name] { get { return _states.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return _states.ToList().GetEnumerator(); }
        public int GetClipCount() { return _states.Count; }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                Debug.LogError("Animation.AddClip: clip is null");
                return;
            }
            AnimationState existing = this[newName];
            if (existing != null) _states.Remove(existing);
            _states.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode });
        }

        /// <summary>
        /// The frame range (and the loop frame) is ignored, so the whole clip is added, unlike
        /// Unity, which adds only the frames from firstFrame to lastFrame.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) { AddClip(clip, newName); }
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame) { AddClip(clip, newName); }
        public void RemoveClip(string clipName) { _states.RemoveAll(s => s.name == clipName); }
        public void RemoveClip(AnimationClip clip) { _states.RemoveAll(s => s.clip == clip); }
        public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }

        public bool Play() { return clip != null ? PlayClip(clip) : false; }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning(string.Format("The animation state {0} could not be played because it couldn't be found!", animation));
                return false;
            }
            if (!isActiveAndEnabled) return false;
            foreach (AnimationState s in _states) if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) s._playing = false;
            state._playing = true;
            Track();
            return true;
        }

        private bool PlayClip(AnimationClip c)
        {
            AnimationState s = _states.FirstOrDefault(x => x.clip == c);
            if (s == null)
            {
                AddClip(c, c.name);
                s = this[c.name];
            }
            return Play(s.name);
        }

        /// <summary>
        /// Fade lengths and target weights are ignored and the switch is instant; Blend stops other
        /// states in the same layer as Play does, unlike Unity, where Blend leaves other animations
        /// playing.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
        public void Blend(string animation) { Play(animation); }
        public void Blend(string animation, float targetWeight, float fadeLength) { Play(animation); }
        /// <summary>
        /// The animation starts at once instead of after the others finish, and the existing state
        /// is returned, unlike Unity, which queues the clip on a new copy of its state.
        /// </summary>
        public AnimationState PlayQueued(string animation) { Play(animation); return this[animation]; }
        public AnimationState PlayQueued(string animation, QueueMode queue) { Play(animation); return this[animation]; }
        public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }
        public void Stop() { foreach (AnimationState s in _states) { s._playing = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s._playing = false; s.time = 0f; } }
        public void Rewind() { foreach (AnimationState s in _states) s.time = 0f; }
        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s._playing; }
        /// <summary>
        /// Sample does nothing in this stub, unlike Unity, which applies the current pose of the
        /// playing states.
        /// </summary>
        public void Sample() { }

        private void Track()
        {
            if (!_hooked)
            {
                _hooked = true;
                Engine.Tickers.Add(Tick);
                Engine.OnReset += () => _active.Clear();
            }
            if (!_active.Contains(this)) _active.Add(this);
        }

        private static void Tick(float scaled, float unscaled)
        {
            foreach (Animation a in _active.ToArray())
            {
                if (a._destroyed || !a.isActiveAndEnabled) { _active.Remove(a); continue; }
                foreach (AnimationState s in a._states.ToArray()) if (s._playing) a.Advance(s, scaled * s.speed);
                if (!a.isPlaying) _active.Remove(a);
            }
        }

        private void Advance(AnimationState s, float dt)
        {
            float before = s.time;
            s.time += dt;
            foreach (AnimationEvent e in s.clip.events)
            {
                if (e.time > before && e.time <= s.time || (before == 0f && e.time == 0f))
                {
                    e.animationState = s;
                    e.Send(_gameObject);
                }
            }
            WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
            if (s.time >= s.length)
            {
                // PingPong wraps forward like Loop here, unlike Unity, which plays every other
                // pass backwards.
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong) s.time = s.length > 0f ? s.time % s.length : 0f;
                else if (mode != WrapMode.ClampForever) { s._playing = false; s.time = 0f; }
            }
        }

        private void OnEnable() { if (playAutomatically && clip != null) PlayClip(clip); }
        private void OnDisable() { Stop(); }
    }
}
