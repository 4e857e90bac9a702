/*
 * Runs one play-through of a mission, from picking a mission, captain, ship and officers through
 * travel, encounters and the final scoring. Each picker is filled with random inventory IDs and
 * given an OnHideCallback that asks the GameManager state machine for the next state:
 * PickingCaptain, PickingShip, PickingOfficers, then Traveling. StartMission rolls the list of
 * root encounters, and _currentEncounter walks that list as ShowCurrentEncounter and
 * OnEncounterFinished alternate with travel. A choice in an encounter is scored by
 * EvaluateEncounterResult, which adds a d20 roll to a stat, then either branches to the next step
 * or applies the outcome's effect string through ParseResults. When the list is used up, or on a
 * GameOver message, EvaluateEndMission scores the mission goals against the player's resources.
 */
using System.Collections;
using System.Collections.Generic;
using LanleVan.Framework.Configuration;
using UnityEngine;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Messenger;
using LanleVan.Framework.Utility;
using LanleVan.OrionTrail;
using LanleVan.OrionTrail.Inventory;
using System.Text.RegularExpressions;
using System;

namespace LanleVan.OrionTrail.Game
{
    /// <summary>
    /// Singleton manager whose Initialize must run before any other member, because the encounter
    /// list and all travel rates are only set up there.
    /// </summary>
    public class MissionManager : BaseSingletonManager<MissionManager>
    {
        /// <summary>
        /// Set together with _currentMission in SetCurrentMission; Reset clears only the private
        /// field, so this property keeps the last mission until SetCurrentMission runs again.
        /// </summary>
        public Mission CurrentMission { get; private set; }

        /// <summary>
        /// IDs of the root encounters for the current mission, in play order, indexed by
        /// _currentEncounter.
        /// </summary>
        private List<SerializableLong> _rolledEncounters;

        // Travel
        private int _travelingTicks;
        /// <summary>
        /// Real seconds waited per travel tick; TravelTimeInSec and the travel coroutine both use
        /// it.
        /// </summary>
        private float _secondsPerTravelingTicks;
        private int _fuelComsuptionRatePerTick;
        private float _baseFoodComsuptionRatePerTick;
        private float _foodPerCrewComsuptionRatePerTick;
        private int _baseCrewComsuptionRatePerTick;
        private float _crewPerCrewComsuptionRatePerTick;
        /// <summary>
        /// Copy of the configured tick counts that RollTravelingTicks cycles through, one entry per
        /// travel leg.
        /// </summary>
        private List<int> _tickSequence;
        /// <summary>
        /// Position in _tickSequence; it only grows and is wrapped by modulo, and Initialize and
        /// Reset return it to 0.
        /// </summary>
        private int _currentTickSequenceIndex;

        /// <summary>
        /// When true, EvaluateEncounterResult reads the stat from AwayMissionOfficer instead of
        /// PlayerManager, so that officer must be assigned before a stat is evaluated during an
        /// away mission.
        /// </summary>
        public bool AwayMissionActive = false;
        public Officer AwayMissionOfficer = null;
        /// <summary>
        /// Raw die result without the stat bonus, kept so the result panel can show roll and bonus
        /// separately; 0 when the stat type is None.
        /// </summary>
        public int RollResult = 0;
        /// <summary>
        /// Upper face of the die: RandomRoll passes MaxRoll + 1 as the exclusive integer bound,
        /// giving 1 to 20.
        /// </summary>
        private int MaxRoll = 20;
        /// <summary>
        /// Message name broadcast once a fresh encounter list is ready.
        /// </summary>
        public static string RolledEncounters = "RolledEncounters";
        /// <summary>
        /// Duration of the leg last chosen by RollTravelingTicks, for example 5 ticks at 2 seconds
        /// per tick gives 10 seconds.
        /// </summary>
        public float TravelTimeInSec
        {
            get
            {
                return _travelingTicks * _secondsPerTravelingTicks;
            }
        }



