/*
 * Plays the game's music by reacting to messenger events and mission calls, and passes each clip
 * to the shared SoundManager. MissionSelected picks a sound collection and plays its intro.
 * MissionStarts then reads the rolled encounter count to work out how many encounters pass between
 * clip changes. EncounterStarted counts encounters and, when a change is due, stops the current
 * track from looping and starts a coroutine that waits for it to end before playing the
 * collection's next clip. _isWaitingForClip allows only one such wait at a time, and game over or
 * a win cancels it so the end music stays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Messenger;
using LanleVan.Framework.Sound;
using LanleVan.OrionTrail.Game;
using LanleVan.OrionTrail.Inventory;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LanleVan.OrionTrail.Sound
{
    public class OrionTrailMusic : MonoBehaviour
    {
        /// <summary>
        /// Supplies the clip that follows the current track once MissionEnded is called.
        /// </summary>
        public MissionSoundCollection MissionCompletedSoundCollection;
        /// <summary>
        /// Fallback that MissionSelected uses when it is given a null collection.
        /// </summary>
        public MissionSoundCollection DefaultMissionSoundCollection;

        public AudioClip OpeningMusic;
        public AudioClip FailureMusic;
        public AudioClip SuccessMusic;
        public AudioClip TheirContinuingMission;

        /// <summary>
        /// True while WaitAndPlayNextCollectionClip is waiting. EncounterStarted and MissionEnded
        /// return early while it is set, so a second wait cannot start.
        /// </summary>
        private bool _isWaitingForClip = false;

        /// <summary>
        /// Head of SoundManager's music state queue when a clip change was requested; the coroutine
        /// polls its Source until the track stops.
        /// </summary>
        private AudioState _currentState;
        private MissionSoundCollection _currentMissionSoundCollection;
        private AudioClip _currentPlayingClip;
        /// <summary>
        /// _changeOfClipStep is the number of encounters between clip changes, and _currentStep
        /// counts encounters since the last change.
        /// </summary>
        private int _totalEncounters = 0, _changeOfClipStep = 0, _currentStep = 0;
        /// <summary>
        /// Set by MissionStarts so that the first encounter after it changes the clip at once,
        /// whatever the step count.
        /// </summary>
        private bool _isFirstEncounter = false;

        public void Awake()
        {
                DontDestroyOnLoad(gameObject);
                DontDestroyOnLoad(OpeningMusic);

            // The rolled-encounters message calls MissionStarts, so the step size is computed only
            // once the encounter count is known.
            Messenger.Accept(MissionManager.RolledEncounters, MissionStarts);
            Messenger.Accept<string>("GameOver", OnGameOver);
            Messenger.Accept("Win", OnWin);
            
            Messenger.Accept("PlayOpeningMusic", OnPlayOpening);
            Messenger.Accept("PlayTheirContinuingMission", OnPlayTheirContinuingMission);
        }

        public void Start()
        {
            OnPlayOpening();
        }

        public void OnPlayOpening()
        {
            // Skips PlayMusic when the opening clip is already current, so a repeated request
            // (from Start and from the message) does not hand it to SoundManager again.
            if (_currentPlayingClip != OpeningMusic)
            {
                PlayMusic(OpeningMusic, true, 1f);
            }
        }

        public void OnPlayTheirContinuingMission()
        {
            Debug.Log("-----> trying to play music");
            PlayMusic(TheirContinuingMission, false, 1f);
        }

        public void MissionSelected(MissionSoundCollection missionSoundCollection)
        {
            if (missionSoundCollection == null)
            {
                _currentMissionSoundCollection = DefaultMissionSoundCollection;
                Debug.LogWarning("Using default sound collection because none is specified!");
            }
            else
            {
                _currentMissionSoundCollection = missionSoundCollection;
            }

            // Step counters reset per mission, and any clip change still waiting from the last
            // mission ends; MissionStarts later computes the step size from the rolled encounter
            // count.
            StopAllCoroutines();
            _isWaitingForClip = false;
            _totalEncounters = 0;
            _changeOfClipStep = 0;
            _currentStep = 0;
            PlayMusic(_currentMissionSoundCollection.IntroClip, true, 0.75f);
        }

        private void PlayMusic(AudioClip clip, bool loop = true, float volume = 0.75f)
        {
            // Records the clip before handing it on; OnPlayOpening compares against this value.
            _currentPlayingClip = clip;
            BaseSingletonManager<SoundManager>.Instance.PlayMusic(clip, loop, volume);
        }

        public void MissionStarts()
        {
            // Relies on MissionSelected having already set _currentMissionSoundCollection.
            _totalEncounters = BaseSingletonManager<MissionManager>.Instance.GetTotalRolledEncounters();
            // Example: 10 encounters over 3 sounds gives ceil(3.33) = 4, so the clip changes every
            // fourth encounter.
            _changeOfClipStep = Mathf.CeilToInt((float)_totalEncounters / _currentMissionSoundCollection.Sounds.Length);
            Debug.Log($"GAMEMUSIC: Rolled {_totalEncounters} encounters. Change of clip step {_changeOfClipStep}");
            _isFirstEncounter = true;
        }

        public void EncounterStarted()
        {
            // The counter advances even while a change is pending; it goes back to 0 only when a
            // change actually starts.
            _currentStep++;
            if (_isWaitingForClip)
            {
                return;
            }

            // With a step of 4, the counter reaches 4 on the fourth encounter after the last
            // change, and only then does the code get past this check.
            if (!_isFirstEncounter && _currentStep < _changeOfClipStep)
            {
                return;
            }

            _isFirstEncounter = false;
            _currentStep = 0;
            _currentState = BaseSingletonManager<SoundManager>.Instance.musicStateQueue.GetHeadElement();
            
            // With no head state, no change is scheduled, but the step counter and first-encounter
            // flag have still been reset.
            if (_currentState != null)
            {
                // Turning looping off lets the track end, which the coroutine's isPlaying poll
                // needs; a looping source would keep playing and the wait would not finish.
                _currentState.Source.loop = false;
                StartCoroutine(WaitAndPlayNextCollectionClip(_currentMissionSoundCollection));
            }
        }

        /// <summary>
        /// Like an encounter change, but it ignores step counting and uses the mission-completed
        /// collection. It does nothing if a change is already pending.
        /// </summary>
        public void MissionEnded()
        {
            if (_isWaitingForClip)
            {
                return;
            }

            _currentState = BaseSingletonManager<SoundManager>.Instance.musicStateQueue.GetHeadElement();
            if (_currentState != null)
            {
                _currentState.Source.loop = false;
                StartCoroutine(WaitAndPlayNextCollectionClip(MissionCompletedSoundCollection));
            }
        }

        public IEnumerator WaitAndPlayNextCollectionClip(SoundCollection collection)
        {
            _isWaitingForClip = true;

            // Checks once per frame until the current track stops.
            while (_currentState.Source.isPlaying)
            {
                yield return null;
            }

            Debug.Log("Music is done. Playing next clip");
            // The new clip loops at 0.4 volume until a later change or an end-of-game clip
            // replaces it.
            PlayMusic(collection.GetNextSound(), true, 0.4f);
            _isWaitingForClip = false;   
        }

        private void OnGameOver(string reason)
        {
            // Stops any pending clip change so it cannot replace the failure music once the
            // current track ends, and clears its flag so the next mission can change clips again.
            StopAllCoroutines();
            _isWaitingForClip = false;
            // Current music is stopped with StopMusic(0) first, then the failure clip plays once
            // at full volume.
            BaseSingletonManager<SoundManager>.Instance.StopMusic(0);
            PlayMusic(FailureMusic, false, 1f);
        }

        private void OnWin()
        {
            // Same cancel-and-replace sequence as OnGameOver, ending on the success clip.
            StopAllCoroutines();
            _isWaitingForClip = false;
            BaseSingletonManager<SoundManager>.Instance.StopMusic(0);
            PlayMusic(SuccessMusic, false, 1f);
        }
    }
}
