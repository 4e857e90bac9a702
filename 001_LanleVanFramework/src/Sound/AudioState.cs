using System;
using UnityEngine;

namespace  LanleVan.Framework.Sound {
    /// <summary>
    /// Drives one AudioSource through a MusicSequence, from opening to loop, with linear fades.
    /// Update must run every frame. The volume it writes is TargetVolume × Percent × the Music
    /// volume from SoundManager.
    /// </summary>
    public class AudioState {
        public enum AudioPlaybackState {
            Stopped,
            PlayingOpening,
            PlayingLoop,
            Complete
        }

        public enum ZeroVolumeMode {
            None,   // Keeps playing the music at full speed, but silent
            Stop,   // Stops the music once volume reaches 0
            Unload  // Stops the music and unloads resources after volume reaches 0
        }

        private float fadeDuration;
        private float fadeDirection;
        private float sequenceStartTime;

        public MusicSequence Sequence { get; private set; }
        public Action CompleteCallback { get; set; }

        public AudioPlaybackState PlaybackState { get; private set; }
        public float StartTime { get; private set; }
        public float Percent { get; private set; }
        public AudioSource Source { get; private set; }
        public AudioClip Clip { get; private set; }
        public float StartVolume { get; private set; }
        public float TargetVolume { get; private set; }

        public AudioState(AudioSource source) {
            this.Source = source;
        }

        public void Start(MusicSequence sequence, float fadeDuration, float targetVolume, bool loop) {
            Start(sequence, 0, fadeDuration, targetVolume, loop);
        }

        /// <summary>
        /// position is in seconds from the start of the sequence.
        /// </summary>
        public void Start(MusicSequence sequence, float position, float fadeDuration, float targetVolume, bool loop) {
            float startVolume = 0;
            float positionOffset = 0;

            // Special case: if the same song is being played and is actively transitioning
            // from any arbitrary time in the song, normally fading in should reset the time
            // back to 0 because the song is starting over. However, if we know that the
            // song is transitioning smoothly (like from a fade out transition), it is
            // probably much better for the user to restart the fade in the middle of the
            // song, transitioning seamlessly from where it left off.
            //
            // For example, let's say you are in the main menu and listening to the music
            // playing. The music transitions but never finished it's loop during the entire
            // game. In the song's transition, it gets change from like "Volume 1" to "Volume 2".
            // With each transition, the song *probably* conforms from getting quieter in the
            // first volume to little louder in the second.
            //
            // During the game, you're listening to "Volume 2" of the song. The player then won
            // round and the system then changes the music to victory music. To do this, first the
            // music fades out, and then the victory music sequence is then played. However, in the
            // middle of this transition, the game changes volumes. We can't start "Volume 2"
            // from the beginning because that would cause the song to jump from being loud.
            // Instead, we check if the sequence is playing, and if so we continue the existing fade
            // instead of starting from the beginning of the new sequence. If there is enough time
            // during the fade out to pick up the new volume, the player won't even notice a change.
            if (Sequence.HasSameClips(sequence)) {
                // Percent > 0 means a fade on the same clips is partly done. Backdating StartTime
                // resumes the fade at the same fraction: with fadeDuration 2 and Percent 0.25,
                // StartTime = now − 0.5, and 0.5/2 = 0.25.
                if (position == 0 && Percent > 0) {
                    position = Source.time + (PlaybackState == AudioPlaybackState.PlayingLoop ? Sequence.OpeningLength : 0);
                     positionOffset = fadeDuration * Percent;
                    startVolume = Source.volume;
                }
            }

            // Wrap the position relative to the sequence if it goes past the duration
            if (position > sequence.TotalLength) {
                // With TotalLength 30, position 45 becomes 15. A position exactly equal to the
                // length is left as is.
                position = position % sequence.TotalLength;
            }

            Sequence = sequence;

            // Setup up the sound
            if (sequence.opening != null && position <= sequence.OpeningLength) {
                // Play opening
                PlaybackState = AudioPlaybackState.PlayingOpening;
                Source.clip = sequence.opening;
                 Clip = sequence.opening;
                Source.loop = false;
            }
            else {
                // Play loop right away, past the opening if the position is beyond it
                position -= sequence.OpeningLength;
                PlaybackState = AudioPlaybackState.PlayingLoop;
                Source.clip = sequence.loop;
                 Clip = sequence.loop;
                Source.loop = true;
            }

            this.fadeDuration = fadeDuration;
            TargetVolume = targetVolume;
            // SequenceUpdate switches from the opening to the loop by sequenceStartTime, which
            // counts from the position the opening starts at; FadeOut leaves it alone.
            StartTime = Time.time - positionOffset;
            sequenceStartTime = Time.time - position;
             Percent = 0;
            fadeDirection = 1;       // Fade in
            Source.volume = startVolume;

            Source.Play();
            Source.time = position;
        }

