/*
 * Drives the main travel screen: stat bars, officer cards, resource counters, mission goal text
 * and the bridge backdrop. Start builds the card list and stat bars once. UpdateHUD reads
 * PlayerManager and MissionManager to refresh everything, and records which card shows each
 * officer ID. OnOfficerCardPressed uses that map to play bring-in and dismiss animations for the
 * selected card. Travel is a coroutine that scrolls the background for the mission's travel time
 * and then asks the game state machine for an encounter. OnGameOver ends it early by stopping all
 * coroutines.
 */
using UnityEngine;
using System.Collections;
using LanleVan.OrionTrail.Inventory;
using LanleVan.OrionTrail.Game;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Sound;
using UnityEngine.UI;
using LanleVan.Framework.Utility;
using System.Collections.Generic;
using System;

namespace LanleVan.OrionTrail.UI
{
    public class MainMenu : Menu
    {
        /// <summary>
        /// Only Travel sets this. It is copied into the background scroll flag and the ship
        /// tracker.
        /// </summary>
        private bool _traveling = false;
        /// <summary>
        /// Index 0 is the captain's card. Index i shows CurrentOfficers[i - 1].
        /// </summary>
        private List<OfficerCard> OfficersCardList;
        /// <summary>
        /// Maps the ID of an officer to the card that belongs to that officer
        /// </summary>
        private Dictionary<SerializableLong, OfficerCard> _idToOfficerCard;
        private Officer _currentlySelectedOfficer = null;
        public UILocator AttackLocator;
        public UILocator DefenseLocator;
        public UILocator DiplomacyLocator;
        public UILocator LuckLocator;
        public UILocator ScienceLocator;
        private StatBar AttackBar;
        private StatBar DefenseBar;
        private StatBar DiplomacyBar;
        private StatBar LuckBar;
        private StatBar ScienceBar;
        public UnityEngine.UI.Text Fuel;
        public UnityEngine.UI.Text Food;
        public UnityEngine.UI.Text Crew;
        public UnityEngine.UI.Text Hull;
        public MissionTrackerUI TravelingShip;
        public ScrollingBackground Background;
        public AnimationClip OfficerCardBringInAnimation;
        public AnimationClip OfficerCardDismissAnimation;
        public AudioClip LowResourceAlert;
        public ResourceComsuptionUI ResourceComsuption;
		/// <summary>
		///  bridge animations.
		/// </summary>
		public GameObject EmptyBridge;
		public GameObject IdleBridge;
		public GameObject AlarmBridge;
		public GameObject SuccessBridge;
		public GameObject FailBridge;
        public UnityEngine.UI.Text MissionGoal;
        /// <summary>
        /// Suppresses the low-resource alert sound on the first HUD refresh, so resources already
        /// low at start only turn red silently.
        /// </summary>
        private bool _firstTime = false;

        public void Start()
        {
            _firstTime = true;
            PopulateCardList();
        }


        private void PopulateCardList()
        {

            // Passing true includes inactive cards, so hidden slots are still found. Hierarchy
            // order decides which card is the captain slot.
            OfficersCardList = new List<OfficerCard>(base.GetComponentsInChildren<OfficerCard>(true));
            _idToOfficerCard = new Dictionary<SerializableLong, OfficerCard>();
            foreach (OfficerCard card in OfficersCardList)
            {
                // Registers the clips under the names that OnOfficerCardPressed plays.
                card.animation.AddClip(OfficerCardBringInAnimation, "BringIn");
                card.animation.AddClip(OfficerCardDismissAnimation, "Dismiss");
            }
            AttackBar = AttackLocator.GetInstance<StatBar>();
            DefenseBar = DefenseLocator.GetInstance<StatBar>();
            LuckBar = LuckLocator.GetInstance<StatBar>();
            DiplomacyBar = DiplomacyLocator.GetInstance<StatBar>();
            ScienceBar = ScienceLocator.GetInstance<StatBar>();
            // Each bar's cap comes from PlayerManager's static caps. The counts set in UpdateHUD
            // are drawn against these.
            AttackBar.CapBarCount = PlayerManager.AttackCap;
            DefenseBar.CapBarCount = PlayerManager.DefenseCap;
            DiplomacyBar.CapBarCount = PlayerManager.DiplomacyCap;
            ScienceBar.CapBarCount = PlayerManager.ScienceCap;
            LuckBar.CapBarCount = PlayerManager.LuckCap;
        }

