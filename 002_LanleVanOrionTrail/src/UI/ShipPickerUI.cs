/*
 * Fills the ship picker's cards from a list of ship ids and records the pressed ship as the
 * player's current ship before closing.
 */
using System;
using System.Collections.Generic;

using LanleVan.Framework;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Utility;

using LanleVan.OrionTrail.Inventory;
using LanleVan.OrionTrail.Game;

namespace LanleVan.OrionTrail.UI
{
	public class ShipPickerUI : Menu 
	{
		private List<ShipCard> ShipCardList;
		
		// Use this for initialization
		public void Start () 
		{
			this.PopulateCardList();
		}

		public void SetShipPicker(List<SerializableLong> ids)
		{
			if(ShipCardList == null)
				this.PopulateCardList();
			
			Ship ship;
			
			// Stops at the first card past the end of ids; unlike the captain picker it does not
			// reactivate cards first.
			for(int i = 0; i < ShipCardList.Count; i++)
			{
				if(i < ids.Count)
				{
					ship = InventoryManager.Instance.Ships.GetItem(ids[i]);
					ShipCardList[i].SetData(ship,OnButtonClicked);
				}
				else
				{
					return;
				}
			}
		}
		
		private void PopulateCardList()
		{
			ShipCard[] cards = this.GetComponentsInChildren<ShipCard>(true);
			ShipCardList = new List<ShipCard>(cards);
		}
		
		public override void OnButtonClicked(OTButton button)
		{
			
		}
		
		/// <summary>
		/// Reached through the callback each card gets in SetShipPicker.
		/// </summary>
		public void OnButtonClicked(Ship ship)
		{
			UnityEngine.Debug.Log("Ship Selected: " + ship.name);
			
			PlayerManager.Instance.SetCurrentShip(ship.ID);
			this.Hide();
		}
	}
}