        private int _numPickerMissions = 3;
        private int _numPickerCaptains = 3;
        /// <summary>
        /// Bound on re-rolls when a random index was already taken; after that many the last index
        /// is kept anyway, so an inventory smaller than the request can yield repeated IDs.
        /// </summary>
        private int _maxTries = 100;
        /// <summary>
        /// Officer candidates offered at the start, from which the player's crew is chosen.
        /// </summary>
        private int _numPickerOfficers = 9;
        private int _numPickerShips = 3;
        /// <summary>
        /// Exclusive upper bound for the encounter count: with 12 and 14 the mission rolls 12 or 13
        /// encounters, and the bound drops to the inventory size when that is 14 or less.
        /// </summary>
        private int _maxEncounters = 14;
        private int _minEncounters = 12;
        private Mission _currentMission = null;
        /// <summary>
        /// Index of the next encounter to show; it is increased after an encounter is shown, so a
        /// value equal to the list size means all have been played.
        /// </summary>
        private int _currentEncounter = 0;


        /// <summary>
        /// Offers three random missions; unlike the other pickers it sets no OnHideCallback.
        /// </summary>
        public void StartMissionSelection()
        {
            Debug.Log("StartMissionSelection");
            BaseSingletonManager<UIManager>.Instance.MissionPicker.SetMissionPicker(GetRandomMissions(_numPickerMissions, BaseSingletonManager<InventoryManager>.Instance.Missions));
            BaseSingletonManager<UIManager>.Instance.ShowMissionPicker();
        }

        /// <summary>
        /// The callback is attached before the picker is filled and shown, so closing it moves the
        /// state machine on to ship selection.
        /// </summary>
        public void StartCaptainSelection()
        {
            Debug.Log("StartCaptainSelection");
            BaseSingletonManager<UIManager>.Instance.CaptainPicker.OnHideCallback = OnCaptainPickerClose;
            BaseSingletonManager<UIManager>.Instance.CaptainPicker.SetCaptainPicker(GetRandomCaptains(_numPickerCaptains, BaseSingletonManager<InventoryManager>.Instance.Captains));
            BaseSingletonManager<UIManager>.Instance.ShowCaptainPicker();
        }

        /// <summary>
        /// Closing this picker ends the setup phase, see OnOfficersPickerClose.
        /// </summary>
        public void StartOfficerSelection()
        {
            Debug.Log("StartOfficerSelection");
            BaseSingletonManager<UIManager>.Instance.OfficerPicker.OnHideCallback = OnOfficersPickerClose;
            BaseSingletonManager<UIManager>.Instance.OfficerPicker.SetOfficerPicker(GetRandomOfficers(_numPickerOfficers, BaseSingletonManager<InventoryManager>.Instance.Officers));
            BaseSingletonManager<UIManager>.Instance.ShowOfficerPicker();
        }

        /// <summary>
        /// Reuses the officer picker, but fills it with the crew already chosen instead of random
        /// inventory and swaps in the away-mission callback; the flag is raised first so the coming
        /// stat check uses the chosen officer.
        /// </summary>
        public void StartAwayMission()
        {
            AwayMissionActive = true;
            Debug.Log("StartAwayMission");
            BaseSingletonManager<UIManager>.Instance.OfficerPicker.OnHideCallback = OnAwayMissionOfficersPickerClose;
            BaseSingletonManager<UIManager>.Instance.OfficerPicker.SetOfficerPicker(GetCurrentOfficers());
            BaseSingletonManager<UIManager>.Instance.ShowOfficerPicker();
        }

        public void StartOfficerAwayMission()
        {
        }

        /// <summary>
        /// Looks the mission up by ID, lets the music react if a music object exists, and requests
        /// the captain-picking state.
        /// </summary>
        public void SetCurrentMission(SerializableLong currentMissionID)
        {
            _currentMission = InventoryManager.Instance.Missions.GetItem(currentMissionID);
            CurrentMission = _currentMission;
            if (GameManager.Instance.GameMusic != null) GameManager.Instance.GameMusic.MissionSelected(_currentMission.MissionSoundCollection);
            GameManager.Instance.FSM.Request(GameManager.GameState.PickingCaptain);
        }

        /// <summary>
        /// The callback is cleared first so a later hide of the same picker does not request the
        /// ship state again.
        /// </summary>
        public void OnCaptainPickerClose()
        {
            BaseSingletonManager<UIManager>.Instance.CaptainPicker.OnHideCallback = null;
            GameManager.Instance.FSM.Request(GameManager.GameState.PickingShip);
        }

        /// <summary>
        /// StartMission runs before the Traveling request so the encounter list exists before
        /// travel begins.
        /// </summary>
        public void OnOfficersPickerClose()
        {
            BaseSingletonManager<UIManager>.Instance.OfficerPicker.OnHideCallback = null;
            StartMission();
            GameManager.Instance.FSM.Request(GameManager.GameState.Traveling);
        }

