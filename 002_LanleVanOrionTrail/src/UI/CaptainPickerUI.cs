/*
 * Fills the captain picker's cards from a list of captain ids and, once one is pressed, hides the
 * rest and closes itself through the card's callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LanleVan.Framework;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Utility;

using Random = UnityEngine.Random;
using LanleVan.OrionTrail.Inventory;
using LanleVan.OrionTrail.Game;

namespace LanleVan.OrionTrail.UI
{
	public class CaptainPickerUI : Menu 
	{
		private List<OfficerCard> CaptainsCardList;
		
		public AnimationClip[] selectedAnimation;
		public AnimationClip notSelectedAnimation;
		
		// Use this for initialization
		public void Start () 
		{
			this.PopulateCardList();
		}

		public void SetCaptainPicker(List<SerializableLong> ids)
		{
			// Start may not have run yet on the first call, so the list is built here on demand.
			if (CaptainsCardList == null)
			{
				this.PopulateCardList();
			}
			
			// Reactivates every card first, undoing any HideCards from an earlier selection.
			foreach(OfficerCard card in CaptainsCardList)
			{
				card.gameObject.SetActive(true);
			}
			
			Captain captain;
			
			// Fills cards in order until ids run out; with four cards and two ids, cards 0 and 1
			// get data and the loop stops at i = 2.
			for(int i = 0; i < CaptainsCardList.Count; i++)
			{
				if(i < ids.Count)
				{
					captain = InventoryManager.Instance.Captains.GetItem(ids[i]);
					CaptainsCardList[i].SetData(captain,OnButtonClicked);
				}
				else
				{
					break;
				}
			}
		}
		
		private void PopulateCardList()
		{
			// Includes inactive children, so cards hidden by HideCards are still collected;
			// PlayDataSfx sends each card's press down OfficerCard's captain-selection path.
			OfficerCard[] cards = this.GetComponentsInChildren<OfficerCard>(true);
			CaptainsCardList = new List<OfficerCard>(cards);
			
			foreach(OfficerCard card in cards)
			{
				card.PlayDataSfx = true;
			}
		}
		
		public override void OnButtonClicked(OTButton button)
		{
			
		}
		
		public void OnButtonClicked(Officer officer)
		{
			UnityEngine.Debug.Log("Captain Selected: " + officer.name);
			this.Hide();
		}
		
		public void Reset()
		{
			
		}
	
		public void HideCards(SerializableLong notHideID)
		{
			foreach (OfficerCard card in CaptainsCardList)
			{
				if (card._data.ID != notHideID)
					card.gameObject.SetActive(false);
			}
		}
	}
}
