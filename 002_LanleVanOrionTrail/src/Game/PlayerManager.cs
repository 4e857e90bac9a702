/*
 * Holds one run's player state: the chosen captain, ship and officers, the food/fuel/crew pool and
 * the ship's hull. Captains, ships and officers are looked up by id in InventoryManager, reset,
 * then kept, and each stat query sums ship, captain and officer values when it is called.
 * UpdateFuel, UpdateCrew and UpdateHull add a delta and clamp it between zero and the ship's cap.
 * Each sends a "GameOver" message when its resource runs out outside the Encounter state. Inside
 * an encounter, running out only clamps; CheckLoseConditions records the reason, and the next call
 * to one of those three methods ends the game with it. Initialize must run before Reset or the
 * officer, stat and resource methods, because it creates the collections they use.
 */
using System.Collections.Generic;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Messenger;
using LanleVan.Framework.Utility;
using LanleVan.OrionTrail.Inventory;
using UnityEngine;

namespace LanleVan.OrionTrail.Game
{
    /// <summary>
    /// IsReady is set only at the end of Initialize, after the officer list, stat table and
    /// resource pool exist.
    /// </summary>
    public class PlayerManager : BaseSingletonManager<PlayerManager>
    {
        /// <summary>
        /// Per-stat upper limits that BaseCard uses as each stat bar's cap count. They are static,
        /// so one value is shared by every card.
        /// </summary>
        public static int AttackCap = 20;
        public static int DefenseCap = 20;
        public static int DiplomacyCap = 20;
        public static int LuckCap = 20;
        public static int ScienceCap = 20;

        /// <summary>
        /// Holds the last score GetCurrentValue computed for each stat. All five entries start at 0
        /// and return to 0 on ResetStats or Reset.
        /// </summary>
        private Dictionary<StatType, int> CurrentStats;
        /// <summary>
        /// Lose reason recorded by CheckLoseConditions. While it is set, ShouldLoseNow returns true
        /// for any value, and LoseReason clears it once it has been used.
        /// </summary>
        private string DelayedGameOver = null;

        private ConsumableResouces _resources;
        public ConsumableResouces Resources
        {
            get
            {
                return _resources;
            }
            private set
            {
                _resources = value;
            }
        }


        private Captain _currentCaptain;
        public Captain CurrentCaptain
        {
            get
            {
                return _currentCaptain;
            }
            private set
            {
                _currentCaptain = value;
            }
        }


        private Ship _currentShip;
        public Ship CurrentShip
        {
            get
            {
                return _currentShip;
            }
            private set
            {
                _currentShip = value;
            }
        }


        private List<Officer> _currentOfficers;
        public List<Officer> CurrentOfficers
        {
            get
            {
                return _currentOfficers;
            }
            private set
            {
                _currentOfficers = value;
            }
        }

        public override void Initialize ()
        {
            base.Initialize ();	

            CurrentOfficers = new List<Officer>();

            CurrentStats = new Dictionary<StatType, int> { { StatType.Attack, 0 },
                                                           { StatType.Defense,0 },
                                                           { StatType.Diplomacy,0 },
                                                           { StatType.Luck,0 },
                                                           { StatType.Science,0 } };
            Resources = new ConsumableResouces();

            IsReady = true;
        }

        public void ResetStats()
        {
            // The keys are copied into a list first, so the dictionary is never written while its
            // own key collection is being enumerated.
            foreach(StatType key in new List<StatType>(CurrentStats.Keys))
            {
                CurrentStats[key] = 0;
            }
        }

        /// <summary>
        /// An unknown id logs a warning and adds nothing. A valid officer is reset before it joins
        /// the list.
        /// </summary>
        public void AddOfficer(SerializableLong crewID)
        {
            Officer o = InventoryManager.Instance.Officers.GetItem(crewID);

            if(o == null) {
                Debug.LogWarning("officer is not valid " + crewID);
                return;
            }
            o.Reset();
            
            CurrentOfficers.Add(o);
        }