        public void RollTravelingTicks()
        {
            // Wraps around the sequence: with ticks 3, 5, 4 and index 4, 4 % 3 = 1 picks 5; an
            // empty sequence makes the modulo throw.
            _travelingTicks = _tickSequence[_currentTickSequenceIndex % _tickSequence.Count];
            _currentTickSequenceIndex++;
        }

        /// <summary>
        /// ShowNextStep already passed the encounter to StatEncounter before starting the away
        /// mission, so showing it here continues the same step with the chosen officer.
        /// </summary>
        public void OnAwayMissionOfficersPickerClose()
        {
            Debug.Log("Officer Selected for Away Mission!");
            BaseSingletonManager<UIManager>.Instance.StatEncounter.Show();
        }

        public void StartAwayMissionBetting()
        {
        }

        public void OnAwayMissionBettingClosed()
        {
        }

        public void OnAwayMissionBettingResultsClosed()
        {
        }


        /// <summary>
        /// Same pattern as captain selection: three random ships, with the close callback attached
        /// before showing.
        /// </summary>
        public void StartShipSelection()
        {
            Debug.Log("StartShipSelection");
            BaseSingletonManager<UIManager>.Instance.ShipPicker.OnHideCallback = OnShipPickerClose;
            BaseSingletonManager<UIManager>.Instance.ShipPicker.SetShipPicker(GetRandomShips(_numPickerShips, BaseSingletonManager<InventoryManager>.Instance.Ships));
            BaseSingletonManager<UIManager>.Instance.ShowShipPicker();
        }

        /// <summary>
        /// Clears the callback, then moves on to officer picking.
        /// </summary>
        public void OnShipPickerClose()
        {
            BaseSingletonManager<UIManager>.Instance.ShipPicker.OnHideCallback = null;
            GameManager.Instance.FSM.Request(GameManager.GameState.PickingOfficers);
        }

        /// <summary>
        /// Coroutine that charges resources once per tick for the current leg; OnGameOver's
        /// StopAllCoroutines also ends it.
        /// </summary>
        public IEnumerator TravelResourceConsumption()
        {
            // Copied to a local so a later RollTravelingTicks does not change a leg already under
            // way.
            int ticks = _travelingTicks;
            Debug.Log($"Traveling for {ticks} ticks");
            while (ticks > 0)
            {

                // Checked before each wait, so a game over ends the loop without charging further
                // ticks.
                if (GameManager.Instance.GameOver)
                {
                    yield break;
                }
                yield return new WaitForSeconds(_secondsPerTravelingTicks);
                // Upkeep grows with crew size, for example a base of 1 and 0.5 per crew with 4
                // crew gives 3 per tick.
                float foodConsumed = _baseFoodComsuptionRatePerTick + (_foodPerCrewComsuptionRatePerTick * BaseSingletonManager<PlayerManager>.Instance.Resources.Crew);
                float crewDue = _baseCrewComsuptionRatePerTick + (_crewPerCrewComsuptionRatePerTick * BaseSingletonManager<PlayerManager>.Instance.Resources.Crew);
                // Configured rates are passed on as given, so the sign they carry decides the
                // direction of the change in PlayerManager.
                BaseSingletonManager<PlayerManager>.Instance.UpdateFuel(_fuelComsuptionRatePerTick);
                // Only when food is exactly zero is crew charged instead of food; fuel is charged
                // on every tick either way.
                if (BaseSingletonManager<PlayerManager>.Instance.Resources.Food == 0f)
                    BaseSingletonManager<PlayerManager>.Instance.UpdateCrew(crewDue);
                else
                    BaseSingletonManager<PlayerManager>.Instance.UpdateFood(foodConsumed);
                BaseSingletonManager<UIManager>.Instance.MainMenu.UpdateHUD();
                Debug.Log($"Consumed. Fuel: {_fuelComsuptionRatePerTick} Food {foodConsumed}");
                ticks--;
            }
        }

