/*
 * Holds a ship's starting resources, caps and per-stat values, keeping an original stat list and a
 * working copy. AddOriginalValue and AddCurrentValue append entries and create the list on first
 * use. Reset restores Hull and rebuilds CurrentStats from OriginalStats, so it must run after the
 * originals are filled and before stats are read or updated. UpdateCurrentStatValue reads the
 * current value through GetStatValue and clamps the new total to 0..TotalStatCap.
 */
using UnityEngine;
using System.Collections.Generic;
using LanleVan.OrionTrail.Game;

namespace LanleVan.OrionTrail.Inventory {
	public class Ship : InventoryItem {
		public static int StatCap = 8;
		public int StartingStatCap = 3;
		public int TotalStatCap = 6;

		public float StartingFood;
		public float FoodCap;
		public int StartingCrew;
		public int CrewCap;
		public int StartingFuel;
		public int FuelCap;
		public int EquipmentSockets;
		public int ConsumableSockets;
		public int StartingHull;
		public int Hull;
		public int HullCap;
		public List<CrewStats> OriginalStats = null;
		public List<CrewStats> CurrentStats = null;

		public void AddCurrentValue(StatType type, int value) {
			this.AddValue(ref this.CurrentStats, type, value);
		}

		public void AddOriginalValue(StatType type, int value) {
			this.AddValue(ref this.OriginalStats, type, value);
		}

		/// <summary>
		/// The list is passed by ref so that the null check can store a newly allocated list back
		/// into the caller's field.
		/// </summary>
		void AddValue(ref List<CrewStats> list, StatType type, int value) {
			CrewStats crewStats = new CrewStats();
			crewStats.type = type;
			crewStats.value = value;
			if (list == null)
				list = new List<CrewStats>();
			list.Add(crewStats);
		}

		public void UpdateCurrentStatValue(StatType type, int value) {
			Debug.Log("Updating Ship " + type + " with " + value);
			// Example: a current value of 5 plus 3 gives 8, which is stored as TotalStatCap 6;
			// adding -7 gives -2, which is stored as 0. A type missing from CurrentStats reads as
			// 0, and nothing is written.
			int val = this.GetStatValue(type) + value;
			foreach (CrewStats crewStat in CurrentStats) {
				if (crewStat.type == type) {
					if (val < 0) {
						crewStat.value = 0;
					} else if (val > TotalStatCap) {
						crewStat.value = TotalStatCap;
					} else {
						crewStat.value = val;
					}
					Debug.Log("New Value: " + crewStat.value);
				}
			}
		}

		void UpdateHull(int val) {
			int currentValue = Hull + val;
			// A total at or below zero pins Hull to 0 and sends a GameOver message.
			if (currentValue <= 0) {
				Debug.Log("Uh oh! Out of hull.");
				Hull = 0;
				LanleVan.Framework.Messenger.Messenger.Send<string>("GameOver", "Hull");
				return;
			} else if (currentValue > HullCap) {
				Hull = HullCap;
				return;
			} else {
				Hull += val;
				if (val < 0)
					UIManager.Instance.MainMenu.ResourceComsuption.PlayLoseFuelAnimation();
			}
		}

		public int GetStatValue(StatType type) {
			foreach (CrewStats crewStat in this.CurrentStats) {
				if (crewStat.type == type)
					return crewStat.value;
			}
			return 0;
		}

		public void Reset() {
			Hull = StartingHull;
			// Copies the entries too, so stat changes during a mission leave OriginalStats as they were.
			this.CurrentStats = this.OriginalStats.ConvertAll(s => new CrewStats { type = s.type, value = s.value });
		}
	}
}