        public void RemoveOfficer(SerializableLong crewID)
        {
            // Removes the first list entry equal to the looked-up officer; if nothing matches, the
            // list is left unchanged.
            CurrentOfficers.Remove(InventoryManager.Instance.Officers.GetItem(crewID));
        }

        /// <summary>
        /// Ends the run's state: captain and ship become null, officers and resources are emptied,
        /// and all stat scores go back to 0.
        /// </summary>
        public void Reset()
        {
            CurrentCaptain = null;
            CurrentOfficers.Clear ();
            CurrentShip = null;
            Resources.Reset ();

            CurrentStats = new Dictionary<StatType, int> { { StatType.Attack, 0 },
                                                           { StatType.Defense,0 },
                                                           { StatType.Diplomacy,0 },
                                                           { StatType.Luck,0 },
                                                           { StatType.Science,0 } };
        }

        public void SetCurrentCaptain(SerializableLong id)
        {
            // The lookup result is stored even when it is null, which leaves no captain. Only a
            // found captain is reset.
            CurrentCaptain = InventoryManager.Instance.Captains.GetItem(id);
            if(CurrentCaptain == null) {
                Debug.LogWarning("Captain is not valid " + id);
                return;
            }
            CurrentCaptain.Reset ();
        }

        public void SetCurrentShip(SerializableLong id)
        {
            // The ship must be assigned before the resource updates, because UpdateFood and
            // UpdateCrew return early when there is no ship, and all three updates clamp to this
            // ship's caps.
            CurrentShip = InventoryManager.Instance.Ships.GetItem(id);
            if(CurrentShip == null)
            {
                Debug.LogWarning("Ship is not valid " + id);
                return;
            }
            
            // Starting values are added to whatever Resources already holds and then clamped.
            // After Reset the pool is 0, so StartingFuel 30 with FuelCap 25 leaves Fuel at 25.
            UpdateFood(CurrentShip.StartingFood);
            UpdateCrew(CurrentShip.StartingCrew);
            UpdateFuel(CurrentShip.StartingFuel);
            CurrentShip.Reset();
        }

        /// <summary>
        /// Like the other cap getters, this returns 0 when there is no ship instead of failing.
        /// </summary>
        public int GetCurrentHullCap()
        {
            return CurrentShip != null ? CurrentShip.HullCap : 0;
        }

        public int GetCurrentHull()
        {
            return CurrentShip != null ? CurrentShip.Hull : 0;
        }

        public int GetCurrentFoodCap()
        {
            // FoodCap is rounded up for display, so a cap of 12.3 reports 13.
            return CurrentShip != null ? Mathf.CeilToInt(CurrentShip.FoodCap) : 0;
        }

        public int GetCurrentCrewCap()
        {
            return CurrentShip != null ? CurrentShip.CrewCap : 0;
        }
        
        public int GetCurrentFuelCap()
        {
            return CurrentShip != null ? CurrentShip.FuelCap : 0;
        }

        /// <summary>
        /// Each GetCurrentValue call also refreshes its entry in CurrentStats.
        /// </summary>
        public int GetCombinedStatScore()
        {
            int value = 0;
            value += GetCurrentValue(StatType.Attack);
            value += GetCurrentValue(StatType.Defense);
            value += GetCurrentValue(StatType.Diplomacy);
            value += GetCurrentValue(StatType.Luck);
            value += GetCurrentValue(StatType.Science);
            return value;
        }

        /// <summary>
        /// StatType.None scores 0 and is not stored. For any other type, the ship, the captain and
        /// every officer each add their value, and a missing ship or captain counts 0. For example,
        /// ship 3, captain 2 and officers 1 and 4 give 10, which is also written to CurrentStats.
        /// </summary>
        public int GetCurrentValue(StatType type) 
        {
            if(type == StatType.None)
                return 0;

            int shipValue = CurrentShip != null ? CurrentShip.GetStatValue(type) : 0;
            int captValue = CurrentCaptain != null ? CurrentCaptain.GetStatValue(type) : 0;
            
            int crewValue = 0;
            foreach(Officer o in CurrentOfficers)
            {
                crewValue += o.GetStatValue(type);
            }
            
            int score = shipValue + captValue + crewValue;
            CurrentStats[type] = score;
            return score;
        }


