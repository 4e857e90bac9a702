using System.Collections.Generic;

namespace LanleVan.OrionTrail.Inventory
{
    public class Officer : InventoryItem
    {
        /// <summary>
        /// Playes starting stats. Captain has additional stat bonus.
        /// </summary>
        public List<CrewStats> OriginalStats;

        /// <summary>
        /// Used for modifying stat values temporarily or permenantly when the player
        /// unlocks a stat boosting skill/item.
        /// </summary>
        public List<CrewStats> CurrentStats;

        /// <summary>
        /// Base officers cap every stat at 3; subclasses may override.
        /// </summary>
        public virtual int StartingStatCap
        {
            get { return 3; }
        }

        public virtual int StatCap
        {
            get { return 3; }
        }

        public void AddCurrentValue(StatType type, int value)
        {
            AddValue(ref CurrentStats, type, value);
        }

        public void AddOriginalValue(StatType type, int value)
        {
            AddValue(ref OriginalStats, type, value);
        }

        /// <summary>
        /// Appends an entry without checking for an existing one of the same type; creates the list
        /// if it is null.
        /// </summary>
        private void AddValue(ref List<CrewStats> list, StatType type, int value)
        {
            CrewStats crewStats = new CrewStats();
            crewStats.type = type;
            crewStats.value = value;

            if (list == null)
                list = new List<CrewStats>();
            list.Add(crewStats);
        }

        /// <summary>
        /// Modifies the officer's stat value.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        public void UpdateCurrentStatValue(StatType type, int value)
        {
            UnityEngine.Debug.Log("Updating Officer / Captain " + type + " with " + value);
            // Value is a delta added to the current value; the result is clamped to 0..StatCap,
            // e.g. 2 + 5 with cap 3 gives 3.
            int newValue = GetStatValue(type) + value;
            UnityEngine.Debug.Log("New Value: " + newValue);
            // Only entries that already exist are changed; a stat with no entry stays missing, and
            // GetStatValue reports it as 0.
            foreach (CrewStats stat in CurrentStats)
            {
                if (stat.type == type)
                {
                    if (newValue < 0)
                        stat.value = 0;
                    else if (newValue > this.StatCap)
                        stat.value = StatCap;
                    else
                        stat.value = newValue;
                }
            }
        }

        /// <summary>
        /// Returns the current stats value.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public int GetStatValue(StatType type)
        {
            foreach (CrewStats stat in CurrentStats)
            {
                if (stat.type == type)
                    return stat.value;
            }
            return 0;
        }

        public void Reset()
        {
            // Copies the entries too, so stat changes during a mission leave OriginalStats as they were.
            CurrentStats = OriginalStats.ConvertAll(s => new CrewStats { type = s.type, value = s.value });
        }
    }
}
