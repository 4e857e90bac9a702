/*
 * Builds and shows the end-of-mission screen. ShowMissionResult fills in the goal result texts,
 * calls UpdateScore, switches between the failure and success look based on GameManager.GameOver,
 * and then shows the menu. UpdateScore fills the stat bars when the locators are set, then adds up
 * five score rows. Each row is a fixed point value times the player's amount, times a mission
 * multiplier for four of the rows. A won mission doubles the grand total. The OK button hides the
 * menu and requests the GreenlightReminder state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanleVan.Framework.Managers;
using LanleVan.OrionTrail.Game;
using LanleVan.OrionTrail.Inventory;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LanleVan.OrionTrail.UI
{
    public class MissionResultUI : Menu
    {
        public OTButton OkBtn;
        public Text MissionEndTitle;
        public Text MissionEndDescription;
        public List<Text> GoalsDescriptions;

        public Image Background;
        public Image BottomBackground;
        public Color SuccessColor;
        public Color FailureColor;
        public string SuccessTitle;
        public string FailureTitle;
        public string FailureDesc;
        //---------------------------------
        //Score Breakdown
        //---------------------------------

        public GameObject FoodScoreObj, FuelScoreObj, CrewScoreObj, HullScoreObj, AttributeScoreObj;
        /// <summary>
        /// These bars are fetched from the locators in UpdateScore and stay null until then, so
        /// SetStatsBars needs that step to run first.
        /// </summary>
        private StatBar AttackBar, DefenseBar, DiplomacyBar, LuckBar, ScienceBar;
        public UILocator AttackLocator, DefenseLocator, DiplomacyLocator, LuckLocator, ScienceLocator;
        /// <summary>
        /// Each score row has four texts: point value, amount, multiplier and row total. The stat
        /// row has no multiplier text.
        /// </summary>
        public Text StatsPointValTxt, StatsTotalAmountTxt, StatsTotalPoints,
                    FoodPointValTxt, FoodAmountTxt, FoodMultiplierTxt, FoodTotalPointsTxt,
                    FuelPointValTxt, FuelAmountTxt, FuelMultiplierTxt, FuelTotalPointsTxt,
                    CrewPointValTxt, CrewAmountTxt, CrewMultiplierTxt, CrewTotalPointsTxt,
                    HullPointValTxt, HullAmountTxt, HullMultiplierTxt, HullTotalPointsTxt;


        public GameObject FailureDisplay;
        public GameObject SuccessDisplay;
        public Text SuccessDisplayTotalScore;
        /// <summary>
        /// Points per unit for each score row. The fields are private, so Unity does not serialize
        /// them and these initial values are the ones used.
        /// </summary>
        private float _foodPointValue = 100f,
            _fuelPointValue = 3f,
            _crewPointValue = 200f,
            _hullPointValue = 2000f,
            _statPointValue = 500f;

        public Text GrandTotalPointsTxt;

        public void UpdateScore()
        {
            PlayerManager player = BaseSingletonManager<PlayerManager>.Instance;
            MissionManager mission = BaseSingletonManager<MissionManager>.Instance;

            // Only AttackLocator is checked; the other four locators are expected to be set along
            // with it. Caps are assigned before SetStatsBars so the bars redraw with them.
            if (AttackLocator != null)
            {
                AttackBar = AttackLocator.GetInstance<StatBar>();
                DefenseBar = DefenseLocator.GetInstance<StatBar>();
                LuckBar = LuckLocator.GetInstance<StatBar>();
                DiplomacyBar = DiplomacyLocator.GetInstance<StatBar>();
                ScienceBar = ScienceLocator.GetInstance<StatBar>();

                AttackBar.CapBarCount = GetCap(StatType.Attack);
                DefenseBar.CapBarCount = GetCap(StatType.Defense);
                DiplomacyBar.CapBarCount = GetCap(StatType.Diplomacy);
                ScienceBar.CapBarCount = GetCap(StatType.Science);
                LuckBar.CapBarCount = GetCap(StatType.Luck);

                SetStatsBars();
            }


            // Each Update*Score call both writes its row's texts and returns that row's points.
            var totalPoints = 0f;

            totalPoints += UpdateStatScore(player, mission);
            totalPoints += UpdateFoodScore(player, mission);
            totalPoints += UpdateFuelScore(player, mission);
            totalPoints += UpdateCrewScore(player, mission);
            totalPoints += UpdateHullScore(player, mission);

            // The cast applies before the doubling. Example: 1234.5 points shows 1234 on failure;
            // on success it shows 2468, while SuccessDisplayTotalScore shows the undoubled 1234.5.
            var score = 0;
            if (BaseSingletonManager<GameManager>.Instance.GameOver)
            {
                score = (int) totalPoints;
            }
            else
            {
                SuccessDisplayTotalScore.text = totalPoints.ToString();
                score = (int) totalPoints * 2;
            }
            GrandTotalPointsTxt.text = score.ToString();
        }

        private float UpdateStatScore(PlayerManager player, MissionManager mission)
        {
            // Example: a combined stat score of 7 gives 7 × 500 = 3500 points, with no mission
            // multiplier.
            var points = _statPointValue * player.GetCombinedStatScore();

            StatsPointValTxt.text = "x" + _statPointValue;
            StatsTotalAmountTxt.text = player.GetCombinedStatScore().ToString();
            StatsTotalPoints.text = points.ToString();

            return points;
        }

        private float UpdateFoodScore(PlayerManager player, MissionManager mission)
        {
            // Food is rounded up, so 2.1 counts as 3. The multiplier comes from the first mission
            // goal, which means the mission needs at least one goal.
            var food = Mathf.CeilToInt(player.Resources.Food);
            var points = _foodPointValue * food * mission.CurrentMission.Goals[0].Multiplier;

            FoodPointValTxt.text = "x" + _foodPointValue;
            FoodAmountTxt.text = food.ToString();
            FoodMultiplierTxt.text = "x" + mission.CurrentMission.Goals[0].Multiplier;
            FoodTotalPointsTxt.text = points.ToString();

            return points;
        }

        private float UpdateFuelScore(PlayerManager player, MissionManager mission)
        {
            var multiplier = mission.CurrentMission.MultiplierForGoal(MissionGoalType.Fuel);
            // Fuel is used unrounded. Example: 40 fuel with multiplier 2 gives 3 × 40 × 2 = 240.
            var points = _fuelPointValue * player.Resources.Fuel * multiplier;

            FuelPointValTxt.text = "x" + _fuelPointValue;
            FuelAmountTxt.text = player.Resources.Fuel.ToString();
            FuelMultiplierTxt.text = "x" + multiplier;
            FuelTotalPointsTxt.text = points.ToString();

            return points;
        }

        private float UpdateCrewScore(PlayerManager player, MissionManager mission)
        {
            // Crew is rounded up like food, at 200 points per crew member.
            var crew = Mathf.CeilToInt(player.Resources.Crew);
            var multiplier = mission.CurrentMission.MultiplierForGoal(MissionGoalType.Crew);
            var points = _crewPointValue * crew * multiplier;

            CrewPointValTxt.text = "x" + _crewPointValue;
            CrewAmountTxt.text = crew.ToString();
            CrewMultiplierTxt.text = "x" + multiplier;
            CrewTotalPointsTxt.text = points.ToString();

            return points;
        }

        private float UpdateHullScore(PlayerManager player, MissionManager mission)
        {
            var multiplier = mission.CurrentMission.MultiplierForGoal(MissionGoalType.Hull);
            // Points use the raw hull value, while the amount text rounds up. Example: hull 2.5
            // shows 3 but scores 2000 × 2.5 = 5000 times the multiplier.
            var points = _hullPointValue * player.CurrentShip.Hull * multiplier;

            HullPointValTxt.text = "x" + _hullPointValue;
            HullAmountTxt.text = Mathf.CeilToInt(player.CurrentShip.Hull).ToString();
            HullMultiplierTxt.text = "x" + multiplier;
            HullTotalPointsTxt.text = points.ToString();

            return points;
        }

        public void ShowMissionResult(List<string> results)
        {
            Mission mission = BaseSingletonManager<MissionManager>.Instance.CurrentMission;
            // This description is kept on success; on failure it is overwritten below.
            MissionEndDescription.text = mission.EndOfMissionDescription;

            // Result texts are matched to slots by index. Slots beyond the result count are
            // hidden, and any results beyond the slot count are not shown.
            for (int i = 0 ; i < GoalsDescriptions.Count; i++)
            {
                if (i < results.Count)
                {
                    GoalsDescriptions[i].text = results[i];
                    GoalsDescriptions[i].gameObject.SetActive(true);
                }
                else
                {
                    GoalsDescriptions[i].gameObject.SetActive(false);
                }
            }

            // UpdateScore reads GameOver itself too, so the score and the display branch below
            // agree on the outcome.
            UpdateScore();
            if (BaseSingletonManager<GameManager>.Instance.GameOver)
            {
                FailureDisplay.SetActive(true);
                SuccessDisplay.SetActive(false);

                MissionEndTitle.text = FailureTitle;
                Background.color = FailureColor;
                BottomBackground.color = FailureColor;
                BaseSingletonManager<UIManager>.Instance.MainMenu.ShowFailBridgeAnimation();

                var reason = BaseSingletonManager<GameManager>.Instance.GameOverReason;

                // The reason is matched by substring in order: "Fuel" first, then "Hull"; any
                // other reason gets the crew-loss text.
                if (reason.Contains("Fuel"))
                {
                    MissionEndDescription.text = FailureDesc +
                                       " You've run out of fuel, and it doesn't look like anyone's going to stop to help out. You and the crew slowly starve to death. Bummer.";
                }
                else if (reason.Contains("Hull"))
                {
                    MissionEndDescription.text = FailureDesc +
                                       " With one last shudder, your ship explodes. It'd be a pretty spectacular light show if you weren't on board.";
                }
                else
                {
                    MissionEndDescription.text = FailureDesc +
                                       " With nobody left to run the ship, things begin to fall apart rapidly. Before long, you find yourself marooned on a passing asteroid.";
                }
            }
            else
            {
                FailureDisplay.SetActive(false);
                SuccessDisplay.SetActive(true);

                MissionEndTitle.text = SuccessTitle;
                Background.color = SuccessColor;
                BottomBackground.color = SuccessColor;
                BaseSingletonManager<UIManager>.Instance.MainMenu.ShowSuccessBridgeAnimation();
            }

            Show();
        }

        public override void OnButtonClicked(OTButton button)
        {
            // The hide callback is cleared before Hide, then the game state machine is asked to
            // move to GreenlightReminder.
            OnHideCallback = null;
            Hide();
            BaseSingletonManager<GameManager>.Instance.FSM.Request(GameManager.GameState.GreenlightReminder);
        }

        public void SetStatsBars()
        {
            // Each bar gets its ship and crew contributions separately, then UpdateBar redraws it.
            AttackBar.ShipBarCount = GetShipContribution(StatType.Attack);
            AttackBar.CrewBarCount = GetCrewContribution(StatType.Attack);
            DefenseBar.ShipBarCount = GetShipContribution(StatType.Defense);
            DefenseBar.CrewBarCount = GetCrewContribution(StatType.Defense);
            DiplomacyBar.ShipBarCount = GetShipContribution(StatType.Diplomacy);
            DiplomacyBar.CrewBarCount = GetCrewContribution(StatType.Diplomacy);
            LuckBar.ShipBarCount = GetShipContribution(StatType.Luck);
            LuckBar.CrewBarCount = GetCrewContribution(StatType.Luck);
            ScienceBar.ShipBarCount = GetShipContribution(StatType.Science);
            ScienceBar.CrewBarCount = GetCrewContribution(StatType.Science);

            AttackBar.UpdateBar();
            DefenseBar.UpdateBar();
            DiplomacyBar.UpdateBar();
            LuckBar.UpdateBar();
            ScienceBar.UpdateBar();
        }


        /// <summary>
        /// These three lookups are virtual, so a subclass can supply other values for the bars.
        /// </summary>
        protected virtual int GetShipContribution(StatType type)
        {
            return BaseSingletonManager<PlayerManager>.Instance.GetShipContribution(type);
        }

        protected virtual int GetCrewContribution(StatType type)
        {
            return BaseSingletonManager<PlayerManager>.Instance.GetCrewContribution(type);
        }

        protected virtual int GetCap(StatType type)
        {
            // StatType.None and any unlisted type leave the cap at 0.
            var cap = 0;
            switch (type)
            {
                case StatType.Attack:
                    cap = PlayerManager.AttackCap;
                    break;
                case StatType.Defense:
                    cap = PlayerManager.DefenseCap;
                    break;
                case StatType.Diplomacy:
                    cap = PlayerManager.DiplomacyCap;
                    break;
                case StatType.Luck:
                    cap = PlayerManager.LuckCap;
                    break;
                case StatType.Science:
                    cap = PlayerManager.ScienceCap;
                    break;
                case StatType.None:
                    break;
            }

            return cap;
        }

        #region Cross-scene Messages

        /// <summary>
        /// Does nothing on the cross-scene game-over message.
        /// </summary>
        public override void OnGameOver(string reason)
        {
        }

        #endregion
    }
}
