/*
 * Shows one encounter with up to one option button per usable stat, and sends the chosen stat to
 * the mission manager. SetEncounter resets all buttons, loads the encounter and drops stats whose
 * description is "--". It then fills buttons either in order or, when more than three stats
 * remain, with the primary stats plus random distinct others up to three. Each button carries its
 * EncounterStats in data, a stat color and icons from EncounterButton, and OnButtonClicked reads
 * that data back.
 */
using UnityEngine;
using LanleVan.OrionTrail.Inventory;
using System.Collections.Generic;
using LanleVan.Framework.Utility;
using LanleVan.Framework.Managers;
using UnityEngine.UI;
using LanleVan.Framework.Sound;
using LanleVan.OrionTrail.Game;

namespace LanleVan.OrionTrail.UI
{
    public class StatEncounterUI : Menu
    {
        /// <summary>
        /// Colors are kept as 0 to 255 channel values and scaled to Unity's 0 to 1 range in
        /// ColorFromStat.
        /// </summary>
        Vector3 AttackRed = new Vector3(198,85,62);
        Vector3 DefenseBlue = new Vector3(28, 161, 183);
        Vector3 DiplomacyGreen = new Vector3(96, 191, 136);
        Vector3 ScienceYellow = new Vector3(206, 204, 124);
        Vector3 LuckPurple = new Vector3(161, 112, 183);
        public List<OTButton> OptionsBtn;
        public Text Name;
        public Text Description;

        private Encounter _encounter;
        public Image EncounterImage;


        public void SetEncounter(SerializableLong encounterID)
        {
            // Buttons are reset before the lookup, so a failed lookup leaves every option hidden
            // rather than showing the previous encounter's options.
            RefreshButtons();
            _encounter = BaseSingletonManager<InventoryManager>.Instance.Encounters.GetItem(encounterID);
            if (_encounter == null)
            {
                Debug.LogError("Encounter is not valid " + encounterID);
                return;
            }
            Name.text = _encounter.Name;
            Description.text = _encounter.Description;
            if(_encounter.Image != null)
                EncounterImage.sprite = _encounter.Image;


            //make sure we have enought statlist valid values
            EncounterStats s;
            List<EncounterStats> statList = new List<EncounterStats>();
            foreach (EncounterStats stat in _encounter.EncounterStatsList)
            {
                if (stat.Description != "--")
                {
                    statList.Add(stat);
                }
            }
            int statElements = statList.Count;
            Debug.Log("Detecting " + statElements + " encounters.");

            // Worked example: with 5 stats where only index 1 is primary, the list starts as [1].
            // Random picks such as 1 (skipped as a repeat), 4 and 0 give [1, 4, 0], shown in that
            // order. With three or more primary stats no random pick is made, and every primary
            // index is kept.
            if (statElements > 3)
            {
                List<int> primaryStatsIndex = new List<int>();
                bool isPickingEncounter = true;
                for (int j = 0; j < statElements; j++)
                {
                    if (statList[j].Primary)
                        primaryStatsIndex.Add(j);
                }
                if(statList.Count < 1)
                {
                    int primary = Random.Range(0, statElements);
                    primaryStatsIndex.Add(primary);
                }

                // The loop ends only once three distinct indices are held; with more than three
                // stats there are always enough to draw from.
                while (isPickingEncounter && primaryStatsIndex.Count < 3)
                {
                    int newValue = Random.Range(0, statElements);
                    // The flag is true when the pick is not yet in the list.
                    bool isNew = true;
                    foreach (int item in primaryStatsIndex)
                    {
                        if (newValue == item) {
                            isNew = false;
                        }
                            
                    }

                    if (isNew) {
                        primaryStatsIndex.Add(newValue);
                        
                    } 

                    if (primaryStatsIndex.Count == 3) {
                        isPickingEncounter = false;
                    }
                    
                }

                // Buttons stop at the shorter of the button list and the index list.
                for (int i = 0; i < OptionsBtn.Count; i++)
                {
                    if (i >= primaryStatsIndex.Count)
                    {
                        break;
                    }
                        
                    s = statList[primaryStatsIndex[i]];
                    OptionsBtn[i].data = s;
                    OptionsBtn[i].Text = s.Description;
                    OptionsBtn[i].gameObject.SetActive(true);

                    OptionsBtn[i].image.color = ColorFromStat(s.Type);

                    EncounterButton encButton = OptionsBtn[i].GetComponent<EncounterButton>();
                    encButton.ParseAndSetImages(s.Icon, s.Type);
                }
            }
            else
            {
                // Three or fewer usable stats are shown in their stored order, one per button.
                for (int i = 0; i < OptionsBtn.Count; i++)
                {
                    if (i < statList.Count)
                    {
                        s = statList[i];
                        OptionsBtn[i].data = s;
                        OptionsBtn[i].Text = s.Description;
                        OptionsBtn[i].gameObject.SetActive(true);

                        OptionsBtn[i].image.color = ColorFromStat(s.Type);

                        EncounterButton encButton = OptionsBtn[i].GetComponent<EncounterButton>();
                        encButton.ParseAndSetImages(s.Icon, s.Type);
                    }
                    else
                        break;
                }
            }
        }

        /// <summary>
        /// Clears the stat data, so a click on a stale button reaches OnButtonClicked as null. Each
        /// button stays hidden until SetEncounter fills it.
        /// </summary>
        private void RefreshButtons()
        {
            for (int i = 0; i < OptionsBtn.Count; i++)
            {
                OptionsBtn[i].data = null;
                OptionsBtn[i].Text = null;
                OptionsBtn[i].gameObject.SetActive(false);
                OptionsBtn[i].image.color = Color.white;
            }
        }

        public override void OnButtonClicked(OTButton button)
        {
            // The menu hides before the result is evaluated; a button without data only logs.
            EncounterStats statData = (EncounterStats)button.data;
            Hide();
            if (statData != null)
            {
                Debug.Log("Option Selected: " + statData.Description);
                //we need to kn0w what attribute was picked and the encounter object
                BaseSingletonManager<MissionManager>.Instance.EvaluateEncounterResult(statData, _encounter);
            }
            else
                Debug.Log("No data found");
                
        }

        public override void Show()
        {
            // The start sound belongs to the encounter last set by SetEncounter, so SetEncounter
            // must run before Show for the right sound to play.
            if (_encounter != null && _encounter.EncounterStartSfx != null)
                SoundManager.Play2DClip(_encounter.EncounterStartSfx);
            
            base.Show();
        }

        /// <summary>
        /// Unknown stat types get white. Example: Attack's 198, 85, 62 becomes about 0.78, 0.33,
        /// 0.24.
        /// </summary>
        private Color ColorFromStat(StatType statType) 
        {
            Debug.Log("stat type: " + statType);
            Vector3 color;
            if (statType == StatType.Attack)
                color  = AttackRed;
            else if(statType == StatType.Defense)
                color = DefenseBlue;
            else if(statType == StatType.Diplomacy)
                color = DiplomacyGreen;
            else if(statType == StatType.Luck)
                color = LuckPurple;
            else if(statType == StatType.Science)
                color = ScienceYellow;
            else
                color = new Vector3(255, 255, 255);

            return new Color(color.x / 255, color.y / 255, color.z / 255);
        }
    }
}