        /// <summary>
        /// Prepares a new run of encounters; it clears GameOver so the checks in the encounter
        /// methods let play continue.
        /// </summary>
        public void StartMission()
        {
        
            _rolledEncounters.Clear();
            GameManager.Instance.GameOver = false;
            // Only logs; the actual limit is applied in the Range call below.
            if (_maxEncounters >= BaseSingletonManager<InventoryManager>.Instance.Encounters.MasterListCount())
            {
                Debug.LogWarning("Max encounters greater than available encounters. Scaling back");
            }
            // get number of total encounters;
            int totalEncounters = UnityEngine.Random.Range(_minEncounters, _maxEncounters >= BaseSingletonManager<InventoryManager>.Instance.Encounters.MasterListCount() ? BaseSingletonManager<InventoryManager>.Instance.Encounters.MasterListCount() : _maxEncounters);
            _currentEncounter = 0;
            // May return fewer than totalEncounters, because GetRandomEncounters skips non-root
            // draws without retrying.
            _rolledEncounters = GetRandomEncounters(totalEncounters, BaseSingletonManager<InventoryManager>.Instance.Encounters);
            // Sent after the list and index are set, so listeners can read
            // GetTotalRolledEncounters.
            Messenger.Send(RolledEncounters);
            
            
        }


        /// <summary>
        /// Reads MissionSettings from Config, subscribes to GameOver, and only then marks the
        /// manager ready.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            _rolledEncounters = new List<SerializableLong>();
            MissionSettings missionSettings = Config.Get<MissionSettings>();

            _tickSequence = new List<int>(missionSettings.TickSequence);
            _secondsPerTravelingTicks = missionSettings.SecondsPerTravelingTicks;
            // The settings field PerCrewComsuptionRatePerTick feeds the food-per-crew rate.
            _foodPerCrewComsuptionRatePerTick = missionSettings.PerCrewComsuptionRatePerTick;
            _fuelComsuptionRatePerTick = missionSettings.FuelComsuptionRatePerTick;
            _baseFoodComsuptionRatePerTick = missionSettings.BaseFoodComsuptionRatePerTick;
            _baseCrewComsuptionRatePerTick = missionSettings.BaseCrewComsuptionRatePerTick;
            _crewPerCrewComsuptionRatePerTick = missionSettings.CrewPerCrewComsuptionRatePerTick;
            _currentTickSequenceIndex = 0;

            Messenger.Accept<string>("GameOver", OnGameOver);
            IsReady = true;


        }

        public int GetTotalRolledEncounters()
        {
            return _rolledEncounters.Count;
        }

        /// <summary>
        /// Shows the next rolled encounter, or scores the mission when none are left.
        /// </summary>
        public void ShowCurrentEncounter()
        {
            if (GameManager.Instance.GameOver)
                return;
            BaseSingletonManager<UIManager>.Instance.MainMenu.UpdateHUD();
            Debug.Log("Current Encounter " + _currentEncounter);
            if (_currentEncounter >= _rolledEncounters.Count)
            {
                EvaluateEndMission();
            }
            else
            {
                if (GameManager.Instance.GameMusic != null) GameManager.Instance.GameMusic.EncounterStarted();
                BaseSingletonManager<UIManager>.Instance.StatEncounter.SetEncounter(_rolledEncounters[_currentEncounter]);
                BaseSingletonManager<UIManager>.Instance.StatEncounter.Show();
                // Increased after SetEncounter so the shown encounter is read from the old index.
                _currentEncounter++;
            }
        }

        /// <summary>
        /// Reached from ShowCurrentEncounter, OnEncounterFinished and OnGameOver, so it runs
        /// whether the mission ended by completion or by game over.
        /// </summary>
        private void EvaluateEndMission()
        {
            if (GameManager.Instance.GameMusic != null) GameManager.Instance.GameMusic.MissionEnded();
            List<string> results = new List<string>();
            for(int i = 0; i < _currentMission.Goals.Count; i++)
            {
                // Goals of type None, or of any other unlisted type, are scored against 0.
                float val = 0f;
                switch (_currentMission.Goals[i].type)
                {
                    case MissionGoalType.Food:
                        val = BaseSingletonManager<PlayerManager>.Instance.Resources.Food;
                        break;
                    case MissionGoalType.Fuel:
                        val = BaseSingletonManager<PlayerManager>.Instance.Resources.Fuel;
                        break;
                    case MissionGoalType.Crew:
                        val = BaseSingletonManager<PlayerManager>.Instance.Resources.Crew;
                        break;
                    case MissionGoalType.Hull:
                        val = BaseSingletonManager<PlayerManager>.Instance.CurrentShip.Hull;
                        break;
                    case MissionGoalType.None:
                        break;
                    default:
                        break;
                }

                foreach(var o in _currentMission.Goals[i].outcomes)
                {
                    // The resource is truncated to int, so 12.7 food is checked as 12; only the
                    // first outcome whose range fits adds a line, and a goal with no fitting
                    // outcome adds none.
                    if (o.InRange((int)val))
                    {
                        results.Add(o.Description);
                        break;
                    }
                }
            }
            // Results are shown in both cases, but Win is only sent when GameManager.GameOver is
            // false.
            if (!GameManager.Instance.GameOver) Messenger.Send("Win");
            BaseSingletonManager<UIManager>.Instance.MissionResult.ShowMissionResult(results);
        }

