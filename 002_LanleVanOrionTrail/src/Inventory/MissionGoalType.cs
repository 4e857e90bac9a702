/*
 * Serializable set of mission goal kinds: four resources plus None.
 */
using System;

namespace LanleVan.OrionTrail.Inventory {
	[Serializable]
	public enum MissionGoalType { Food, Fuel, Crew, Hull, None}
}