        public void FadeOut() {
            FadeOut(fadeDuration);
        }

        /// <summary>
        /// Restarts the clock, so Percent runs from 1 down to 0 over duration, starting from the
        /// source's current volume (taken without the Music volume, which Update applies again).
        /// </summary>
        public void FadeOut(float duration) {
            fadeDirection = -1;      // Fade out
             StartTime = Time.time;
             fadeDuration = duration;
             float musicVolume = SoundManager.GetVolume(AudioTypes.Music);
             TargetVolume = musicVolume > 0 ? Source.volume / musicVolume : 0;
        }

        public void Stop() {
            fadeDirection = 0;
             Source.volume = 0;
             Source.Stop();
            PlaybackState = AudioPlaybackState.Stopped;
        }

        private void SequenceUpdate() {
            // Switch over to loop from opening?
            if (PlaybackState == AudioPlaybackState.PlayingOpening) {
                float endTime = sequenceStartTime + Sequence.OpeningLength;
                // The switch is timed by Time.time, not by the source's playback. The callback
                // fires before the state becomes Complete, and with Clip null, Update does nothing
                // after that.
                if (Time.time >= endTime) {
                    // If we don't have a loop, we're complete!
                    if (Sequence.loop == null) {
                        Source.clip = null;
                        Clip = null;
                        OnSoundComplete();
                        PlaybackState = AudioPlaybackState.Complete;
                    }
                    else {
                        // Otherwise, get ready to play the loop
                        PlaybackState = AudioPlaybackState.PlayingLoop;
                        Source.clip = Sequence.loop;
                        Clip = Sequence.loop;
                        Source.loop = true;
                        Source.time = 0;
                        Source.Play();
                    }
                }
            }
        }

        public void Update() {
            // Nothing happens until Start assigns a clip.
            if (Clip == null || Source == null)
                return;

            SequenceUpdate();

            if (fadeDirection != 0) {
                float played = Time.time - StartTime;

                // Fade out
                if (fadeDirection < 0) {
                    // With fadeDuration 2 and 0.5 s elapsed, a fade-out gives 0.75 and a fade-in
                    // gives 0.25. When a fade-out reaches 0, the source stops.
                    Percent = 1 - Mathf.Clamp01(played / fadeDuration);
                    if (Percent == 0) {
                        fadeDirection = 0;
                        Source.Stop();
                        PlaybackState = AudioPlaybackState.Stopped;
                    }
                }

                // Fade in
                else if (fadeDirection > 0) {
                    Percent = Mathf.Clamp01(played / fadeDuration);
                    if (Percent == 1) {
                        fadeDirection = 0;
                    }
                }
            }

            // Applied every frame even with no fade running, so changes to the Music volume take
            // effect on the next frame.
            Source.volume = TargetVolume * Percent * SoundManager.GetVolume(AudioTypes.Music);
        }

        private void OnSoundComplete() {
            // Invoke our completion callback, but not while fading out.
            if (fadeDirection >= 0) {
                if (CompleteCallback != null)
                    CompleteCallback();
            }
        }
    }
}