        public void StartNewGame()
        {
            Debug.Log("Start a new game!!!");
            GameManager.Instance.StartNewGame();
        }

        /// <summary>
        /// Handles a branch from an outcome: the UI is pointed at the new step first, so an
        /// away-mission step is already loaded when its officer picker closes.
        /// </summary>
        public void ShowNextStep(SerializableLong ID)
        {
            if (GameManager.Instance.GameOver)
                return;
            BaseSingletonManager<UIManager>.Instance.StatEncounter.SetEncounter(ID);
            BaseSingletonManager<UIManager>.Instance.MainMenu.UpdateHUD();

            Encounter nextEncounter = InventoryManager.Instance.Encounters.GetItem(ID);

            // Away-mission steps wait for the officer picker; other steps are shown at once.
            if (nextEncounter.IsAwayMission)
            {
                Debug.Log("Away mission starting!");
                StartAwayMission();
                return;
            }
            else
            {
                BaseSingletonManager<UIManager>.Instance.StatEncounter.Show();
            }
        }

        public int RandomRoll()
        {
            // Stores the raw roll in RollResult and returns it; Range on integers excludes the
            // upper bound, so the result is 1 to 20.
            return RollResult = UnityEngine.Random.Range(1, MaxRoll + 1);
        }

        /// <summary>
        /// Scores one stat check: the total is the die plus the stat of the ship crew, or of the
        /// away officer when AwayMissionActive is set.
        /// </summary>
        public void EvaluateEncounterResult(EncounterStats stat, Encounter encounter)
        {
            int roll;
            int value;
            Debug.Log("Evaluating " + stat.Type.ToString() + ":" + stat.Type);
            value = 0;
            // A check without a stat uses a total of 0, so only outcomes whose range includes 0
            // can match.
            if (stat.Type == StatType.None)
            {
                RollResult = 0;
                roll = 0;
                value = 0;
            }
            else
            {
                roll = RandomRoll();
                if (AwayMissionActive)
                {
                    Debug.Log("Rolled " + roll + " + " + BaseSingletonManager<PlayerManager>.Instance.GetCurrentValue(stat.Type));
                    value = AwayMissionOfficer.GetStatValue(stat.Type);
                }
                else
                {
                    Debug.Log("Rolled " + roll + " + " + BaseSingletonManager<PlayerManager>.Instance.GetCurrentValue(stat.Type));
                    value = BaseSingletonManager<PlayerManager>.Instance.GetCurrentValue(stat.Type);
                }

                // For example a roll of 14 with Science 3 is tested as 17 against the outcome
                // ranges.
                roll = roll + value;
            }

            // Outcomes are tested in list order and the first match wins; if none matches, no
            // result or callback is shown and the encounter does not advance.
            foreach (StatOutcomes outcome in stat.Outcomes)
            {
                Debug.Log("Showing: " + outcome.Description);
                if (outcome.InRange(roll))
                {
                    if (outcome.hasBranch)
                    {
                        Debug.Log("advancing to next step");
                        // A branch leaves AwayMissionActive and AwayMissionOfficer as they are, so
                        // an away mission carries on into the next step.
                        ShowNextStep(outcome.NextStep);
                    }
                    else
                    {
                        Debug.Log("encounter ending");
                        // OnEncounterFinished is attached before the panel shows, so dismissing it
                        // resumes travel or ends the mission.
                        BaseSingletonManager<UIManager>.Instance.EncounterResult.OnHideCallback = OnEncounterFinished;
                        BaseSingletonManager<UIManager>.Instance.EncounterResult.UpdateDieRoll(RollResult, value, stat.Type);
                        BaseSingletonManager<UIManager>.Instance.EncounterResult.ShowEncounterResult(outcome, encounter);
                        // Effects are applied before the away-mission state is cleared, because
                        // CurrentOfficer effects act on AwayMissionOfficer.
                        ParseResults(outcome);
                        AwayMissionActive = false;
                        AwayMissionOfficer = null;
                    }
                    return;
                }
            }
            
        }

