/*
 * Holds references to the scene's UI panels, found once in Initialize, and shows one panel at a
 * time by hiding the others first. GameManager's states and the pickers reach the panels through
 * these properties; MainMenu is exposed but left out of HideAll, so it stays as it is when another
 * panel is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using LanleVan.Framework;
using LanleVan.Framework.Messenger;
using LanleVan.Framework.Managers;
using LanleVan.Framework.OnGUI;
using LanleVan.Framework.Log;
using LanleVan.Framework.Sound;
using LanleVan.Framework.Utility;

using LanleVan.OrionTrail;
using LanleVan.OrionTrail.UI;
using LanleVan.OrionTrail.Inventory;

namespace LanleVan.OrionTrail.Game
{
	public class UIManager : BaseSingletonManager<UIManager> 
	{
		public LanleVan.OrionTrail.UI.MissionPickerUI MissionPicker { get; private set; }
		public LanleVan.OrionTrail.UI.CaptainPickerUI CaptainPicker { get; private set; }
		public LanleVan.OrionTrail.UI.OfficerPickerUI OfficerPicker { get; private set; }
		public LanleVan.OrionTrail.UI.ShipPickerUI ShipPicker { get; private set; }
		public LanleVan.OrionTrail.UI.StatEncounterUI StatEncounter { get; private set; }
		public LanleVan.OrionTrail.UI.EncounterResultUI EncounterResult { get; private set; }
		public LanleVan.OrionTrail.UI.MissionResultUI MissionResult { get; private set; }
		public LanleVan.OrionTrail.UI.MainMenu MainMenu { get; private set; }
		public LanleVan.OrionTrail.UI.TitleMenuUI TitleMenuUI { get; private set; }

		public LanleVan.OrionTrail.UI.GreenlightReminderUI GreenlightReminderUI { get; private set; }
		
		public override void Initialize ()
		{
			base.Initialize ();

			// This is a terrible design pattern, but we know we have a small scene where we already know the answer to this.
			// It would be nice if there was a "find all" that returned only performed a find once and then cache the rest, but
			// not an issue at this point.
			this.MissionPicker = GameObject.FindObjectOfType<MissionPickerUI>();
			this.CaptainPicker = GameObject.FindObjectOfType<CaptainPickerUI>();
			this.OfficerPicker = GameObject.FindObjectOfType<OfficerPickerUI>();
			this.ShipPicker = GameObject.FindObjectOfType<ShipPickerUI>();
			this.StatEncounter = GameObject.FindObjectOfType<StatEncounterUI>();
			this.EncounterResult = GameObject.FindObjectOfType<EncounterResultUI>();
			this.MissionResult = GameObject.FindObjectOfType<MissionResultUI>();
			this.MainMenu = GameObject.FindObjectOfType<MainMenu>();
			this.TitleMenuUI = GameObject.FindObjectOfType<TitleMenuUI>();
			this.GreenlightReminderUI = GameObject.FindObjectOfType<GreenlightReminderUI>();

			// Ready only after all lookups; each panel must already be in the scene, since
			// FindObjectOfType returns null for a missing one and HideAll calls Hide on every
			// reference.
			base.IsReady = true;
		}
		
		public void Start () {	}

		/// <summary>
		/// Each Show method calls HideAll first, so only the requested panel among those HideAll
		/// covers ends up visible, whichever was showing before.
		/// </summary>
		public void ShowTitleScreen()
		{
			this.HideAll();
			this.TitleMenuUI.Show();
		}

		public void ShowMissionPicker()
		{
			this.HideAll();
			this.MissionPicker.Show();
		}

		public void ShowCaptainPicker()
		{
			this.HideAll();
			this.CaptainPicker.Show();
		}

		public void ShowOfficerPicker()
		{
			this.HideAll();
			this.OfficerPicker.Show();
		}

		public void ShowShipPicker()
		{
			this.HideAll();
			this.ShipPicker.Show();
		}
		
		public void ShowStatEncounterPicker()
		{
			this.HideAll();
			StatEncounter.Show();
		}

		public void ShowGreenlightReminder()
		{
			this.HideAll();
			this.GreenlightReminderUI.Show();
		}
		
		
		/// <summary>
		/// Covers every panel property except MainMenu; a new panel property must be added here as
		/// well or it stays visible when another panel is shown.
		/// </summary>
		private void HideAll()
		{
			this.MissionPicker.Hide();
			this.CaptainPicker.Hide();
			this.OfficerPicker.Hide();
			this.ShipPicker.Hide();
			this.StatEncounter.Hide();
			this.EncounterResult.Hide();
			this.MissionResult.Hide();
			this.TitleMenuUI.Hide();
			this.GreenlightReminderUI.Hide();
		}
	}
}
