using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using LanleVan.Framework.Log;
using LanleVan.Framework.Utility;
using LanleVan.Framework.DebugConsole;
using LanleVan.Framework.Extensions;
using LanleVan.Framework.Managers;

namespace LanleVan.Framework.Sound {
    public class SoundEventListener : MonoBehaviour {
        private static Notify Log = Notify.GetInstance(typeof(SoundEventListener));

        public void PlaySound(UnityEngine.Object obj) {
            // Forwards this component's own AudioSource, at full volume and on the local source;
            // the clip can be an AudioClip or a SoundCollection.
            PlaySound(gameObject, audio, obj, 1.0f, SoundEventPlayStyle.PlayOnLocalSource);
        }

        /// <summary>
        /// Animation event entry point: objectReferenceParameter is the clip or collection,
        /// floatParameter the volume and intParameter the play style.
        /// </summary>
        public void PlaySoundAdvanced(UnityEngine.AnimationEvent ae) {
            PlaySound(gameObject, audio, ae.objectReferenceParameter, ae.floatParameter, ae.intParameter);
        }

        /// <summary>
        /// An int that is not a defined SoundEventPlayStyle value falls back to PlayOnLocalSource
        /// rather than being cast blindly.
        /// </summary>
        public static void PlaySound(GameObject go, AudioSource audio, UnityEngine.Object obj, float volume, int playStyleInt) {
            SoundEventPlayStyle playStyle = SoundEventPlayStyle.PlayOnLocalSource;

            // next make sure that the int is valid
            if (Enum.IsDefined(typeof(SoundEventPlayStyle), playStyleInt)) {
                playStyle = (SoundEventPlayStyle)playStyleInt;
            }

            PlaySound(go, audio, obj, volume, playStyle);
        }

        /// <summary>
        /// A SoundCollection yields one clip per call through GetNextSound, so each play can pick a
        /// different clip; any other object type leaves the clip null.
        /// </summary>
        public static void PlaySound(GameObject go, AudioSource audio, UnityEngine.Object obj, float volume, SoundEventPlayStyle style) {
            AudioClip cl = obj as AudioClip;
            if (cl == null) {
                SoundCollection sc = obj as SoundCollection;
                if (sc != null) {
                    cl = sc.GetNextSound();
                }
            }

            ExecutePlay(go, audio, volume, style, cl);
        }

        /// <summary>
        /// Checks run in order and the first failure logs and plays nothing. The source is only
        /// required for local play, and the manager only for manager play.
        /// </summary>
        private static void ExecutePlay(GameObject go, AudioSource source, float volume, SoundEventPlayStyle style, AudioClip clip) {
            if (source == null && (style == SoundEventPlayStyle.PlayOnLocalSource)) {
                Log.Warning("{0} is attempting to play a sound but has no AudioSource.", (go == null) ? "null" : go.GetNodePath());
            }
            // if we need to use the SoundManager but the sound manager is not ready, warn and bail
            else if (!SoundManager.InstanceExists && (style == SoundEventPlayStyle.PlayOnSoundManager)) {
                Log.Warning("{0} is attempting to play sound before SoundManager is ready.", (go == null) ? "null" : go.GetNodePath());
            }
            // make sure we at least have a clip
            else if (clip == null)  {
                Log.Warning("{0} is attempting to play a sound but the AudioClip is null.", (go == null) ? "null" : go.GetNodePath());
            }
            else if (style == SoundEventPlayStyle.PlayOnLocalSource) {
                source.PlayOneShot(clip, volume);
            } else if (style == SoundEventPlayStyle.PlayOnSoundManager) {
                // The manager position comes from go; if go is null, PlayClipAt treats the sound
                // as unpositioned.
                SoundManager.PlayClipAt(clip, go, null, volume);
            }
        }

