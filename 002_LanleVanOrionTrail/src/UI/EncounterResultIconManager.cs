/*
 * Shows the result of an encounter as portraits plus up to three result icons, each with an
 * amount. Each of the three Set methods turns on one portrait group (single, three officers, or
 * captain plus officers), stores the outcome strings and calls DetermineIcons. DetermineIcons
 * hides every icon and then gives each outcome a slot. EnableIcon picks the icon from keywords in
 * the outcome text and builds the signed amount from the text after its sign. Slots are indexes 0
 * to 2 into every icon list and into Amount.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LanleVan.OrionTrail.Game;
using LanleVan.OrionTrail.Inventory;
using UnityEngine;
using UnityEngine.UI;

namespace LanleVan.OrionTrail.UI {
    public class EncounterResultIconManager : MonoBehaviour {
        /// <summary>
        /// PortraitPositionAdjustment moves the object only for Left or Right; Center keeps its
        /// current place.
        /// </summary>
        public PortraitPosition Pos;
        
        //Portrait X Pos Values
        private int _leftPortraitDualXPos = -180;
        private int _rightPortraitDualXPos = 100;
        /// <summary>
        /// Single-layout X positions, used by PortraitPositionAdjustment for any count other than
        /// two; the dual pair above is used for exactly two.
        /// </summary>
        private int _leftPortraitXPos = -220;
        private int _rightPortraitXPos = 140;
        
        //Result Y pos Values
        private int _topResultOriginalYPos = 30;
        private int _bottomResultOriginalYPos = -35;

        private int _topResultDualYPos = 20;
        private int _bottom_ResultDualYpos = -20;
        
        //The resulting outcome strings
        private List<string> _outcomes;
        
        public enum PortraitPosition {
            LeftPosition,
            CenterPosition,
            RightPosition
        }

        /// <summary>
        /// One value for each icon list below; GetImageTypeFromString maps outcome text to one of
        /// these values.
        /// </summary>
        public enum ResultImageTypes {
            Crew,
            Food,
            Fuel,
            Hull,
            Attack,
            Defense,
            Diplomacy,
            Science,
            Luck
        }

        //Portrait References
        public GameObject SinglePortrait;
        public GameObject TriplePortrait;
        public GameObject QuadPortrait;
        /// <summary>
        /// The image slots are filled in order from PlayerManager, so TriplePortraits needs three
        /// entries and QuadPortraits needs four.
        /// </summary>
        public List<GameObject> TriplePortraits;
        public List<GameObject> QuadPortraits;
        
        //Result Image References
        public List<GameObject> Food;
        public List<GameObject> Fuel;
        public List<GameObject> Crew;
        public List<GameObject> Hull;
        public List<GameObject> Attack;
        public List<GameObject> Defense;
        public List<GameObject> Science;
        public List<GameObject> Diplomacy;
        public List<GameObject> Luck;
        
        //Result Amount Text References
        public List<Text> Amount;
        
        //Methods
        public void SetSinglePortrait(Sprite img, List<string> list) {
            // The outcome list must be stored before DetermineIcons runs, because that method
            // reads it straight away.
            SinglePortrait.SetActive(true);
            SinglePortrait.GetComponent<Image>().sprite = img;
            _outcomes = list;
            DetermineIcons();
        }
        
        /// <summary>
        /// Fills the three slots from the first three current officers, so at least three must
        /// exist; the other portrait groups are not hidden here.
        /// </summary>
        public void SetTriplePortrait(int count, List<string> list) {
            TriplePortrait.SetActive(true);
            for (int i = 0; i < 3; i++) {
                TriplePortraits[i].GetComponent<Image>().sprite = PlayerManager.Instance.CurrentOfficers[i].Image;
            }

            _outcomes = list;
            DetermineIcons();
        }

        /// <summary>
        /// Slot 0 takes the captain and slots 1 to 3 take the first three officers.
        /// </summary>
        public void SetAllPortraits(int count, List<string> list) {
            QuadPortrait.SetActive(true);
            QuadPortraits[0].GetComponent<Image>().sprite = PlayerManager.Instance.CurrentCaptain.Image;
            for (int i = 0; i < 3; i++) {
                QuadPortraits[i+1].GetComponent<Image>().sprite = PlayerManager.Instance.CurrentOfficers[i].Image;
            }

            _outcomes = list;
            DetermineIcons();
        }

        /// <summary>
        /// A slot always equals the outcome's index. One outcome uses slot 0. With two, the first
        /// pass claims slot 1 and the second claims slot 0, so entry 0 lands in slot 0 and entry 1
        /// in slot 1. With three, slots 0, 1 and 2 are filled in turn. Zero outcomes, or more than
        /// three, leave every icon hidden. The loop variable isn't read; each pass only picks the
        /// next free slot.
        /// </summary>
        public void DetermineIcons() {
            // Clears icons left from an earlier result first, since EnableIcon only ever turns
            // things on.
            ResetIcons();
            int count = _outcomes.Count;
            Debug.Log("Outcomes detected: " + count);

            List<int> claimedSlots = new List<int>();

            foreach (var outcome in _outcomes) {
                if (count == 1) {
                    EnableIcon(0, 0);
                    claimedSlots.Add(0);
                } else if (count == 2) {
                    if (claimedSlots.Contains(1)) {
                        EnableIcon(0, 0);
                        claimedSlots.Add(0);
                    } else {
                        EnableIcon(1, 1);
                        claimedSlots.Add(1);
                    }
                } else if (count == 3) {
                    if (claimedSlots.Contains(0)) {
                        if (claimedSlots.Contains(1)) {
                            
                            if (claimedSlots.Contains(2)) {
                                continue;
                            }

                            EnableIcon(2, 2);
                            claimedSlots.Add(2);
                        }
                        else {
                            EnableIcon(1, 1);
                            claimedSlots.Add(1);
                        }
                    }
                    else {
                        EnableIcon(0, 0);
                        claimedSlots.Add(0);
                    }
                } else {
                    continue;
                }
            }
        }

        /// <summary>
        /// Keeps the current Y and sets Z to 0, because the two-argument Vector3 constructor leaves
        /// Z at zero. For example, a Left display goes to X -180 with two outcomes and to -220
        /// otherwise.
        /// </summary>
        private void PortraitPositionAdjustment(int count) {
            if (count == 2) {
                if (Pos == PortraitPosition.LeftPosition) {
                    transform.position = new Vector3(_leftPortraitDualXPos, transform.position.y);
                } else if (Pos == PortraitPosition.RightPosition) {
                    transform.position = new Vector3(_rightPortraitDualXPos, transform.position.y);
                }
            } else {
                if (Pos == PortraitPosition.LeftPosition) {
                    transform.position = new Vector3(_leftPortraitXPos, transform.position.y);
                } else if (Pos == PortraitPosition.RightPosition) {
                    transform.position = new Vector3(_rightPortraitXPos, transform.position.y);
                }
            }
        }

        private void ResultPositionAdjustment(int count, int index) {
            if (count == 2) {
                switch (index) {
                    case 1:
                        Fuel[index].transform.parent.position = new Vector3(Fuel[index].transform.parent.localPosition.x, _topResultDualYPos);
                        break;
                    case 2:
                        Fuel[index].transform.parent.position = new Vector3(Fuel[index].transform.parent.localPosition.x, _bottom_ResultDualYpos);
                        break;
                }
            }
            else {
                if (index == 1) {
                    Fuel[index].transform.parent.position = new Vector3(Fuel[index].transform.parent.position.x, _topResultOriginalYPos);
                }
                else if (index == 2) {
                    Fuel[index].transform.parent.position = new Vector3(Fuel[index].transform.parent.position.x, _bottomResultOriginalYPos);
                }
            }
        }

        /// <summary>
        /// Each icon list and Amount must hold at least three entries, since slots 0 to 2 are
        /// indexed directly.
        /// </summary>
        private void ResetIcons() {
            for (int i = 0; i < 3; i++) {
                Food[i].SetActive(false);
                Fuel[i].SetActive(false);
                Crew[i].SetActive(false);
                Hull[i].SetActive(false);
                Attack[i].SetActive(false);
                Defense[i].SetActive(false);
                Science[i].SetActive(false);
                Diplomacy[i].SetActive(false);
                Luck[i].SetActive(false);
                Amount[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// posIndex picks the slot and entryIndex picks the outcome string; DetermineIcons passes
        /// the same number for both.
        /// </summary>
        private void EnableIcon(int posIndex, int entryIndex) {
            Debug.Log("Enabling icon at position " + posIndex);
            // Exactly one of the nine checks below can match, since the type is a single value.
            var icon = GetImageTypeFromString(_outcomes[entryIndex]);
            if (icon == ResultImageTypes.Crew) Crew[posIndex].SetActive(true);
            if (icon == ResultImageTypes.Food) Food[posIndex].SetActive(true);
            if (icon == ResultImageTypes.Fuel) Fuel[posIndex].SetActive(true);
            if (icon == ResultImageTypes.Hull) Hull[posIndex].SetActive(true);
            if (icon == ResultImageTypes.Attack) Attack[posIndex].SetActive(true);
            if (icon == ResultImageTypes.Diplomacy) Diplomacy[posIndex].SetActive(true);
            if (icon == ResultImageTypes.Defense)   Defense[posIndex].SetActive(true);
            if (icon == ResultImageTypes.Science) Science[posIndex].SetActive(true);
            if (icon == ResultImageTypes.Luck) Luck[posIndex].SetActive(true);
            
            var text = _outcomes[entryIndex];
            // The lookbehind splits right after each + or -, so the sign stays at the end of the
            // left part. "fuel+2" becomes "fuel+" and "2", giving "+2", and "crew-1" gives "-1".
            var textSegments = Regex.Split(_outcomes[entryIndex], "(?<=[+-])");
            // Text with no sign leaves this empty, but the amount label is still activated below.
            string amountText = "";
            
            // "+" is checked before "-", so when both appear the shown sign is "+".
            if (text.Contains("+")) {
                amountText = "+" + textSegments[1];
            }
            else if (text.Contains("-")) {
                amountText = "-" + textSegments[1];
            }
            
            Amount[posIndex].text = amountText;
            Amount[posIndex].gameObject.SetActive(true);
        }

        /// <summary>
        /// These are case-sensitive lower-case substring checks in a fixed order, so the first
        /// match wins. Text matching none of them falls back to Crew, and so does "Fuel+2" because
        /// of its capital letter.
        /// </summary>
        private ResultImageTypes GetImageTypeFromString(string str) {
            if (str.Contains("crew")) return ResultImageTypes.Crew;
            if (str.Contains("food")) return ResultImageTypes.Food;
            if (str.Contains("fuel")) return ResultImageTypes.Fuel;
            if (str.Contains("hull")) return ResultImageTypes.Hull;
            if (str.Contains("attack")) return ResultImageTypes.Attack;
            if (str.Contains("defense")) return ResultImageTypes.Defense;
            if (str.Contains("diplomacy")) return ResultImageTypes.Diplomacy;
            if (str.Contains("science")) return ResultImageTypes.Science;
            if (str.Contains("luck")) return ResultImageTypes.Luck;

            return ResultImageTypes.Crew;
        }

    }
}
