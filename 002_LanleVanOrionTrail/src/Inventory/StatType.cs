/*
 * Serializable stat kinds stored in CrewStats entries, plus None.
 */
using System;

namespace LanleVan.OrionTrail.Inventory {
    [Serializable]
    public enum StatType
    {
        Attack, Defense, Diplomacy, Luck, Science, None
    }
}
