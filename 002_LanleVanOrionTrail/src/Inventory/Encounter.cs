/*
 * Defines encounter data and the helpers that fill it from text. An Encounter carries per-stat
 * checks, flags, a result image and a start sound. Each EncounterStats names its stat and icon and
 * lists StatOutcomes, which are numeric ranges with descriptions, effects and an optional next
 * step. The static and instance helpers turn labels such as a stat name, a starred primary marker
 * or a range like "3-5" or "6+" into these fields.
 */
using System.Collections.Generic;
using LanleVan.Framework.Utility;
using UnityEngine;

namespace LanleVan.OrionTrail.Inventory {
    
    public class Encounter : InventoryItem {

        public List<EncounterStats> EncounterStatsList;
        
        public bool IsAwayMission = false;
        public bool IsPrimaryStatsChecks = true; 
        public bool IsDiscoveryEvent = false;
        public bool IsOptInEncounter = false;
        public bool IsSafeHeaven = false;
        public bool IsRoot = false;

        public Sprite ResultEncounterImage;
        
        public AudioClip EncounterStartSfx;
    }
    
    [System.Serializable]
    public class EncounterStats {
        public StatType Type;
        public string Description;
        public string Icon;
        public List<StatOutcomes> Outcomes;
        public bool Primary = false;

        /// <summary>
        /// Any "*" anywhere in the text marks this check primary; text without one leaves the flag
        /// as it was rather than resetting it to false.
        /// </summary>
        public void PrimaryCheck(string str) {
            if (str.Contains("*")) {
                Debug.Log("Marking " + str + " as primary.");
                Primary = true;
            }
        }

        /// <summary>
        /// Matching is a case-sensitive substring test in a fixed order, so the first hit wins:
        /// "Attack and Defense" yields Defense. Text naming none of the five gives None.
        /// </summary>
        public static StatType GetStatTypeFromString(string stat) {
            if (stat.Contains("Diplomacy")) return StatType.Diplomacy;
            if (stat.Contains("Defense")) return StatType.Defense;
            if (stat.Contains("Attack")) return StatType.Attack;
            if (stat.Contains("Science")) return StatType.Science;
            if (stat.Contains("Luck")) return StatType.Luck;

            return StatType.None;
        }
    }

    [System.Serializable]
    public class Outcome {
        public int MinValue;
        public int MaxValue;

        public string Description;
        public string Effects;

        /// <summary>
        /// Both ends are inclusive: with 3 and 5, the numbers 3, 4 and 5 are all in range.
        /// </summary>
        public bool InRange(int number) {
            return number >= MinValue && number <= MaxValue;
        }

        /// <summary>
        /// "3-5" gives 3 and 5. "6+" cuts the text at the "+" and gives 6 up to int.MaxValue. Text
        /// with neither sign logs a warning and accepts 0 up to int.MaxValue. Only the first two
        /// dash-separated parts are read, and a part that isn't an integer makes Convert.ToInt32
        /// throw.
        /// </summary>
        public void GetMinMaxValueFromString(string value) {
            if (value.Contains("-")) {
                char[] split_char = {'-'};
                var values = value.Split(split_char);
                MinValue = System.Convert.ToInt32(values[0]);
                MaxValue = System.Convert.ToInt32(values[1]);
            }
            else {
                var index = value.IndexOf("+");
                if (index < 0)
                {
                    Debug.LogWarning("Invalid range " + value);
                    MinValue = 0;
                    MaxValue = int.MaxValue;
                }
                else
                {
                    value = value.Remove(index);
                    MinValue = System.Convert.ToInt32(value);
                    MaxValue = int.MaxValue;
                }
            }
        }
    }

    [System.Serializable]
    public class StatOutcomes : Outcome {
        public bool hasBranch;
        public SerializableLong NextStep;
        public string ResultDescription;
    }

    [System.Serializable]
    public class CrewStats {
        
        public StatType type;
        public int value;
        
    }
}