        /// <summary>
        /// Refreshes everything from PlayerManager; safe to call repeatedly because each refresh
        /// points every shown ID at the card that now shows it.
        /// </summary>
        public void UpdateHUD()
        {
            // UpdateHUD may run before Start, so the list is built lazily. The first refresh is
            // then treated as the first time.
            if (OfficersCardList == null)
            {
                PopulateCardList();
                _firstTime = true;
            }

            if (MissionGoal != null)
            {
                // Only the four mission names below set a goal text. Any other mission leaves the
                // previous text unchanged, and no mission clears it.
                if (MissionManager.Instance.CurrentMission != null)
                {
                    if (String.Equals(MissionManager.Instance.CurrentMission.Name, "FOOD FOR THE BROOD"))
                    {
                        MissionGoal.text = "FINISH WITH LOTS OF FOOD!";
                    }
                    else if (String.Equals(MissionManager.Instance.CurrentMission.Name, "FUEL TO BE KIND"))
                    {
                        MissionGoal.text = " FINISH WITH EXTRA FUEL!";
                    }
                    else if (String.Equals(MissionManager.Instance.CurrentMission.Name, "CREWS CONTROL"))
                    {
                        MissionGoal.text = "FINISH WITH A BUNCH OF CREW!";
                    }
                    else if (String.Equals(MissionManager.Instance.CurrentMission.Name, "SHIP SHAPE"))
                    {
                        MissionGoal.text = "FINISH WITH A SPOTLESS SHIP!";
                    }
                }
                else
                {
                    MissionGoal.text = "";
                }
            }

            // Each bar gets separate ship and crew shares, and UpdateBar is only called after all
            // ten counts are set.
            AttackBar.ShipBarCount = PlayerManager.Instance.GetShipContribution(StatType.Attack);
            AttackBar.CrewBarCount = PlayerManager.Instance.GetCrewContribution(StatType.Attack);
            DefenseBar.ShipBarCount = PlayerManager.Instance.GetShipContribution(StatType.Defense);
            DefenseBar.CrewBarCount = PlayerManager.Instance.GetCrewContribution(StatType.Defense);
            DiplomacyBar.ShipBarCount = PlayerManager.Instance.GetShipContribution(StatType.Diplomacy);
            DiplomacyBar.CrewBarCount = PlayerManager.Instance.GetCrewContribution(StatType.Diplomacy);
            LuckBar.ShipBarCount = PlayerManager.Instance.GetShipContribution(StatType.Luck);
            LuckBar.CrewBarCount = PlayerManager.Instance.GetCrewContribution(StatType.Luck);
            ScienceBar.ShipBarCount = PlayerManager.Instance.GetShipContribution(StatType.Science);
            ScienceBar.CrewBarCount = PlayerManager.Instance.GetCrewContribution(StatType.Science);

            AttackBar.UpdateBar();
            DefenseBar.UpdateBar();
            DiplomacyBar.UpdateBar();
            LuckBar.UpdateBar();
            ScienceBar.UpdateBar();

            // With no captain, slot 0 is hidden and no captain ID is mapped.
            if (PlayerManager.Instance.CurrentCaptain != null)
            {
                OfficersCardList[0].gameObject.SetActive(true);
                OfficersCardList[0].SetData(PlayerManager.Instance.CurrentCaptain, OnOfficerCardPressed);
                // Mappings are set on every refresh, so an officer ID points at the card it is
                // shown on now.
                _idToOfficerCard[PlayerManager.Instance.CurrentCaptain.ID] = OfficersCardList[0];
            }
            else
            {
                OfficersCardList[0].gameObject.SetActive(false);
            }
            // Officer slots start at card 1. Slots beyond the officer count or with a null officer
            // are hidden.
            for (int i = 1; i < OfficersCardList.Count; i++)
            {
                if (PlayerManager.Instance.CurrentOfficers != null
                    && i - 1 < PlayerManager.Instance.CurrentOfficers.Count
                    && PlayerManager.Instance.CurrentOfficers[i - 1] != null)
                {
                    OfficersCardList[i].gameObject.SetActive(true);
                    OfficersCardList[i].SetData(PlayerManager.Instance.CurrentOfficers[i - 1], OnOfficerCardPressed);
                    _idToOfficerCard[PlayerManager.Instance.CurrentOfficers[i - 1].ID] = OfficersCardList[i];
                }
                else
                {
                    OfficersCardList[i].gameObject.SetActive(false);
                }
            }

            // Food, Crew and Hull are written whenever Fuel is assigned, so all four fields must
            // be set together.
            if (Fuel != null)
            {
                Fuel.text = string.Format("{0}/{1}", PlayerManager.Instance.Resources.Fuel.ToString(), PlayerManager.Instance.GetCurrentFuelCap());

                // The alert plays only when the text turns red. For example, fuel going from 260
                // to 240 plays it once, while a later refresh at 230 finds the colour already red
                // and stays silent.
                if (PlayerManager.Instance.Resources.Fuel <= 250)
                {
                    if (Fuel.color != Color.red && !_firstTime)
                        SoundManager.Play2DClip(LowResourceAlert);
                    Fuel.color = Color.red;
                }
                else
                {
                    Fuel.color = Color.black;
                }
                // Food and crew are displayed rounded up, but the threshold uses the raw value.
                // For example, 35.4 food shows "36" and stays black, while 34.2 shows "35" in red.
                Food.text = string.Format("{0}/{1}", Mathf.CeilToInt(PlayerManager.Instance.Resources.Food).ToString(), PlayerManager.Instance.GetCurrentFoodCap());
                if (PlayerManager.Instance.Resources.Food <= 35)
                {
                    if (Food.color != Color.red && !_firstTime)
                        SoundManager.Play2DClip(LowResourceAlert);
                    Food.color = Color.red;
                }
                else
                {
                    Food.color = Color.black;
                }

                Crew.text = string.Format("{0}/{1}", Mathf.CeilToInt(PlayerManager.Instance.Resources.Crew).ToString(), PlayerManager.Instance.GetCurrentCrewCap());
                if (PlayerManager.Instance.Resources.Crew <= 30)
                {
                    if (Crew.color != Color.red && !_firstTime)
                        SoundManager.Play2DClip(LowResourceAlert);
                    Crew.color = Color.red;
                }
                else
                {
                    Crew.color = Color.black;
                }
                Hull.text = string.Format("{0}/{1}", PlayerManager.Instance.GetCurrentHull().ToString(), PlayerManager.Instance.GetCurrentHullCap());
                // Hull is red at 1 or less.
                if (PlayerManager.Instance.GetCurrentHull() <= 1)
                {
                    if (Hull.color != Color.red && !_firstTime)
                        SoundManager.Play2DClip(LowResourceAlert);
                    Hull.color = Color.red;
                }
                else
                {
                    Hull.color = Color.black;
                }
            }
            // Cleared after the first full refresh, so later drops into the low range play the
            // alert.
            _firstTime = false;

        }

