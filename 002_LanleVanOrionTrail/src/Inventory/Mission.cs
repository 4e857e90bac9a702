/*
 * Describes a mission as a list of goals, each with a type, its outcomes and a multiplier, and
 * maps goal names to MissionGoalType.
 */
using UnityEngine;
using System.Collections.Generic;
using LanleVan.OrionTrail.Game;
using LanleVan.OrionTrail.UI;
using LanleVan.OrionTrail.Sound;

namespace LanleVan.OrionTrail.Inventory 
{
    public class Mission : InventoryItem
    {
        public List<MissionGoals> Goals;
        public string EndOfMissionDescription;

        public MissionSoundCollection MissionSoundCollection;
        private Dictionary<MissionGoalType, MissionGoals> _goalForType;
        
        /// <summary>
        /// Builds the type lookup from Goals on the first call only, so later changes to Goals are
        /// not seen. When two goals share a type, the last one wins. A type with no goal throws
        /// KeyNotFoundException.
        /// </summary>
        public int MultiplierForGoal(MissionGoalType goalType) {

            if(_goalForType == null) {
                _goalForType = new Dictionary<MissionGoalType, MissionGoals>();
                foreach(var goal in Goals) {
                    _goalForType[goal.type] = goal;
                }
            }
            
            return _goalForType[goalType].Multiplier;
            
        }
    }

    [System.Serializable]
    public class MissionGoals
    {
        public MissionGoalType type;
        public List<Outcome> outcomes;
        public int Multiplier = 1;

        /// <summary>
        /// Uses a case-sensitive exact match on the same names PlayerManager passes as lose
        /// reasons. Any other string gives None, and a null string throws NullReferenceException.
        /// </summary>
        public static MissionGoalType GetMissionGoalTypeFromString(string goal)
        {
            if (goal.Equals("Fuel"))
                return MissionGoalType.Fuel;
            else if (goal.Equals("Food"))
                return MissionGoalType.Food;
            else if (goal.Equals("Crew"))
                return MissionGoalType.Crew;
            else if (goal.Equals("Hull"))
                return MissionGoalType.Hull;

            return MissionGoalType.None;
        }
    }
}