        /// <summary>
        /// Gives the ship's share of GetCurrentValue on its own.
        /// </summary>
        public int GetShipContribution(StatType type)
        {
            if(type == StatType.None)
                return 0;

            return CurrentShip != null ? CurrentShip.GetStatValue(type) : 0;
        }

        /// <summary>
        /// Gives the captain-plus-officers share. Added to GetShipContribution for the same type,
        /// it equals GetCurrentValue.
        /// </summary>
        public int GetCrewContribution(StatType type)
        {
            if(type == StatType.None)
                return 0;

            int captValue = CurrentCaptain != null ? CurrentCaptain.GetStatValue(type) : 0;
            
            int crewValue = 0;
            foreach(Officer o in CurrentOfficers)
            {
                crewValue += o.GetStatValue(type);
            }

            return captValue + crewValue;
        }


        /// <summary>
        /// The order of checks matters. The game-over check runs first, then a result at or below 0
        /// clamps to 0, then a result above FuelCap clamps to the cap. Only an in-range decrease
        /// plays the animation. For example, fuel 5 and val -8 outside an encounter send GameOver
        /// and leave fuel at 0. When a pending reason triggers the message while newValue is still
        /// positive, execution carries on and stores newValue.
        /// </summary>
        public void UpdateFuel(int val)
        {
            int newValue = Resources.Fuel + val;
            if(ShouldLoseNow(newValue))
            {
                Debug.Log("Uh oh! Out of fuel. State: " + GameManager.Instance.FSM.CurrentState);
                Resources.Fuel = 0;
                Messenger.Send<string>("GameOver", LoseReason("Fuel"));
            }

            if(newValue <= 0)
            {
                Resources.Fuel = 0;
                return;
            }
            
            if(newValue > CurrentShip.FuelCap)
            { 
                Resources.Fuel = (CurrentShip != null ) ? CurrentShip.FuelCap : 0;
                return;
            }
            
            Resources.Fuel = newValue;
            if (val < 0) UIManager.Instance.MainMenu.ResourceComsuption.PlayLoseFuelAnimation();
        }
        
        /// <summary>
        /// Crew is a float, so fractions are kept both in the cap comparison and in the stored
        /// value.
        /// </summary>
        public void UpdateCrew(float val)
        {
            Debug.Log("-----------------> updating crew with: " + val);
            if(CurrentShip == null) return;

            var newValue = Resources.Crew + val;
            
            // Unlike UpdateFuel, this branch returns at once. Inside an encounter, a drop to 0
            // only clamps, and the loss is left for CheckLoseConditions to record.
            if(ShouldLoseNow(newValue))
            {
                Debug.Log ("Uh oh. Out of crew. State: " + GameManager.Instance.FSM.CurrentState);
                Resources.Crew = 0;
                Messenger.Send<string>("GameOver", LoseReason("Crew"));
                return;
            }
            else if(newValue <= 0)
            {
                Resources.Crew = 0;
                return;
            }

            if(newValue > CurrentShip.CrewCap)
            {
                Resources.Crew = CurrentShip.CrewCap;
                return;
            }

            Resources.Crew = newValue;
            
            if (val < 0) UIManager.Instance.MainMenu.ResourceComsuption.PlayLoseCrewAnimation();
        }

