/*
 * Fills the mission cards found under this menu with missions looked up by id, in order. When a
 * card reports a click, it tells the mission manager which mission was picked.
 */
using UnityEngine;
using LanleVan.OrionTrail.Game;
using LanleVan.OrionTrail.Inventory;
using System.Collections.Generic;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Utility;

namespace LanleVan.OrionTrail.UI
{
    public class MissionPickerUI : Menu
    {
        public List<MissionCard> MissionsCardList;

        public void Start()
        {
            PopulateCardList();
        }

        public void SetMissionPicker(List<SerializableLong> ids)
        {
            // SetMissionPicker can run before Start, so the card list is built here on demand.
            if (MissionsCardList == null)
                PopulateCardList();

            Mission mission;
            for (int i = 0; i < MissionsCardList.Count; i++)
            {
                // Cards beyond the id count keep whatever mission they showed before, and a
                // warning is logged for each one.
                if (i < ids.Count)
                {
                    mission = BaseSingletonManager<InventoryManager>.Instance.Missions.GetItem(ids[i]);
                    MissionsCardList[i].SetData(mission, OnButtonClicked);
                }
                else
                {
                    Debug.LogWarning("More mission cards than ids");
                }
                    
            }
        }

        private void PopulateCardList() 
        {
            // The true argument includes inactive cards, so hidden cards are still filled.
            MissionCard[] cards = this.GetComponentsInChildren<MissionCard>(true);
            MissionsCardList = new List<MissionCard>(cards);
        }

        public override void OnButtonClicked(OTButton button)
        {

        }

        /// <summary>
        /// Passed to each card as its callback; only the mission id goes on to the mission manager.
        /// </summary>
        public void OnButtonClicked(Mission mission)
        {
            Debug.Log("Mission Selected: " + mission.name);
            BaseSingletonManager<MissionManager>.Instance.SetCurrentMission(mission.ID);
        }
    }
}