        public override void OnButtonClicked(OTButton button)
        {
        }

        /// <summary>
        /// Toggles a single selected officer. Pressing the selected card dismisses it, and pressing
        /// another card dismisses the old one and brings in the new one. Each lookup uses the
        /// dictionary indexer, which throws for an ID that UpdateHUD never mapped.
        /// </summary>
        public void OnOfficerCardPressed(Officer officer)
        {
            if (_currentlySelectedOfficer == null)
            {
                _currentlySelectedOfficer = officer;
                OfficerCard card = _idToOfficerCard[officer.ID];
                card.animation.Play("BringIn");
            }
            else
            {
                // Officers are compared by ID, matching InventoryItem's equality.
                if (_currentlySelectedOfficer.ID == officer.ID)
                {
                    _currentlySelectedOfficer = null;
                    OfficerCard card = _idToOfficerCard[officer.ID];
                    card.animation.Play("Dismiss");
                }
                else
                {
                    // The old card is dismissed before the selection moves, so both animations run
                    // on the same press.
                    OfficerCard cardToDismiss = _idToOfficerCard[_currentlySelectedOfficer.ID];
                    cardToDismiss.animation.Play("Dismiss");
                    _currentlySelectedOfficer = officer;
                    OfficerCard cardToBringIn = _idToOfficerCard[officer.ID];
                    cardToBringIn.animation.Play("BringIn");
                }
            }
        }

