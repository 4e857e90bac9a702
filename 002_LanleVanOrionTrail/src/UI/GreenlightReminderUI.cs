/*
 * Reminder screen with two button handlers: one opens the external Greenlight link, and the other
 * starts a new game through the game manager's singleton instance.
 */
using UnityEngine;

namespace LanleVan.OrionTrail.UI
{
	public class GreenlightReminderUI : Menu 
	{
        public LazyFader QuoteFader;
        public LazyFader EverythingElseFader;

        public override void OnButtonClicked(OTButton button)
        {
        }

        public void OnGreenlight()
        {
            ExternalLinks.OpenGreenlight();
        }

        public void OnPlayAgain()
        {
            Debug.Log("----------> trying to start a new game....");
            Game.GameManager.Instance.StartNewGame();
        }
	}
}