        /// <summary>
        /// Applies an outcome's effect string: entries are split on ';' and each one changes a
        /// single target.
        /// </summary>
        public void ParseResults(StatOutcomes outcome)
        {
            string effect = outcome.Effects;
            Debug.Log(effect);
            string[] effects = effect.Split(';');
            foreach (string e in effects)
            {
                // Takes the first run of digits in the entry; with none, TryParse leaves change at
                // 0.
                string val = Regex.Match(e, @"\d+").Value;
                int change;
                int.TryParse(val, out change);
                // A '-' anywhere in the entry makes the amount negative, so "Food -5" gives -5
                // food.
                if (e.Contains("-"))
                {
                    change *= -1;
                }

                // Targets are tested in this order and the first keyword found, ignoring case,
                // decides where the change goes.
                if (Regex.Match(e, "Food", RegexOptions.IgnoreCase).Success)
                {
                    Debug.Log("Food Change: " + change);
                    BaseSingletonManager<PlayerManager>.Instance.UpdateFood(change);
                }
                else if (Regex.Match(e, "Crew", RegexOptions.IgnoreCase).Success)
                {
                    Debug.Log("Crew Change: " + change);
                    BaseSingletonManager<PlayerManager>.Instance.UpdateCrew(0);
                    BaseSingletonManager<PlayerManager>.Instance.UpdateCrew(change);
                }
                else if (Regex.Match(e, "Fuel", RegexOptions.IgnoreCase).Success)
                {
                    Debug.Log("Fuel Change: " + change);
                    BaseSingletonManager<PlayerManager>.Instance.UpdateFuel(change);
                }
                else if (Regex.Match(e, "Hull", RegexOptions.IgnoreCase).Success)
                {
                    Debug.Log("Hull Change: " + change);
                    BaseSingletonManager<PlayerManager>.Instance.UpdateHull(change);
                }
                else if (Regex.Match(e, "Ship", RegexOptions.IgnoreCase).Success)
                {
                    // Stat targets also name the stat, for example "Ship Attack +2" raises the
                    // ship's Attack by 2 through determineStat.
                    BaseSingletonManager<PlayerManager>.Instance.CurrentShip.UpdateCurrentStatValue(determineStat(e), change);
                }
                else if (Regex.Match(e, "Captain", RegexOptions.IgnoreCase).Success)
                {
                    BaseSingletonManager<PlayerManager>.Instance.CurrentCaptain.UpdateCurrentStatValue(determineStat(e), change);
                }
                else if (Regex.Match(e, "Officer1", RegexOptions.IgnoreCase).Success)
                {
                    // Officer1 to Officer3 map to positions 0 to 2 of the current officer list.
                    BaseSingletonManager<PlayerManager>.Instance.CurrentOfficers[0].UpdateCurrentStatValue(determineStat(e), change);
                }
                else if (Regex.Match(e, "Officer2", RegexOptions.IgnoreCase).Success)
                {
                    BaseSingletonManager<PlayerManager>.Instance.CurrentOfficers[1].UpdateCurrentStatValue(determineStat(e), change);
                }
                else if (Regex.Match(e, "Officer3", RegexOptions.IgnoreCase).Success)
                {
                    BaseSingletonManager<PlayerManager>.Instance.CurrentOfficers[2].UpdateCurrentStatValue(determineStat(e), change);
                }
                else if (Regex.Match(e, "CurrentOfficer", RegexOptions.IgnoreCase).Success)
                {
                    Debug.Log("Updating " + AwayMissionOfficer.Name);
                    AwayMissionOfficer.UpdateCurrentStatValue(determineStat(e), change);
                }
                else if (Regex.Match(e, "RandomOfficer", RegexOptions.IgnoreCase).Success)
                {
                    // The integer Range excludes its upper bound, so idx is a valid position in
                    // the officer list.
                    int idx = UnityEngine.Random.Range(0, BaseSingletonManager<PlayerManager>.Instance.CurrentOfficers.Count);
                    BaseSingletonManager<PlayerManager>.Instance.CurrentOfficers[idx].UpdateCurrentStatValue(determineStat(e), change);
                }
                else if (Regex.Match(e, "AllOfficers", RegexOptions.IgnoreCase).Success)
                {
                    foreach (var officer in BaseSingletonManager<PlayerManager>.Instance.CurrentOfficers)
                    {
                        officer.UpdateCurrentStatValue(determineStat(e), change);
                    }
                }
                else if (Regex.Match(e, "AllPeople", RegexOptions.IgnoreCase).Success)
                {
                    foreach (var officer in BaseSingletonManager<PlayerManager>.Instance.CurrentOfficers)
                    {
                        officer.UpdateCurrentStatValue(determineStat(e), change);
                    }
                    BaseSingletonManager<PlayerManager>.Instance.CurrentCaptain.UpdateCurrentStatValue(determineStat(e), change);
                }
                else
                {
                    Debug.Log("No changes being made.");
                }
            }           
        }

