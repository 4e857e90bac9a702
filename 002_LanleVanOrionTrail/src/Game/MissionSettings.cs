/*
 * Configuration values for a mission: an integer tick sequence, seconds per travelling tick, and
 * per-tick fuel, food and crew consumption rates, held as public fields of a ConfigSettings
 * subclass.
 */
using LanleVan.Framework.Configuration;
using LanleVan.Framework.Managers;
using UnityEngine;

namespace LanleVan.OrionTrail.Game
{
    public class MissionSettings : ConfigSettings
    {
        public int[] TickSequence;  
        
        public float SecondsPerTravelingTicks;
        
        public int FuelComsuptionRatePerTick;
        public float BaseFoodComsuptionRatePerTick;
        public float PerCrewComsuptionRatePerTick;
        public int BaseCrewComsuptionRatePerTick;
        public float CrewPerCrewComsuptionRatePerTick;
    }
}