        /// <summary>
        /// Never sends GameOver itself. A shortfall empties the food and passes the whole negative
        /// delta to UpdateCrew, truncated toward zero: food 3 and val -5.5 give food 0 and
        /// UpdateCrew(-5). Reaching exactly 0 is not a shortfall; it takes the normal branch and
        /// plays the animation.
        /// </summary>
        public void UpdateFood(float val)
        {
            if(CurrentShip == null) return;

            var newValue = Resources.Food + val;
            if(newValue < 0)
            {
                Debug.Log (string.Format("Uh oh. Out of food. Will lose {0} crew",val));
                Resources.Food = 0;
                
                if(val < 0)
                    UpdateCrew((int)val);
            }
            else if(newValue > CurrentShip.FoodCap)
            {
                Resources.Food = CurrentShip.FoodCap;
            }
            else
            {
                Resources.Food = newValue;                
                if(val < 0)
                    UIManager.Instance.MainMenu.ResourceComsuption.PlayLoseFoodAnimation();
            }
        }
        
        /// <summary>
        /// Hull is stored on the ship itself, not in Resources. The method uses the same check
        /// order as UpdateCrew but plays no animation.
        /// </summary>
        public void UpdateHull(int val)
        {
            if(CurrentShip == null) return;

            var newValue = CurrentShip.Hull + val;
            if(ShouldLoseNow(newValue))
            {
                Debug.Log("Uh oh. Out of hull. We're dead. State: " + GameManager.Instance.FSM.CurrentState);
                CurrentShip.Hull = 0;
                Messenger.Send<string>("GameOver", LoseReason("Hull"));
                return;
            }
            else if(newValue <= 0)
            {
                CurrentShip.Hull = 0;
                return;
            }

            if(newValue > CurrentShip.HullCap)
            {
                CurrentShip.Hull = CurrentShip.HullCap;
                return;
            }

            CurrentShip.Hull = newValue;
        }

        /// <summary>
        /// Resources are checked in a fixed order, so only the first empty one is recorded: with
        /// food 0 and hull 0, the reason is "Food". Nothing is sent here. If every resource is
        /// positive, any reason recorded earlier is kept.
        /// </summary>
        public void CheckLoseConditions()
        { 
            Debug.Log (string.Format("----> Lose conditions. Food: {0}, Fuel: {1}, Hull: {2}",Resources.Food, Resources.Fuel, CurrentShip.Hull));
            if (Resources.Food <= 0)
            {
                DelayedGameOver = "Food";
            }
            else if (Resources.Fuel <= 0)
            {
                DelayedGameOver = "Fuel";
            }
            else if (Resources.Crew <= 0)
            {
                DelayedGameOver = "Crew";
            }
            else if (CurrentShip.Hull <= 0)
            {
                DelayedGameOver = "Hull";
            }
        }

        #region Lose conditions helper methods

        /// <summary>
        /// Returns true for any value while a reason is pending. Otherwise it is true only when the
        /// value is at or below 0 and the game is not in Encounter.
        /// </summary>
        private bool ShouldLoseNow(float newValue)
        {
            return DelayedGameOver != null || (newValue <= 0 && GameManager.Instance.FSM.CurrentState != GameManager.GameState.Encounter);
        }
        
        /// <summary>
        /// A pending reason takes precedence over the caller's. Reading it also clears it, so each
        /// recorded reason is sent only once.
        /// </summary>
        private string LoseReason(string reason)
        {
            string r = DelayedGameOver != null ? DelayedGameOver : reason;
            DelayedGameOver = null;
            return r;
        }
        #endregion
    }

    /// <summary>
    /// Serializable record of the five stat values; Reset sets every one of them to 0.
    /// </summary>
    [System.Serializable]
    public class Stats
    {
        public int Attack;
        public int Defense;
        public int Science;
        public int Luck;
        public int Diplomacy;
    
        public void Reset()
        {
            Attack = 0;
            Defense = 0;
            Science = 0;
            Luck = 0;
            Diplomacy = 0;
        }
    }

    /// <summary>
    /// Serializable pool that PlayerManager updates. Food and Crew are floats, while Fuel is an
    /// int.
    /// </summary>
    [System.Serializable]
    public class ConsumableResouces
    {
        public float Food;       
        public int Fuel;
        public float Crew; 
        
        public void Reset()
        {
            Food = 0;       
            Fuel = 0;
            Crew = 0; 
        }
    }
}