        /// <summary>
        /// Restarts only when a different clip is requested or the source has stopped, so calling
        /// this every frame does not retrigger the same clip.
        /// </summary>
        public static void PlaySoundIfStopped(GameObject go, AudioSource audio, UnityEngine.Object obj, float volume) {
            if (audio != null) {
                AudioClip cl = obj as AudioClip;
                if (cl == null) {
                    SoundCollection sc = obj as SoundCollection;
                    if (sc != null) {
                        // A clip of the collection that is still playing is kept, not replaced by
                        // the next one.
                        cl = audio.isPlaying && Array.IndexOf(sc.Sounds, audio.clip) >= 0 ? audio.clip : sc.GetNextSound();
                    }
                }

                if (cl != null) {
                    if (audio.clip != cl || !audio.isPlaying) {
                        audio.clip = cl;
                        audio.volume = volume;
                        audio.Play();
                    }
                }
            } else {
                // Unlike the other warnings, this one assumes go is not null.
                Log.Warning("{0} is attempting to play a sound but has no AudioSource.", go.GetNodePath());
            }
        }
    }

    /// <summary>
    /// One entry per pooled source that tracks a moving transform; go is kept so Update can tell
    /// when the target is destroyed.
    /// </summary>
    public class FollowAudioData {
        public AudioSource source;
        public Transform transform;
        public GameObject go;
        public AudioClipSettings settings;

        public FollowAudioData() { }
    }

    /// <summary>
    /// Owns the pool of one-shot sources, two crossfade sources each for music and ambient, and
    /// per-category volumes saved in PlayerPrefs.
    /// </summary>
    public class SoundManager : BaseSingletonManager<SoundManager> {
        /// <summary>
        /// Our private hooks to our sound listener types.  We use
        /// the int values of the enum as the keys into the dictionary
        /// rather than an enum we don't want dependencies between
        /// BaseSoundManager and other projects.
        /// </summary>
        private Dictionary<int, AudioTypeCollection> _audioTypesToCollections = new Dictionary<int, AudioTypeCollection>();

        /// <summary>
        /// private helpers to deal with looped sound effects must be updated
        /// </summary>
        private Dictionary<AudioSource, FollowAudioData> _followAudioSourcesToAudioData = new Dictionary<AudioSource, FollowAudioData>();
        private List<FollowAudioData> _followAudioData = new List<FollowAudioData>();
        
        private static Notify Log = Notify.GetInstance(typeof(SoundManager));

        /// <summary>
        /// This is the pool size. When every source is busy, GetSource stops one to make room, so
        /// at most this many one-shots play at once.
        /// </summary>
        private static int MAX_SOURCE = 30;

        /// <summary>
        /// The master volume that affects all audio sources.  This field is
        /// declared public so we't can have it expose it via the engine
        /// </summary>
        public float volume = 1.0f;

        /// <summary>
        /// Keep track of info held by the BaseAudioListener for
        /// our one-off sources (using AudioSource.PlayOneShot())
        /// Set us up the available AudioManager, notice an upper limit
        /// of sounds to play at one time is set here
        /// This is our pool of sources available to play sounds.
        /// </summary>
        private AudioSource[] _oneOffSources;

        /// <summary>
        /// Round-robin cursor into _oneOffSources, always kept in the range 0..MAX_SOURCE-1.
        /// </summary>
        private int _nextSource;

        public AudioClipSettings defaultSettings;

        /// <summary>
        /// Used to keep track of music clips being sent to our
        /// _primaryMusicSource and _secondaryMusicSource
        /// these classes contain an AudioSource object that we
        /// use to play the MusicClip.
        /// </summary>
        public CircularQueue<AudioState> musicStateQueue;
        /// <summary>
        /// Each queue holds exactly two states, built in Initialize, so a new track can fade in
        /// while the old one fades out.
        /// </summary>
        public CircularQueue<AudioState> ambientStateQueue;

        /// <summary>
        /// These sources are used to actually play our music and ambient sounds.
        /// We use 2 for each in case we are fading from one clip to another.
        /// </summary>
        private AudioSource _primaryMusicSource;
        private AudioSource _secondaryMusicSource;
        private AudioSource _primaryAmbientSource;
        private AudioSource _secondaryAmbientSource;

        private Dictionary<AudioTypes, bool> _isFading = null;

