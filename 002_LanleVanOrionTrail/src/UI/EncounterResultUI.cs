/*
 * Shows the outcome of an encounter in two steps driven by the OK button. ShowEncounterResult
 * stores the outcome, shows its first description with the stats panel and hides the effects and
 * die roll. UpdateDieRoll and SetDieRollVisible fill in and reveal the roll, bonus and total,
 * tinted by stat. The first button press swaps to the result description and effect icons. The
 * second press checks lose conditions and hides the menu.
 */
using UnityEngine;
using LanleVan.OrionTrail.Inventory;
using UnityEngine.UI;
using LanleVan.OrionTrail.Game;
using LanleVan.Framework.Managers;


namespace LanleVan.OrionTrail.UI
{
    public class EncounterResultUI : Menu
    {
        public EncounterEffectsUI Effects;
        public UnityEngine.UI.Text Description;
        public OTButton OKBtn;
        /// <summary>
        /// Set by ShowEncounterResult and read on the first button press, so ShowEncounterResult
        /// must run before OnButtonClicked.
        /// </summary>
        StatOutcomes _currentOutcome;
        public UnityEngine.UI.Image EncounterImage;
        public GameObject StatsObj;
        public UnityEngine.UI.Text StatRoll;
        public UnityEngine.UI.Text Bonus;
        public UnityEngine.UI.Text Total;
        public UnityEngine.UI.Text Plus;
        public UnityEngine.UI.Text EqualsObj;
        public GameObject Attack;
        public GameObject Defense;
        public GameObject Science;
        public GameObject Diplomacy;
        public GameObject Luck;

        /// <summary>
        /// Colours as 0 to 255 channel values; ChangeColorFromStat divides each by 255 to build a
        /// Unity Color.
        /// </summary>
        private Vector3 AttackRed = new Vector3(198, 85, 62);
        private Vector3 DefenseBlue = new Vector3(28, 161, 183);
        private Vector3 DiplomacyGreen = new Vector3(96, 191, 136);
        private Vector3 ScienceYellow = new Vector3(206, 204, 124);
        private Vector3 LuckPurple = new Vector3(161, 112, 183);

        /// <summary>
        /// True between ShowEncounterResult and the first button press; it selects which of the two
        /// steps the button performs.
        /// </summary>
        private bool _showingDescription = false;
        public override void OnButtonClicked(OTButton button)
        {
            // First press: hide every stat icon and the stats panel, then show the outcome's
            // result description and its effect images.
            if (_showingDescription)
            {
                Attack.SetActive(false);
                Defense.SetActive(false);
                Science.SetActive(false);
                Diplomacy.SetActive(false);
                Luck.SetActive(false);
                Effects.gameObject.SetActive(true);
                Description.gameObject.SetActive(true);
                StatsObj.SetActive(false);
                Description.text = _currentOutcome.ResultDescription;
                Effects.ParseAndSetImages(_currentOutcome.Effects);
                _showingDescription = false;
            }
            else
            {
                // Second press: lose conditions are checked before the menu hides.
                Debug.Log("------> Checking lose conditions OnButtonClicked");
                PlayerManager.Instance.CheckLoseConditions();
                Hide();
            }
        }

        public void UpdateDieRoll(int roll, int bonus, StatType statType)
        {
            // Also turns on the icon for the stat. Only OnButtonClicked's first branch turns the
            // icons off again.
            ChangeColorFromStat(statType);

            StatRoll.text = roll.ToString();
            Bonus.text = bonus.ToString();
            Total.text = (roll + bonus).ToString();
        }

        public void SetDieRollVisible(bool visible)
        {
            Debug.Log("Showing Die Roll");
            StatRoll.gameObject.SetActive(visible);
            Total.gameObject.SetActive(visible);
        }

        private void ChangeColorFromStat(StatType statType)
        {
            // Any stat type not matched below falls back to white.
            Color col = Color.white;
            Vector3 rgb;
            if (statType == StatType.Attack)
            {
                rgb = AttackRed;
                Attack.SetActive(true);
            }
            else if (statType == StatType.Defense)
            {
                rgb = DefenseBlue;
                Defense.SetActive(true);
            }
            else if (statType == StatType.Diplomacy)
            {
                rgb = DiplomacyGreen;
                Diplomacy.SetActive(true);
            }
            else if (statType == StatType.Luck)
            {
                rgb = LuckPurple;
                Luck.SetActive(true);
            }
            else if (statType == StatType.Science)
            {
                rgb = ScienceYellow;
                Science.SetActive(true);
            }
            else
                rgb = new Vector3(255, 255, 255);

            // Example: Attack gives (198, 85, 62) / 255, roughly (0.78, 0.33, 0.24). Only the
            // bonus and plus sign are tinted.
            col = new Color(rgb.x / 255, rgb.y / 255, rgb.z / 255);

            Bonus.color = col;
            Plus.color = col;
        }

        /// <summary>
        /// Resets the menu to its first step. The die roll stays hidden until
        /// SetDieRollVisible(true) is called.
        /// </summary>
        public void ShowEncounterResult(StatOutcomes outcome, Encounter encounter)
        {
            _showingDescription = true;
            _currentOutcome = outcome;
            Effects.gameObject.SetActive(false);

            SetDieRollVisible(false);
            StatsObj.SetActive(true);
            OKBtn.Text = "Continue";
            Description.text = outcome.Description;
            // Without a result image the sprite from the previous encounter stays on screen.
            if (encounter.ResultEncounterImage != null)
                EncounterImage.sprite = encounter.ResultEncounterImage;
            Show();
        }
    }
}