        /// <summary>
        /// Maps an effect entry to a stat by keyword, ignoring case; the first of Attack, Defense,
        /// Science, Diplomacy and Luck found wins, otherwise None.
        /// </summary>
        private StatType determineStat(string input)
        {
            if (Regex.Match(input, "Attack", RegexOptions.IgnoreCase).Success)
                return StatType.Attack ;
            else if (Regex.Match(input, "Defense", RegexOptions.IgnoreCase).Success)
                return StatType.Defense;
            else if (Regex.Match(input, "Science", RegexOptions.IgnoreCase).Success)
                return StatType.Science;
            else if (Regex.Match(input, "Diplomacy", RegexOptions.IgnoreCase).Success)
                return StatType.Diplomacy;
            else if (Regex.Match(input, "Luck", RegexOptions.IgnoreCase).Success)
                return StatType.Luck;
            else
                return StatType.None;
        }

        /// <summary>
        /// Hide callback of the encounter result panel; it does nothing once the game is over.
        /// </summary>
        public void OnEncounterFinished()
        {
            if (GameManager.Instance.GameOver)
                return;
            Debug.Log("On Encounter finished, Current Encounter " + _currentEncounter);
            if (_currentEncounter >= _rolledEncounters.Count)
            {
                BaseSingletonManager<UIManager>.Instance.MainMenu.UpdateHUD();
                EvaluateEndMission();
            }
            else
            {
                // More encounters remain, so the game goes back to travel before the next one.
                GameManager.Instance.FSM.Request(GameManager.GameState.Traveling);
            }
        }
        /// <summary>
        /// IDs of the chosen crew in their current order, used to fill the away-mission picker.
        /// </summary>
        private List<SerializableLong> GetCurrentOfficers()
        {
            
            List <SerializableLong> _currentOfficers = new List<SerializableLong>();
            foreach(var officer in BaseSingletonManager<PlayerManager>.Instance.CurrentOfficers)
            {
                Debug.Log(officer.Name + officer.ID);
                _currentOfficers.Add(officer.ID);
            }
            return _currentOfficers;
        }

        /// <summary>
        /// The reason is not used; stopping coroutines halts any travel leg before the mission is
        /// scored.
        /// </summary>
        private void OnGameOver(string reason)
        {
            Debug.Log("Game Over!!!!!!!");
            StopAllCoroutines();

            BaseSingletonManager<UIManager>.Instance.MainMenu.UpdateHUD();
            EvaluateEndMission();
        }

        /// <summary>
        /// Returns the encounter list, index, mission and tick position to their starting values
        /// for a new game.
        /// </summary>
        public void Reset()
        {
            _rolledEncounters.Clear();
            _currentEncounter = 0;
            _currentMission = null;
            _currentTickSequenceIndex = 0;
        }

        /// <summary>
        /// Picks numberItems officer IDs at random, re-rolling an index already taken up to
        /// _maxTries times; a null item is logged and skipped, so the list can be shorter than
        /// requested.
        /// </summary>
        private List<SerializableLong> GetRandomOfficers(int numberItems, OfficerInventory inventory)
        {
            List<SerializableLong> items = new List<SerializableLong>();
            List<int> idxs = new List<int>();
            int tries = 0;
            int idx;
            for (int i = 0; i < numberItems; i++)
            {
                idx = UnityEngine.Random.Range(0, inventory.MasterListCount());
                tries = 0;
                while (idxs.Contains(idx) && tries < _maxTries)
                {
                    idx = UnityEngine.Random.Range(0, inventory.MasterListCount());
                    tries++;
                }
                if (inventory.GetItem(idx) != null)
                {
                    items.Add(inventory.GetItem(idx).ID);
                    idxs.Add(idx);
                }
                else
                {

                    Debug.LogWarning("Error getting the item of index " + idx); continue;
                }
            }
            return items;
        }