        [CommandDescription("Sets the SoundManager global volume to a particular float value.")]
        public static void Volume(float v) {
            Log.Debug("volume " + v);
            // Sets the field, the engine-wide listener volume and the saved preference together,
            // so the three stay consistent.
            Instance.volume = v;
            AudioListener.volume = v;
            PlayerPrefs.SetFloat("SoundManager_GlobalVolume", v);
        }

        public static void Volume(AudioTypes type, float v) {
            // Throws if the collections have not been built yet; ResetCollections fills one entry
            // for every AudioTypes value.
            Instance._audioTypesToCollections[(int)type].Volume = v;
            PlayerPrefs.SetFloat(string.Format("SoundManager_{0}Volume", type.ToString()), v);
        }

        public static float GetVolume(AudioTypes type) {
            return Instance._audioTypesToCollections[(int)type].Volume;
        }
        
        public static float GetVolume() {
            return AudioListener.volume;
        }

        public static void OnSceneCleanup() {
            // just stop our sound sources
            Log.Debug("Sound Cleanup");
            // The pool sources are kept across loads, so they are stopped, cleared and re-centred
            // here instead of being destroyed.
            foreach (AudioSource source in Instance._oneOffSources) {
                source.Stop();
                source.clip = null;
                source.gameObject.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Rebuilding the collections reloads the saved per-type volumes and drops stale follow
        /// targets from the previous scene.
        /// </summary>
        public static void OnSceneLoaded() {
            Instance.ResetCollections();
            Instance.ResetFollowAudioData();
        }

        #region music and ambient

        public AudioClip GetCurrentMusic() {
            return musicStateQueue.GetHeadElement().Clip;
        }

        public float GetCurrentMusicTargetVolume() {
            return musicStateQueue.GetHeadElement().TargetVolume;
        }

        public float GetCurrentMusicTime() {
            AudioState headState = musicStateQueue.GetHeadElement();
            // When a sequence has an opening and its looping part is now playing, the opening's
            // length is added so the time counts from the start of the whole sequence.
            if (headState.Sequence.opening != null && headState.Clip != headState.Sequence.opening) {
                return headState.Sequence.OpeningLength + headState.Source.time;
            }

            return headState.Source.time;
        }

        public void StopMusic(float fadeTime) {
            FadeToMusic(null, fadeTime, 1.0f);
        }

        public void StopMusic() {
            for (int i = 0; i != musicStateQueue.Count; ++i) {
                musicStateQueue.Get(i).Stop();
            }

            FadeToMusic(null, 0f, 1.0f);
        }

        public void PlayMusic(AudioClip clip) {
            PlayMusic(clip, true, -1);
        }

        public void PlayMusic(AudioClip clip, bool loop) {
            PlayMusic(clip, loop, -1);
        }

        public void PlayMusic(AudioClip clip, float volumeOverride) {
            PlayMusic(clip, true, volumeOverride);
        }

        public void PlayMusic(AudioClip clip, bool loop, float volumeOverride = -1) {
            if (GetCurrentMusic() == clip) {
                Log.Debug("Already playing music " + (clip == null ? "none" : clip.name));
            } else {
                // Everything is stopped hard before the new track starts at zero fade time, so two
                // tracks never overlap here.
                StopMusic();

                // A non-positive override means the 0.75 default; for example, passing -1 or 0
                // both give 0.75.
                var volume = volumeOverride > 0 ? volumeOverride : 0.75f;
                Debug.Log("----> playing music at volume: " + volume);
                FadeToMusic(clip, 0.00f, volume, loop);
            }
        }

        public void FadeToMusic(AudioClip clip, float time, float targetVolume) {
            FadeToMusic(clip, time, targetVolume, true);
        }

        public void FadeToMusic(AudioClip clip, float position, float time, float targetVolume) {
            FadeToMusic(clip, position, time, targetVolume, true);
        }

        public void FadeToMusic(MusicSequence seq, float time, float targetVolume) {
            FadeToMusic(seq, 0.0f, time, targetVolume);
        }

        public void FadeToMusic(MusicSequence seq, float position, float time, float targetVolume) {
            // Matching is by clips, so asking again for the same sequence does not restart it
            // while it plays (a finished one has no clip left).
            if (musicStateQueue.GetHeadElement().Clip != null && musicStateQueue.GetHeadElement().Sequence.HasSameClips(seq)) {
                Log.Debug("Already playing music " + seq);
                return;
            }

            // Takes the other slot of the two-element queue, which then becomes the head; every
            // other state fades out over the same time, giving a crossfade.
            AudioState newState = musicStateQueue.GetNextElement();
            newState.Start(seq, position, time, targetVolume, false);

            for (int i = 0; i != musicStateQueue.Count; ++i) {
                AudioState state = musicStateQueue.Get(i);
                if (state != newState) {
                    state.FadeOut(time);
                }
            }
        }

        public void FadeToMusic(AudioClip clip, float time, float targetVolume, bool loop) {
            FadeToMusic(clip, 0.00f, time, targetVolume, loop);
        }

        public void FadeToMusic(AudioClip clip, float position, float time, float targetVolume, bool loop) {
            if (GetCurrentMusic() == clip) {
                if (clip == null)
                    Log.Debug("We are not playing music at the moment.");
                else
                    Log.Debug("Already playing music " + clip.name);
                return;
            }

            // A looping request puts the clip in the looping slot, and a one-time request puts it
            // in the opening slot.
            var seq = loop
                ? new MusicSequence(null, clip)
                : new MusicSequence(clip, null);

            FadeToMusic(seq, position, time, targetVolume);
        }

        public void PlayAmbient(AudioClip clip) {
            FadeToAmbient(clip, 0.0f, 1.0f);
        }

        public void FadeToAmbient(AudioClip clip, float time, float targetVolume) {
            // The ambient category volume is applied here; music volumes are taken as passed in.
            float vol = targetVolume * _audioTypesToCollections[(int)AudioTypes.Ambient].Volume;
            AudioState newState = ambientStateQueue.GetNextElement();
            MusicSequence seq = new MusicSequence(null, clip);
            newState.Start(seq, time, vol, true);

            for (int i = 0; i != ambientStateQueue.Count; ++i) {
                AudioState state = ambientStateQueue.Get(i);
                if (state != newState) {
                    state.FadeOut(time);
                }
            }
        }

        public void StopAmbient() {
            for (int i = 0; i != ambientStateQueue.Count; ++i) {
                ambientStateQueue.Get(i).Stop();
            }

            // The hard stop is followed by a fade to a null clip, so the head of the queue reports
            // no current ambient.
            FadeToAmbient(null, 0.0f, 1.0f);
        }

        public void StopAmbient(float fadeTime) {
            FadeToAmbient(null, fadeTime, 1.0f);
        }

        public AudioClip GetCurrentAmbient() {
            return ambientStateQueue.GetHeadElement().Clip;
        }

        public float GetCurrentAmbientTime() {
            AudioState headState = ambientStateQueue.GetHeadElement();
            if (headState.Sequence.opening != null && headState.Clip != headState.Sequence.opening) {
                return headState.Sequence.OpeningLength + headState.Source.time;
            }

            return headState.Source.time;
        }
        #endregion

        private void Update() {

            for (int i = 0; i != musicStateQueue.Count; ++i) {
                musicStateQueue.Get(i).Update();
            }

            for (int i = 0; i != ambientStateQueue.Count; ++i) {
                ambientStateQueue.Get(i).Update();
            }

            // now go through and make sure our followable audio sources are adjusted correctly
            for (int i = 0; i < _followAudioData.Count; ++i) {
                FollowAudioData data = _followAudioData[i];
                // The position is copied only while the source is playing; once the target is
                // destroyed, every source still playing that clip is stopped.
                if (data.source.isPlaying && data.settings.follow && data.go != null) {
                    data.source.gameObject.transform.position = data.transform.position;
                } else if (data.go == null) {
                    // the gameobject has been destroyed, so stop its clip
                    StopClip(data.source.clip);
                }
            }
        }

        /// <summary>
        /// This just pass our clip info off to anything that
        /// plays audio generically - our OneShots for example.
        /// </summary>
        private static void SetClipSettings(AudioClip clip, AudioClipSettings settings, AudioSource s) {
            s.clip = clip;
            s.loop = settings.loop;
            s.priority = settings.priority;
            s.volume = settings.volume;
            s.pitch = settings.pitch;
            s.dopplerLevel = settings.dopplerLevel;
            s.rolloffMode = settings.rolloffMode;
            s.minDistance = settings.minDistance;
            s.panLevel = settings.panLevel;
            s.spread = settings.spread;
            s.maxDistance = settings.maxDistance;
        }

        public static void PlayClipAt(AudioClip clip, Transform t, System.Action<AudioClip> doneCallback = null, float volumeOverride = -1) {
            PlayClipInternal(clip, t, doneCallback, volumeOverride);
        }

        public static void PlayClipAt(AudioClip clip, GameObject obj, System.Action<AudioClip> doneCallback = null, float volumeOverride = -1) {
            Transform t = null;
            if (obj != null) {
                t = obj.transform;
            }

            PlayClipAt(clip, t, doneCallback, volumeOverride);
        }

        public static void Play2DClip(AudioClip clip, System.Action<AudioClip> doneCallback = null, float volumeOverride = -1) {
            PlayClipInternal(clip, null, doneCallback, volumeOverride);
        }

        private static void PlayClipInternal(AudioClip clip, Transform t, System.Action<AudioClip> doneCallback, float volumeOverride) {
            if (clip == null) {
                Log.Warning("clip is null in PlayClipInternal");
                return;
            }

            // Settings are looked up by clip name, and the manager defaults are used when the clip
            // has none.
            var settings = BaseSingletonManager<AudioClipSettingsManager>.Instance.GetAudioClipSettings(clip.name);
            if (settings == null) {
                settings = Instance.defaultSettings;
            }

            bool allowed = true;
            // A maxSimultaneous of zero or less means no limit; otherwise a clip already playing
            // that many times is dropped.
            if (settings.maxSimultaneous > 0) {
                allowed = (GetNumberOfClipsPlaying(clip) < settings.maxSimultaneous);
            }

            if (allowed) {
                AudioSource s = Instance.GetSource();
                SetClipSettings(clip, settings, s);

                // Without an override, the volume is 0.2 rather than the configured settings
                // volume.
                if (volumeOverride >= 0) {
                    s.volume = volumeOverride;
                }
                else {
                    s.volume = 0.2f;
                }
                
                if (t != null) {
                    s.gameObject.transform.position = t.position;
                }

                s.Play();

                if (settings.follow && t != null) {
                    FollowAudioData data = new FollowAudioData();
                    data.source = s;
                    data.transform = t;
                    data.go = t.gameObject;
                    data.settings = settings;

                    // A reused source can still hold an older follow entry; it is removed from the
                    // list first so the source is never followed twice.
                    if (Instance._followAudioSourcesToAudioData.ContainsKey(s))
                        Instance._followAudioData.Remove(Instance._followAudioSourcesToAudioData[s]);

                    Instance._followAudioSourcesToAudioData[s] = data;
                    Instance._followAudioData.Add(data);
                } else if (Instance._followAudioSourcesToAudioData.ContainsKey(s)) {
                    // A reused source drops the follow entry of its older clip, so the new clip
                    // neither moves with that target nor is stopped when it dies.
                    Instance._followAudioData.Remove(Instance._followAudioSourcesToAudioData[s]);
                    Instance._followAudioSourcesToAudioData.Remove(s);
                }

                if (doneCallback != null) {
                    Instance.StartCoroutine(Instance.InvokeWhenDone(s, clip, doneCallback));
                }
            } else {
                // A rejected play still fires the callback right away, so callers waiting for it
                // are not left hanging.
                if (doneCallback != null) {
                    doneCallback(clip);
                }
            }
        }


        private static int GetNumberOfClipsPlaying(AudioClip clip) {
            int count = 0;
            for (int i = 0; i != BaseSingletonManager<SoundManager>.Instance._oneOffSources.Length; ++i) {
                if (Instance._oneOffSources[i] != null &&
                    Instance._oneOffSources[i].clip != null &&
                    Instance._oneOffSources[i].clip == clip &&
                    Instance._oneOffSources[i].isPlaying) {
                    count += 1;
                }
            }

            return count;
        }

        /// <summary>
        /// Polls once per frame. If the source is reused for another clip before this finishes, it
        /// waits on that clip too.
        /// </summary>
        private IEnumerator InvokeWhenDone(AudioSource source, AudioClip clip, System.Action<AudioClip> doneCallback) {
            while (source.isPlaying) yield return null;

            if (doneCallback != null) {
                doneCallback(clip);
            }
        }


        /// <summary>
        /// Clears loop first so a looping source is really stopped, and drops any follow entry tied
        /// to the source.
        /// </summary>
        public static void StopClip(AudioClip clip) {
            for (int i = 0; i != BaseSingletonManager<SoundManager>.Instance._oneOffSources.Length; ++i) {
                if (Instance._oneOffSources[i] != null &&
                    Instance._oneOffSources[i].clip != null &&
                    Instance._oneOffSources[i].clip == clip) {
                    Instance._oneOffSources[i].loop = false;
                    Instance._oneOffSources[i].Stop();

                    if (Instance._followAudioSourcesToAudioData.ContainsKey(Instance._oneOffSources[i])) {
                        FollowAudioData data = Instance._followAudioSourcesToAudioData[Instance._oneOffSources[i]];
                        Instance._followAudioSourcesToAudioData.Remove(Instance._oneOffSources[i]);
                        Instance._followAudioData.Remove(data);
                    }
                }
            }
        }

        public override void Initialize() {
            base.Initialize();

            _nextSource = 0;
            _oneOffSources = new AudioSource[MAX_SOURCE];

            GameObject obj = new GameObject("MusicSource");
            obj.ReparentTo(gameObject);

            _primaryMusicSource = obj.AddComponent<AudioSource>();
            _secondaryMusicSource = obj.AddComponent<AudioSource>();
            defaultSettings = new AudioClipSettings();

            // Both music sources sit on one GameObject, and the same is done for ambient.
            musicStateQueue = new CircularQueue<AudioState>(new AudioState[] { new AudioState(_primaryMusicSource), new AudioState(_secondaryMusicSource) });

            obj = new GameObject("AmbientSource");
            obj.ReparentTo(gameObject);

            _primaryAmbientSource = obj.AddComponent<AudioSource>();
            _secondaryAmbientSource = obj.AddComponent<AudioSource>();
            ambientStateQueue = new CircularQueue<AudioState>(new AudioState[] { new AudioState(_primaryAmbientSource), new AudioState(_secondaryAmbientSource) });

            for (int i = 0; i != MAX_SOURCE; ++i) {
                obj = new GameObject("AudioSource" + i);
                obj.ReparentTo(gameObject);
                AudioSource source = obj.AddComponent<AudioSource>();
                ResetSource(source);

                // The pool survives scene loads; OnSceneCleanup resets it instead.
                DontDestroyOnLoad(source.gameObject);
                _oneOffSources[i] = source;
            }

            _isFading = new Dictionary<AudioTypes, bool>();
            foreach (AudioTypes type in Enum.GetValues(typeof(AudioTypes))) {
                _isFading[type] = false;        
            }

            // This must follow pool creation, because ResetCollections registers every pooled
            // source with the Effect collection.
            ResetCollections();
            ResetFollowAudioData();

            Volume(PlayerPrefs.GetFloat("SoundManager_GlobalVolume", 1.0f));
            IsReady = true;
        }

        /// <summary>
        /// Clear our follow audio data in case it needs
        /// to be cleared.  This is our internal array of 
        /// support dictionaries for audio sources that have
        /// followable settings.
        /// </summary>
        private void ResetFollowAudioData() {
            _followAudioSourcesToAudioData.Clear();
            _followAudioData.Clear();
        }

        /// <summary>
        /// This call is designed to clear any listeners so that
        /// we are sure we ahve the correct audio listeners.  This
        /// is something we may wish to call on level change.
        /// </summary>
        private void ResetCollections() {
            // first clear our vcur colelctions - basically our child listeners
            _audioTypesToCollections.Clear();

            // we use our AudioTypes enum to make sure
            // we tie the value of the emnum to that of its
            // associated AudioTypeCollection
            foreach (AudioTypes type in Enum.GetValues(typeof(AudioTypes))) {
                _audioTypesToCollections[(int)type] = new AudioTypeCollection();
                _audioTypesToCollections[(int)type].audioType = type;

                // load our initial values via their audio types via PlayerPrefs
                Volume(type, PlayerPrefs.GetFloat(string.Format("SoundManager_{0}Volume", type.ToString()), 1.0f));
            }

            // SPECIAL CASE
            // Add our Special cased sources - our OneShot sources again - because
            // we need access to them via the sound manager we create AudioSourceInfo
            // here and then pass it along to the effect collection to
            // deal with from this point on.
            foreach (AudioSource source in _oneOffSources) {
                AudioSourceInfo info = new AudioSourceInfo();
                info.audioSource = source;
                // The volume recorded here is the reset default from defaultSettings.
                info.originalVolume = info.audioSource.volume;
                _audioTypesToCollections[(int)AudioTypes.Effect].audioSourceInfos.Add(info);
            }
        }

        /// <summary>
        /// Skips busy sources. After a full lap with none free, the one at the cursor is stopped
        /// and reused.
        /// </summary>
        private AudioSource GetSource() {
            int broken = 0;
            while (_oneOffSources[_nextSource].clip != null && _oneOffSources[_nextSource].isPlaying) {
                _nextSource += 1;
                broken += 1;

                if (!(_nextSource < MAX_SOURCE)) {
                    _nextSource = 0;
                }

                // For example, with 30 sources all busy, the loop breaks once the counter reaches
                // 30 and steals the slot it lands on.
                if (broken > MAX_SOURCE - 1) {
                    _oneOffSources[_nextSource].Stop();
                    break;
                }
            }

            AudioSource source = _oneOffSources[_nextSource];
            ResetSource(source);
            _nextSource += 1;

            // manage our next source index
            if (!(_nextSource < MAX_SOURCE)) {
                _nextSource = 0;
            }

            return source;
        }

        private void ResetSource(AudioSource s) {
            SetClipSettings(null, defaultSettings, s);
        }

        public bool IsFadingSFX {
            get {
                return _isFading[AudioTypes.Effect];
            }
        }

        public IEnumerator FadeOut(AudioTypes type, float duration, Action fadeOutCompleteCallback) {
            // Unscaled real time is used, so the fade still runs while time scale is 0.
            float start = Time.realtimeSinceStartup;
            float end = Time.realtimeSinceStartup + duration;

            float initialVolume = _audioTypesToCollections[(int)type].Volume;
            float alpha = 1f;
            _isFading[type] = true;

            while (Time.realtimeSinceStartup < end) {
                // Alpha goes from 0 to 1 over the duration; for example, with a 2 s fade, halfway
                // gives 0.5 times the starting volume.
                alpha = (Time.realtimeSinceStartup - start) / duration;
                _audioTypesToCollections[(int)type].Volume = (1f - alpha) * initialVolume;
                yield return null;
            }

            // stop our type
            _audioTypesToCollections[(int)type].Stop();

            // reset our volume
            _audioTypesToCollections[(int)type].Volume = initialVolume;
            _isFading[type] = false;

            if (fadeOutCompleteCallback != null) {
                fadeOutCompleteCallback();
            }
        }

        public IEnumerator FadeOutSFX(float duration, Action fadeOutCompleteCallback) {
            return FadeOut(AudioTypes.Effect, duration, fadeOutCompleteCallback);
        }
    }
}
