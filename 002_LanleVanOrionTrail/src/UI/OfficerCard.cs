/*
 * Card showing an officer's stats, taken entirely from the officer with no ship part, whose press
 * either selects a captain or just reports the officer to its callback.
 */
using System;

using LanleVan.Framework;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Sound;
using LanleVan.OrionTrail.Inventory;
using LanleVan.OrionTrail.Game;

namespace LanleVan.OrionTrail.UI
{
	public class OfficerCard : BaseCard<Officer> 
	{
		public override void SetData(Officer officer, Action<Officer> Callback)
		{
			base.SetData(officer,Callback);
		}
		
		//
		// Virtual Implementation
		//
		
		#region Virtual Methods
		// Contibution and Cap
		
		protected override int GetShipContribution(StatType type)
		{
			return 0;
		}
		
		protected override int GetCrewContribution(StatType type)
		{
			return this._data.GetStatValue(type);
		}
		
		protected override int GetCap(StatType type)
		{
			return this._data.StatCap;
		}
		
		public override void OnBtnPressed ()
		{
			// With PlayDataSfx set, as CaptainPickerUI sets it, the press stores the captain,
			// hides the other cards and refreshes the HUD before the callback runs, which in that
			// picker closes it.
			if (this.PlayDataSfx)
			{
				PlayerManager.Instance.SetCurrentCaptain(this._data.ID);
				UIManager.Instance.CaptainPicker.HideCards(this._data.ID);
				UIManager.Instance.MainMenu.UpdateHUD();
				
				if (this.dataSfx != null)
					SoundManager.Play2DClip(this.dataSfx);
				
				if (this._callback != null)
					this._callback(_data);
			}
			else
			{
				if (this.pressedSFx != null)
					SoundManager.Play2DClip(this.pressedSFx);
				
				if (this._callback != null)
					this._callback(_data);
			}
		}
		#endregion
	}
}
