/*
 * Fills a card's text fields from a Ship's starting fuel, food, crew and current hull, and
 * supplies stat values to the base card. Ship stats come from its current stats, crew contributes
 * nothing, and every stat's cap is the shared Ship.StatCap.
 */
using UnityEngine;
using UnityEngine.UI;
using LanleVan.OrionTrail.Inventory;
using Messenger = LanleVan.Framework.Messenger.Messenger;
using System;

namespace LanleVan.OrionTrail.UI {
	public class ShipCard : BaseCard<Ship> {
		public Text Fuel;
		public Text Food;
		public Text Crew;
		public Text Hull;

		public override void SetData(Ship ship, Action<Ship> Callback) {
			base.SetData(ship, Callback);
			this.Fuel.text = ship.StartingFuel.ToString();
			this.Food.text = ship.StartingFood.ToString();
			this.Crew.text = ship.StartingCrew.ToString();
			this.Hull.text = ship.Hull.ToString();
		}

		protected override int GetCrewContribution(StatType type) {
			return 0;
		}

		protected override int GetShipContribution(StatType type) {
			return this._data.GetStatValue(type);
		}

		protected override int GetCap(StatType type) {
			return Ship.StatCap;
		}
	}
}