        /// <summary>
        /// Same draw as the other pickers, except that only root encounters are kept.
        /// </summary>
        private List<SerializableLong> GetRandomEncounters(int numberItems, EncounterInventory inventory)
        {
            List<SerializableLong> items = new List<SerializableLong>();
            List<int> idxs = new List<int>();
            int tries = 0;
            int idx;
            for (int i = 0; i < numberItems; i++)
            {
                idx = UnityEngine.Random.Range(0, inventory.MasterListCount());
                tries = 0;
                while (idxs.Contains(idx) && tries < _maxTries)
                {
                    idx = UnityEngine.Random.Range(0, inventory.MasterListCount());
                    tries++;
                }
                Encounter encounter = inventory.GetItem(idx);
                if (encounter != null)
                {
                    // A non-root draw still uses up one of the numberItems passes and is not
                    // recorded, so 12 requested with 3 non-root draws gives 9 encounters.
                    if (encounter.IsRoot)
                    {
                        items.Add(inventory.GetItem(idx).ID);
                        idxs.Add(idx);
                    } else
                    {
                        // if not root then skip it
                        continue;
                    }
                }
                else
                {

                    Debug.LogWarning("Error getting the item of index " + idx); continue;
                }
            }
            return items;
        }

        /// <summary>
        /// Same random draw as GetRandomOfficers, over the ship inventory.
        /// </summary>
        private List<SerializableLong> GetRandomShips(int numberItems, ShipInventory inventory)
        {
            List<SerializableLong> items = new List<SerializableLong>();
            List<int> idxs = new List<int>();
            int tries = 0;
            int idx;
            for(int i = 0; i < numberItems; i++)
            {
                idx = UnityEngine.Random.Range(0, inventory.MasterListCount());
                tries = 0;
                while (idxs.Contains(idx) && tries < _maxTries)
                {
                    idx = UnityEngine.Random.Range(0, inventory.MasterListCount());
                    tries++;
                }
                if (inventory.GetItem(idx) != null)
                {
                    items.Add(inventory.GetItem(idx).ID);
                    idxs.Add(idx);
                }
                else
                {

                    Debug.LogWarning("Error getting the item of index " + idx); continue;
                }

            }

            return items;
        }

        /// <summary>
        /// Same random draw as GetRandomOfficers, over the captain inventory.
        /// </summary>
        private List<SerializableLong> GetRandomCaptains(int numberItems, CaptainInventory inventory)
        {
            List<SerializableLong> items = new List<SerializableLong>();
            List<int> idxs = new List<int>();
            int tries = 0;
            int idx;
            for (int i = 0; i < numberItems; i++)
            {
                idx = UnityEngine.Random.Range(0, inventory.MasterListCount());
                tries = 0;
                while (idxs.Contains(idx) && tries < _maxTries)
                {
                    idx = UnityEngine.Random.Range(0, inventory.MasterListCount());
                    tries++;
                }
                if (inventory.GetItem(idx) != null)
                {
                    items.Add(inventory.GetItem(idx).ID);
                    idxs.Add(idx);
                }
                else
                {

                    Debug.LogWarning("Error getting the item of index " + idx); continue;
                }

            }

            return items;
        }

        /// <summary>
        /// Same random draw as GetRandomOfficers, over the mission inventory.
        /// </summary>
        private List<SerializableLong> GetRandomMissions(int numberItems, MissionInventory inventory)
        {
            List<SerializableLong> items = new List<SerializableLong>();
            List<int> idxs = new List<int>();
            int tries = 0;
            int idx;
            for (int i = 0; i < numberItems; i++)
            {
                idx = UnityEngine.Random.Range(0, inventory.MasterListCount());
                tries = 0;
                while (idxs.Contains(idx) && tries < _maxTries)
                {
                    idx = UnityEngine.Random.Range(0, inventory.MasterListCount());
                    tries++;
                }
                if (inventory.GetItem(idx) != null)
                {
                    items.Add(inventory.GetItem(idx).ID);
                    idxs.Add(idx);
                }
                else
                {

                    Debug.LogWarning("Error getting the item of index " + idx); continue;
                }
                
            }

            return items;
        }

    }
}