        /// <summary>
        /// Sets up the background (ex: shown the ship travling), the ship's icon, and then starts the encounter
        /// </summary>
        public IEnumerator Travel()
        {
            // Sets the idle bridge and starts scrolling and the ship tracker with the same flag
            // that is cleared after the wait.
            _traveling = true;
            ShowIdleBridgeAnimation();
            Background.ShouldScroll = _traveling;
            TravelingShip.StartTravel(_traveling);
            // The travel length comes from MissionManager, so each mission can set its own
            // duration.
            yield return new WaitForSeconds(MissionManager.Instance.TravelTimeInSec);
            _traveling = false;
            Background.ShouldScroll = _traveling;
            TravelingShip.StartTravel(_traveling);
            // A short pause after stopping, then the game-over check, so a loss reached during
            // travel does not start an encounter.
            yield return new WaitForSeconds(0.2f);
            if (GameManager.Instance.GameOver)
            {
                yield break;
            }
            GameManager.Instance.FSM.Request(GameManager.GameState.Encounter);
        }

        public override void OnGameOver(string reason)
        {
            // Stops Travel along with any other coroutine on this menu, so no encounter request
            // follows a game over.
            StopAllCoroutines();
        }

        /// <summary>
        /// Each bridge method activates exactly one of the five bridge objects and deactivates the
        /// rest. Unassigned objects are skipped.
        /// </summary>
        public void ShowSuccessBridgeAnimation()
		{
			if(EmptyBridge != null)
				EmptyBridge.gameObject.SetActive(false);
			if(IdleBridge != null)
				IdleBridge.gameObject.SetActive(false);
			if(AlarmBridge != null)
				AlarmBridge.gameObject.SetActive(false);
			if(SuccessBridge != null)
				SuccessBridge.gameObject.SetActive(true);
			if(FailBridge != null)
				FailBridge.gameObject.SetActive(false);
		}

        /// <summary>
        /// Same pattern with only the empty bridge shown.
        /// </summary>
        public void ShowEmptyBridgeAnimation()
        {
            if (EmptyBridge != null)
                EmptyBridge.gameObject.SetActive(true);
            if (IdleBridge != null)
                IdleBridge.gameObject.SetActive(false);
            if (AlarmBridge != null)
                AlarmBridge.gameObject.SetActive(false);
            if (SuccessBridge != null)
                SuccessBridge.gameObject.SetActive(false);
            if (FailBridge != null)
                FailBridge.gameObject.SetActive(false);
        }

		public void ShowIdleBridgeAnimation()
		{
			if(EmptyBridge != null)
				EmptyBridge.gameObject.SetActive(false);
			if(IdleBridge != null)
				IdleBridge.gameObject.SetActive(true);
			if(AlarmBridge != null)
				AlarmBridge.gameObject.SetActive(false);
			if(SuccessBridge != null)
				SuccessBridge.gameObject.SetActive(false);
			if(FailBridge != null)
				FailBridge.gameObject.SetActive(false);
		}

		public void ShowAlarmBridgeAnimation()
		{
			if(EmptyBridge != null)
				EmptyBridge.gameObject.SetActive(false);
			if(IdleBridge != null)
				IdleBridge.gameObject.SetActive(false);
			if(AlarmBridge != null)
				AlarmBridge.gameObject.SetActive(true);
			if(SuccessBridge != null)
				SuccessBridge.gameObject.SetActive(false);
			if(FailBridge != null)
				FailBridge.gameObject.SetActive(false);
		}

		public void ShowFailBridgeAnimation()
		{
			if(EmptyBridge != null)
				EmptyBridge.gameObject.SetActive(false);
			if(IdleBridge != null)
				IdleBridge.gameObject.SetActive(false);
			if(AlarmBridge != null)
				AlarmBridge.gameObject.SetActive(false);
			if(SuccessBridge != null)
				SuccessBridge.gameObject.SetActive(false);
			if(FailBridge != null)
				FailBridge.gameObject.SetActive(true);
		}
    }
}
