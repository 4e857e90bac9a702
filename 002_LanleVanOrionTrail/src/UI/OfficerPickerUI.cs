/*
 * Lets the player pick officers one page at a time from a list of ids, three cards a page and at
 * most three pages. SetOfficerPicker stores the ids and shows page 0. Each click either sets the
 * away mission officer or adds the officer to the player, then calls SetOfficerPickerPage again,
 * which shows the next page or hides the menu. _currentPage is advanced after each page is filled,
 * so it names the page the next call will show.
 */
using UnityEngine;
using LanleVan.OrionTrail.Game;
using LanleVan.OrionTrail.Inventory;
using System.Collections.Generic;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Utility;

namespace LanleVan.OrionTrail.UI
{
    public class OfficerPickerUI : Menu
    {
        private List<SerializableLong> _ids;
        /// <summary>
        /// Worked example: with 7 ids, page 0 shows ids 0 to 2, page 1 shows ids 3 to 5, and page 2
        /// shows id 6 with two cards hidden. The next call has _currentPage 3 and hides the menu.
        /// With 10 or more ids, the tenth and later are never shown.
        /// </summary>
        private int _officersPerPage = 3;
        private int _maxPages = 3;
        private int _currentPage = 0;
        private List<OfficerCard> OfficerCardList;

        public void Start()
        {
            PopulateCardList();
        }

        public void SetOfficerPicker(List<SerializableLong> ids)
        {
            _ids = ids;
            Debug.Log("IDs: " + _ids.Count);
            _currentPage = 0;
            SetOfficerPickerPage();
        }

        private void PopulateCardList() 
        {
            OfficerCard[] cards = this.GetComponentsInChildren<OfficerCard>(true);
            OfficerCardList = new List<OfficerCard>(cards);
        }

        public void SetOfficerPickerPage()
        {
            if (OfficerCardList == null)
                PopulateCardList();

            // The HUD is refreshed before the close check, so it also reflects the last pick made
            // before the menu hides.
            BaseSingletonManager<UIManager>.Instance.MainMenu.UpdateHUD();
            // On an away mission only one page is shown, so after the first pick the picker
            // closes; it also closes once no ids are left for the page.
            if (_currentPage + 1 > _maxPages || _currentPage * _officersPerPage >= _ids.Count || (BaseSingletonManager<MissionManager>.Instance.AwayMissionActive && _currentPage > 0)) 
            {
                Hide();
                return;
            }

            Officer officer;
            for (int i = 0; i < OfficerCardList.Count; i++)
            {
                Debug.Log("Officer #" + i);
                // Cards past the third are left as they were; a card of this page past the last id
                // is hidden, so no officer from an earlier page can be picked from it.
                if (i < _officersPerPage && _currentPage * _officersPerPage + i < _ids.Count)
                {
                    // On an away mission only page 0 is ever filled, where the page offset is
                    // zero, so _ids[i] picks the same id as the offset index would.
                    if (BaseSingletonManager<MissionManager>.Instance.AwayMissionActive)
                        officer = BaseSingletonManager<InventoryManager>.Instance.Officers.GetItem(_ids[i]);
                    else 
                        officer = BaseSingletonManager<InventoryManager>.Instance.Officers.GetItem(_ids[_currentPage * _officersPerPage + i]);

                    OfficerCardList[i].gameObject.SetActive(true);
                    OfficerCardList[i].SetData(officer, OnButtonClicked);
                }
                else if (i < _officersPerPage)
                    OfficerCardList[i].gameObject.SetActive(false);
                else
                    break;

            }
            _currentPage++;
        }

        public override void OnButtonClicked(OTButton button)
        {

        }

        public void OnButtonClicked(Officer officer)
        {
            Debug.Log("Officer Selected: " + officer.name);
            Debug.Log("Away Mission: " + BaseSingletonManager<MissionManager>.Instance.AwayMissionActive);
            if (BaseSingletonManager<MissionManager>.Instance.AwayMissionActive)
            {
                Debug.Log("Away mission officer set.");
                BaseSingletonManager<MissionManager>.Instance.AwayMissionOfficer = officer;
            }
            else
            {
                BaseSingletonManager<PlayerManager>.Instance.AddOfficer(officer.ID);
            }

            SetOfficerPickerPage();
        }
    }
}
