/*
 * Plays the game end to end through StandIn and checks the managers' singletons (GameManager,
 * PlayerManager, MissionManager, UIManager) and the rendered screen text. The helpers build on one
 * another. StartGame seeds and starts the scene. ToShipPicker goes from the title to the ship
 * cards, ToVoyage picks a ship and officers, and PlayToMissionEnd answers screens until the result
 * shows. Each helper expects the state the one before it leaves. The Jobs tests follow a player's
 * clicks, while the Rules tests call manager methods directly with hand-built data. EngineTest
 * clears objects, managers and listeners around each test, so nothing carries over between tests.
 */
using System.Collections.Generic;
using System.Linq;
using LanleVan.Framework.Configuration;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Messenger;
using LanleVan.Framework.Sound;
using LanleVan.Framework.Utility;
using LanleVan.OrionTrail.Game;
using LanleVan.OrionTrail.Inventory;
using LanleVan.OrionTrail.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = LanleVan.OrionTrail.Game.GameManager.GameState;

namespace LanleVan.Tests
{
    /// <summary>
    /// The game through its start and the player's actions, as a person plays it.
    /// </summary>
    public class GameTests : EngineTest
    {
        #region Driving the game
        /// <summary>
        /// Read fresh from GameManager on each access, so it only works once StartGame has
        /// registered the managers.
        /// </summary>
        private static State CurrentState { get { return GameManager.Instance.FSM.CurrentState; } }
        private static PlayerManager Player { get { return PlayerManager.Instance; } }

        /// <summary>
        /// Seeding comes before Start so the mission and officer offers and the encounter rolls
        /// repeat from run to run. Tests pass another seed to get another course of play. The
        /// one-second Run lets the managers become ready and the title screen appear.
        /// </summary>
        private static void StartGame(int seed = 1)
        {
            StandIn.Seed(seed);
            StandIn.Start(typeof(GameScene).Assembly);
            StandIn.Run(1f);
        }

        /// <summary>
        /// Fails the test, with the action text as the message, when StandIn.Do returns false.
        /// Otherwise it returns the screen after the action so callers can assert on it.
        /// </summary>
        private static string Act(string action)
        {
            Assert.True(StandIn.Do(action), action);
            return StandIn.Screen();
        }

        /// <summary>
        /// Searches inactive children too, so cards hidden by an earlier pick are still found.
        /// First throws when no card under "Scene" has the name.
        /// </summary>
        private static T Card<T>(string name) where T : Component
        {
            return GameObject.Find("Scene").GetComponentsInChildren<T>(true).First(c => c.name == name);
        }

        /// <summary>
        /// The empty action is the "any key" that replaces the title prompt with the buttons. Then
        /// the first mission and the first captain are picked.
        /// </summary>
        private static void ToShipPicker()
        {
            Act("");
            Act("click Play");
            Act("click Mission1");
            Act("click Captain1");
        }

        /// <summary>Picks the named ship (or the first card), then the first officer of each page; the last pick starts the voyage.</summary>
        private static void ToVoyage(string ship = null, bool lastOfficer = true)
        {
            ToShipPicker();
            // A ship is looked up by its data Name, and its card's object name is what gets
            // clicked. Without a name, the first card is used.
            Act("click " + (ship == null ? "Ship1" : Object.FindObjectsOfType<ShipCard>().First(c => c._data.Name == ship).name));
            Act("click Officer1");
            Act("click Officer1");
            // With lastOfficer false, the third officer page stays open. The caller can then read
            // state or settings before the voyage starts.
            if (lastOfficer)
                Act("click Officer1");
        }

        /// <summary>Answers every screen with its first option until the mission result shows.</summary>
        private static string PlayToMissionEnd()
        {
            // Takes the first matching button in a fixed priority, Option1, then OK, then
            // Officer1. If none shows, it waits five seconds. The cap of 200 rounds stops an
            // endless loop, and the assert below then fails the test.
            string screen = StandIn.Screen();
            for (int i = 0; i < 200 && !UIManager.Instance.MissionResult.IsDisplayed; i++)
            {
                if (screen.Contains("[Option1]")) screen = Act("click Option1");
                else if (screen.Contains("[OK]")) screen = Act("click OK");
                else if (screen.Contains("[Officer1]")) screen = Act("click Officer1");
                else screen = Act("wait 5");
            }
            Assert.True(UIManager.Instance.MissionResult.IsDisplayed);
            return screen;
        }

        /// <summary>
        /// Null when no clip is playing; otherwise the clip's name.
        /// </summary>
        private static string Music { get { AudioClip clip = SoundManager.Instance.GetCurrentMusic(); return clip == null ? null : clip.name; } }
        #endregion

        #region Jobs
        [Fact]
        public void Start_ReachesTheTitleScreenWithEveryManagerReady()
        {
            StartGame();

            // CheckStatus reports Ready only after every registered manager has finished starting.
            Assert.Equal(ManagerStatus.Ready, GlobalManager.CheckStatus());
            Assert.True(GlobalManager.IsRegistered<SoundManager>() && GlobalManager.IsRegistered<AudioClipSettingsManager>()
                        && GlobalManager.IsRegistered<GameManager>() && GlobalManager.IsRegistered<UIManager>()
                        && GlobalManager.IsRegistered<PlayerManager>() && GlobalManager.IsRegistered<InventoryManager>()
                        && GlobalManager.IsRegistered<MissionManager>());
            Assert.Equal(State.ShowingTitleScreen, CurrentState);
            string screen = StandIn.Screen();
            // Before any key is pressed, the title shows only the prompt, not the Play button.
            Assert.Contains("PRESS ANY KEY", screen);
            Assert.DoesNotContain("[Play]", screen);
            // No errors may have been logged during start-up.
            Assert.Empty(StandIn.Errors);

            // A second manager of a registered type fails to initialize and leaves the registered
            // one in place.
            PlayerManager player = Player;
            // A second PlayerManager is added on a new object. Its Initialize throws
            // InvalidOperationException, and Instance still returns the first one.
            PlayerManager duplicate = new GameObject("Duplicate").AddComponent<PlayerManager>();
            Assert.Throws<System.InvalidOperationException>(() => duplicate.Initialize());
            Assert.Same(player, Player);
        }

        [Fact]
        public void Title_AnyKeyShowsTheButtonsThatOpenInstructionsLinksAndPlay()
        {
            StartGame();
            string screen = Act("");
            Assert.Contains("[Play]", screen);
            Assert.DoesNotContain("PRESS ANY KEY", screen);

            // The instructions panel opens and then closes again from its own button.
            Assert.Contains("Pick a mission", Act("click Instructions"));
            Assert.DoesNotContain("Pick a mission", Act("click CloseInstructions"));
            // The link buttons report the URL they opened on the screen.
            Assert.Contains("Opened URL: " + ExternalLinks.GREENLIGHT_URL, Act("click Greenlight"));
            Assert.Contains("Opened URL: " + ExternalLinks.BANDCAMP_URL, Act("click Bandcamp"));

            Assert.Contains("CHOOSE A MISSION", Act("click Play"));
            Assert.Equal(State.PickingMission, CurrentState);
        }

        [Fact]
        public void MissionPicker_OffersThreeMissionsAndSetsTheChosenOne()
        {
            StartGame();
            Act("");
            string screen = Act("click Play");
            // Every MissionCard in the scene is read, so the three must hold different missions,
            // and each name must appear on the screen.
            List<Mission> offered = Object.FindObjectsOfType<MissionCard>().Select(c => c._data).ToList();
            Assert.Equal(3, offered.Distinct().Count());
            Assert.All(offered, m => Assert.Contains(m.Name, screen));

            // The card's data is read before the click so it can be compared with what
            // MissionManager stores.
            Mission chosen = Card<MissionCard>("Mission2")._data;
            Assert.Contains("CHOOSE A CAPTAIN", Act("click Mission2"));
            Assert.Same(chosen, MissionManager.Instance.CurrentMission);
            // Picking a mission also switches the music to the MissionIntro clip.
            Assert.Equal("MissionIntro", Music);
            Assert.Equal(State.PickingCaptain, CurrentState);
        }

        [Fact]
        public void CaptainPicker_SetsTheCaptainShownOnTheHud()
        {
            StartGame();
            Act("");
            Act("click Play");
            Act("click Mission1");
            Officer chosen = Card<OfficerCard>("Captain2")._data;

            string screen = Act("click Captain2");

            Assert.Same(chosen, Player.CurrentCaptain);
            // The HUD prints its label and then the captain's name on the next line. Carriage
            // returns are stripped so either line ending matches.
            Assert.Contains("[HudCaptain]\n" + chosen.Name, screen.Replace("\r", ""));
            // The unpicked captain card is hidden while the picked one stays active.
            Assert.False(Card<OfficerCard>("Captain1").gameObject.activeSelf);
            Assert.True(Card<OfficerCard>("Captain2").gameObject.activeSelf);
            Assert.Equal(State.PickingShip, CurrentState);
        }

        [Fact]
        public void ShipPicker_SetsTheShipAndItsStartingResources()
        {
            StartGame();
            ToShipPicker();
            ShipCard card = Card<ShipCard>("Ship3");
            Ship ship = card._data;
            // Before any pick, the card already shows the ship's starting fuel.
            Assert.Equal(ship.StartingFuel.ToString(), card.Fuel.text);

            string screen = Act("click Ship3");

            Assert.Same(ship, Player.CurrentShip);
            // Fuel, food and crew are copied from the ship's starting values. The HUD then shows
            // fuel as current over cap, e.g. "40/60".
            Assert.Equal(ship.StartingFuel, Player.Resources.Fuel);
            Assert.Equal(ship.StartingFood, Player.Resources.Food);
            Assert.Equal(ship.StartingCrew, Player.Resources.Crew);
            Assert.Contains(ship.StartingFuel + "/" + ship.FuelCap, screen);
            Assert.Equal(State.PickingOfficers, CurrentState);
        }

        [Fact]
        public void OfficerPicker_OffersNineOfficersOnThreePagesThenStartsTheMission()
        {
            StartGame();
            ToShipPicker();
            Act("click Ship1");
            List<Officer> offered = new List<Officer>(), chosen = new List<Officer>();
            // Each page offers three new officers on the cards Officer1 to Officer3. The loop
            // picks Officer1 on page one, Officer2 on page two and Officer3 on page three, so the
            // order of picks can be checked.
            for (int page = 1; page <= 3; page++)
            {
                offered.AddRange(new[] { "Officer1", "Officer2", "Officer3" }.Select(n => Card<OfficerCard>(n)._data));
                chosen.Add(Card<OfficerCard>("Officer" + page)._data);
                Assert.True(StandIn.Click("Officer" + page));
            }

            // Nine different officers across three pages means no officer repeats between pages.
            Assert.Equal(9, offered.Distinct().Count());
            Assert.Equal(chosen, Player.CurrentOfficers);
            Assert.Equal(State.Traveling, CurrentState);
            // Starting the mission rolls between 1 and 13 encounters.
            Assert.InRange(MissionManager.Instance.GetTotalRolledEncounters(), 1, 13);
            Transform ship = UIManager.Instance.MainMenu.TravelingShip.transform;
            StandIn.Run(1f);
            Assert.True(ship.position.x < 600f);

            // Ten more seconds of travel reach the first encounter.
            StandIn.Run(10f);
            Assert.Equal(State.Encounter, CurrentState);

            // Seven ids: the last page shows one card and closes after its pick; two ids: one page.
            OfficerPickerUI picker = UIManager.Instance.OfficerPicker;
            // Seven ids are split into pages of three, three and one. Two clicks on Officer1 take
            // offered[0] and offered[3], and the last page shows only Officer1.
            picker.Show();
            picker.SetOfficerPicker(offered.Take(7).Select(o => o.ID).ToList());
            Assert.True(StandIn.Click("Officer1") && StandIn.Click("Officer1"));
            Assert.False(Card<OfficerCard>("Officer2").gameObject.activeSelf);
            Assert.True(StandIn.Click("Officer1"));
            Assert.False(picker.IsDisplayed);
            // Skip(3) passes over the three officers picked when the voyage began; new picks are
            // appended after them.
            Assert.Equal(new[] { offered[0], offered[3], offered[6] }, Player.CurrentOfficers.Skip(3));
            picker.Show();
            // Two ids fit one page, and the single pick closes the picker.
            picker.SetOfficerPicker(offered.Take(2).Select(o => o.ID).ToList());
            Assert.True(StandIn.Click("Officer2"));
            Assert.False(picker.IsDisplayed);
            Assert.Equal(new[] { offered[0], offered[3], offered[6], offered[1] }, Player.CurrentOfficers.Skip(3));
        }

        [Fact]
        public void Travel_UsesFuelAndFoodEachTickThenCrewWhenFoodIsOut()
        {
            StartGame();
            // The last officer is left unpicked so the settings can be read. That click then
            // starts travel, and the resources are captured right after it.
            ToVoyage("Long Hauler", false);
            MissionSettings settings = Config.Get<MissionSettings>();
            Assert.True(StandIn.Click("Officer1"));
            int fuel = Player.Resources.Fuel;
            float food = Player.Resources.Food, crew = Player.Resources.Crew;

            StandIn.Run(settings.SecondsPerTravelingTicks);
            // The per-tick rates are added to the resources, so their sign sets the direction.
            // Food drops by the base rate plus a per-crew rate times the crew. For example, with
            // 10 crew, a base of -1 and -0.1 per crew, the loss is -2 per tick. Floats are
            // compared to three decimals.
            Assert.Equal(fuel + settings.FuelComsuptionRatePerTick, Player.Resources.Fuel);
            Assert.Equal(food + settings.BaseFoodComsuptionRatePerTick + settings.PerCrewComsuptionRatePerTick * crew, Player.Resources.Food, 3);
            Assert.Equal(Player.Resources.Fuel + "/" + Player.CurrentShip.FuelCap, UIManager.Instance.MainMenu.Fuel.text);
            Assert.True(UIManager.Instance.MainMenu.Background.ShouldScroll);

            // With food emptied, the next tick leaves food at 0 rather than below it and takes
            // from the crew instead. That loss is the base crew rate plus the per-crew crew rate
            // times the crew.
            Player.Resources.Food = 0f;
            StandIn.Run(settings.SecondsPerTravelingTicks);
            Assert.Equal(0f, Player.Resources.Food);
            Assert.Equal(crew + settings.BaseCrewComsuptionRatePerTick + settings.CrewPerCrewComsuptionRatePerTick * crew, Player.Resources.Crew, 3);

            // Six more seconds reach an encounter, and the background stops scrolling there.
            StandIn.Run(6f);
            Assert.False(UIManager.Instance.MainMenu.Background.ShouldScroll);
            Assert.Equal(State.Encounter, CurrentState);

            // Each loss plays its animation on a group that is shown (food first refilled, as it was emptied above).
            ResourceComsuptionUI consumption = UIManager.Instance.MainMenu.ResourceComsuption;
            Player.UpdateFuel(-1);
            Assert.True(consumption.FuelComsuptionParent.animation.IsPlaying("FuelLoss"));
            // Food is refilled first so there is food to lose and the food group's loss animation
            // can play.
            Player.UpdateFood(5f);
            Player.UpdateFood(-1f);
            Assert.True(consumption.FoodComsuptionParent.animation.IsPlaying("FoodLoss") && consumption.FoodIcon.animation.IsPlaying("FoodLossIcon"));
            // The food animation is stopped so the next assertion shows that a crew loss starts
            // the same FoodLoss animation again, with the crew icon shown.
            consumption.FoodComsuptionParent.animation.Stop();
            Player.UpdateCrew(-1f);
            Assert.True(consumption.FoodComsuptionParent.animation.IsPlaying("FoodLoss") && consumption.CrewIcon.activeInHierarchy);
        }

        [Fact]
        public void Encounter_RollsTheStatPicksTheOutcomeAndAppliesItsEffects()
        {
            StartGame();
            ToVoyage("Long Hauler");
            Assert.Equal(State.Encounter, CurrentState);
            // Jumps straight to a fixed encounter whose first option the test expects to read
            // "Fire back". The first option button carries that EncounterStats entry as its data.
            MissionManager.Instance.ShowNextStep(new SerializableLong(502UL));
            EncounterStats stat = (EncounterStats)UIManager.Instance.StatEncounter.OptionsBtn[0].data;
            Assert.Equal("Fire back", stat.Description);
            // The bonus is the player's current value for the rolled stat type, and the roll is
            // read after the click.
            int bonus = Player.GetCurrentValue(stat.Type);
            int fuel = Player.Resources.Fuel, hull = Player.CurrentShip.Hull;

            string screen = Act("click Option1");

            int roll = MissionManager.Instance.RollResult;
            // The outcome is the first one whose range contains roll plus bonus. For example, a
            // roll of 9 with a bonus of 4 picks the outcome covering 13.
            StatOutcomes outcome = stat.Outcomes.First(o => o.InRange(roll + bonus));
            EncounterResultUI result = UIManager.Instance.EncounterResult;
            Assert.Equal(new[] { roll.ToString(), bonus.ToString(), (roll + bonus).ToString() }, new[] { result.StatRoll.text, result.Bonus.text, result.Total.text });
            Assert.Contains(outcome.Description, screen);
            // Of the five stat names, only the rolled stat's name appears on the screen.
            Assert.Equal(new[] { stat.Type.ToString().ToUpper() }, new[] { "ATTACK", "DEFENSE", "SCIENCE", "DIPLOMACY", "LUCK" }.Where(screen.Contains));
            Assert.Contains(outcome.ResultDescription, Act("click OK"));
            // A phrase naming the ship and a resource is listed once under the ship.
            result.Effects.ParseAndSetImages("Ship Hull -1");
            Assert.Equal(1, result.Effects.Portraits[0].GetComponent<EncounterResultIconManager>().Hull.Count(h => h.activeSelf));
            // For this encounter, a total of 13 or more adds 30 fuel, and anything lower costs one
            // hull point.
            Assert.Equal(roll + bonus >= 13 ? new[] { fuel + 30, hull } : new[] { fuel, hull - 1 }, new[] { Player.Resources.Fuel, Player.CurrentShip.Hull });
            Act("click OK");
            // The second OK closes the result and moves on without returning to officer picking.
            Assert.NotEqual(State.PickingOfficers, CurrentState);
            Assert.False(result.IsDisplayed);
        }

        [Fact]
        public void AwayMission_RollsTheChosenOfficersStatAndChangesOnlyThatOfficer()
        {
            StartGame();
            ToVoyage("Long Hauler");
            // A fixed encounter that asks the player to choose an officer.
            MissionManager.Instance.ShowNextStep(new SerializableLong(514UL));
            Assert.Contains("CHOOSE AN OFFICER", StandIn.Screen());
            Officer away = Player.CurrentOfficers[1];
            // The away officer's Science is set to 1 so the shown bonus must be exactly that
            // officer's stat. The others' values are recorded to check they stay untouched.
            away.CurrentStats.First(s => s.type == StatType.Science).value = 1;
            Dictionary<Officer, int> before = Player.CurrentOfficers.ToDictionary(o => o, o => o.GetStatValue(StatType.Science));

            Assert.Contains("Boarding Party", Act("click Officer2"));
            Assert.Same(away, MissionManager.Instance.AwayMissionOfficer);
            Act("click Option2");

            // The bonus comes only from the chosen officer. That officer's Science is then changed
            // by the outcome, and the mission flag is cleared afterwards.
            Assert.Equal("1", UIManager.Instance.EncounterResult.Bonus.text);
            Assert.NotEqual(1, away.GetStatValue(StatType.Science));
            Assert.All(Player.CurrentOfficers.Where(o => o != away), o => Assert.Equal(before[o], o.GetStatValue(StatType.Science)));
            Assert.False(MissionManager.Instance.AwayMissionActive);
        }

        [Fact]
        public void MissionEnd_ShowsGoalsAndScoreThenTheReminderWhosePlayAgainStartsANewGame()
        {
            // Seed 4 with the Long Hauler plays to a successful end.
            StartGame(4);
            ToVoyage("Long Hauler");
            string screen = PlayToMissionEnd();

            Mission mission = MissionManager.Instance.CurrentMission;
            // Each goal's text is picked by matching the final resource, cast to int, against that
            // goal's outcome ranges. Goals[0] is matched on food and Goals[2] on crew.
            Assert.Contains(mission.Goals[0].outcomes.First(o => o.InRange((int)Player.Resources.Food)).Description, screen);
            Assert.Contains(mission.Goals[2].outcomes.First(o => o.InRange((int)Player.Resources.Crew)).Description, screen);
            // The expected score gives 500 per combined stat point and 100 per food, rounded up.
            // It adds 3 per fuel, 200 per crew rounded up and 2000 per hull point, each times its
            // goal multiplier.
            float points = 500f * Player.GetCombinedStatScore()
                           + 100f * Mathf.CeilToInt(Player.Resources.Food) * mission.Goals[0].Multiplier
                           + 3f * Player.Resources.Fuel * mission.MultiplierForGoal(MissionGoalType.Fuel)
                           + 200f * Mathf.CeilToInt(Player.Resources.Crew) * mission.MultiplierForGoal(MissionGoalType.Crew)
                           + 2000f * Player.CurrentShip.Hull * mission.MultiplierForGoal(MissionGoalType.Hull);
            Assert.False(GameManager.Instance.GameOver);
            // On success the truncated total is doubled. For example, 1234.5 points becomes 1234
            // and then shows as "2468".
            Assert.Equal(((int)points * 2).ToString(), UIManager.Instance.MissionResult.GrandTotalPointsTxt.text);
            Assert.Contains("MISSION COMPLETE", screen);
            Assert.Equal("Success", Music);

            // OK leads to the reminder screen, which has its own music and leaves the fader
            // inactive.
            screen = Act("click OK");
            Assert.Equal(State.GreenlightReminder, CurrentState);
            Assert.Contains("[PlayAgain]", screen);
            Assert.Equal("TheirContinuingMission", Music);
            Assert.False(CustomScreenFader.Instance.gameObject.activeSelf);

            // A fade replaced before its end stops waiting, so its callback does not fire when a
            // later fade reaches its alpha.
            CustomScreenFader fader = CustomScreenFader.Instance;
            int replaced = 0, last = 0;
            // FadeOut runs for one second and finishes. The two-second FadeIn that follows is
            // replaced after one second by another FadeOut. A final one-second FadeIn then
            // completes. Only that last callback runs, and the fader is deactivated once it has
            // faded back in.
            fader.FadeOut(1f, () => { });
            StandIn.Run(2f);
            fader.FadeIn(2f, () => replaced++);
            StandIn.Run(1f);
            fader.FadeOut(1f, () => { });
            StandIn.Run(2f);
            // While faded out, the fader object stays active.
            Assert.True(fader.gameObject.activeSelf);
            fader.FadeIn(1f, () => last++);
            StandIn.Run(2f);
            Assert.Equal(new[] { 0, 1 }, new[] { replaced, last });
            Assert.False(fader.gameObject.activeSelf);

            // Play Again returns to the mission picker with no ship and no officers.
            Assert.Contains("CHOOSE A MISSION", Act("click PlayAgain"));
            Assert.Equal(State.PickingMission, CurrentState);
            Assert.Null(Player.CurrentShip);
            Assert.Empty(Player.CurrentOfficers);
        }

        [Fact]
        public void GameOver_RunningOutOfFuelEndsTheMissionAsAFailureWithItsReason()
        {
            StartGame();
            // With seed 1, the Rust Bucket runs out of fuel before the mission ends.
            ToVoyage("Rust Bucket");
            string screen = PlayToMissionEnd();

            Assert.True(GameManager.Instance.GameOver);
            Assert.Equal("Fuel", GameManager.Instance.GameOverReason);
            Assert.Contains("MISSION FAILED", screen);
            Assert.Contains("run out of fuel", screen);
            // After a game over the encounter panel is closed. Twelve more seconds bring no new
            // encounter, and the background does not scroll.
            Assert.False(UIManager.Instance.StatEncounter.IsDisplayed);
            StandIn.Run(12f);
            Assert.NotEqual(State.Encounter, CurrentState);
            Assert.False(UIManager.Instance.MainMenu.Background.ShouldScroll);
        }

        [Fact]
        public void Music_ChangesClipOverTheEncountersAgainAfterALostMission()
        {
            StartGame();
            Assert.Equal("Opening", Music);
            ToVoyage("Rust Bucket");
            Assert.Equal("MissionIntro", Music);
            PlayToMissionEnd();
            Assert.Equal("Failure", Music);
            Act("click OK");
            Assert.Equal("TheirContinuingMission", Music);

            // A clip change left waiting by the lost mission must not stop the next mission's.
            Act("click PlayAgain");
            Act("click Mission1");
            Act("click Captain1");
            Act("click Ship1");
            Act("click Officer1");
            Act("click Officer1");
            Act("click Officer1");
            Assert.Equal("MissionIntro", Music);
            // After 25 seconds a clip whose name starts with "Voyage" must be playing. The change
            // left pending by the lost mission must not stop it.
            StandIn.Run(25f);
            Assert.StartsWith("Voyage", Music);
        }

        [Fact]
        public void Hud_SplitsStatBarsAndBringsInAndDismissesOfficerCards()
        {
            StartGame();
            ToVoyage("Rust Bucket");
            // The attack bar is split by sprite. Ticks using ShipBarTick count the ship's share,
            // and ticks using CrewBarTick count the crew's. Inactive images are included.
            StatBar bar = UIManager.Instance.MainMenu.AttackLocator.GetInstance<StatBar>();
            Image[] ticks = bar.GetComponentsInChildren<Image>(true);
            Assert.Equal(Player.GetShipContribution(StatType.Attack), ticks.Count(t => t.sprite == bar.ShipBarTick));
            Assert.Equal(Player.GetCrewContribution(StatType.Attack), ticks.Count(t => t.sprite == bar.CrewBarTick));
            Assert.Equal(Color.red, UIManager.Instance.MainMenu.Fuel.color);
            Assert.Equal(Color.black, UIManager.Instance.MainMenu.Food.color);

            Animation first = Card<OfficerCard>("HudOfficer1").animation, second = Card<OfficerCard>("HudOfficer2").animation;
            // Pressing a card brings it in. Pressing another dismisses the first and brings in the
            // second, and pressing the shown card again dismisses it.
            StandIn.Click("HudOfficer1");
            Assert.True(first.IsPlaying("BringIn"));
            StandIn.Click("HudOfficer2");
            Assert.True(first.IsPlaying("Dismiss") && second.IsPlaying("BringIn"));
            StandIn.Click("HudOfficer2");
            Assert.True(second.IsPlaying("Dismiss"));

            // Once an officer leaves, a press plays on the card that now shows the next one.
            Player.RemoveOfficer(Player.CurrentOfficers[0].ID);
            UIManager.Instance.MainMenu.UpdateHUD();
            StandIn.Click("HudOfficer1");
            Assert.True(first.IsPlaying("BringIn") && !second.IsPlaying("BringIn"));

            // A bar destroyed by other code is made again when asked for.
            Object.DestroyImmediate(bar.gameObject);
            // Unity's == treats a destroyed object as null, so this checks that GetInstance built
            // a new bar.
            Assert.False(UIManager.Instance.MainMenu.AttackLocator.GetInstance<StatBar>() == null);
        }
        #endregion

        #region Rules
        [Fact]
        public void ParseResults_AppliesEachKeywordWithItsSign()
        {
            StartGame();
            ToVoyage("Long Hauler");
            // The captain is added to the officers so every person's stats can be set to 1, which
            // makes each expected value a small sum.
            List<Officer> people = Player.CurrentOfficers.Concat(new Officer[] { Player.CurrentCaptain }).ToList();
            foreach (Officer o in people)
                o.CurrentStats.ForEach(s => s.value = 1);
            Player.CurrentShip.CurrentStats.ForEach(s => s.value = 1);
            int fuel = Player.Resources.Fuel, hull = Player.CurrentShip.Hull;
            float food = Player.Resources.Food, crew = Player.Resources.Crew;

            // Effects are separated by "; ", and an entry with no known keyword, such as
            // "nothing", does nothing.
            MissionManager.Instance.ParseResults(new StatOutcomes
            {
                Effects = "Food -10; Fuel +20; Crew -2; Hull -1; Ship Attack +2; Captain Luck -1; Officer1 Science +1; Officer2 Defense +1; " +
                          "Officer3 Attack -1; RandomOfficer Attack +1; AllOfficers Diplomacy +1; AllPeople Luck +1; nothing"
            });

            Assert.Equal(food - 10, Player.Resources.Food);
            Assert.Equal(fuel + 20, Player.Resources.Fuel);
            Assert.Equal(crew - 2, Player.Resources.Crew);
            Assert.Equal(hull - 1, Player.CurrentShip.Hull);
            // Ship attack is 1 + 2 = 3. Captain luck is 1 - 1 + 1 = 1, from Captain Luck and
            // AllPeople. Captain diplomacy stays 1 because AllOfficers leaves the captain out.
            Assert.Equal(3, Player.CurrentShip.GetStatValue(StatType.Attack));
            Assert.Equal(1, Player.CurrentCaptain.GetStatValue(StatType.Luck));
            Assert.Equal(1, Player.CurrentCaptain.GetStatValue(StatType.Diplomacy));
            // The amount is the first run of digits, so "Officer2 Defense +1" adds 2.
            Assert.Equal(new[] { 2, 3 }, new[] { Player.CurrentOfficers[0].GetStatValue(StatType.Science), Player.CurrentOfficers[1].GetStatValue(StatType.Defense) });
            // Officer attack totals 3 + (-1 for Officer3) + (+1 for a random officer) = 3,
            // whichever officer is picked.
            Assert.Equal(3, Player.CurrentOfficers.Sum(o => o.GetStatValue(StatType.Attack)));
            // AllOfficers and AllPeople each raise every officer from 1 to 2.
            Assert.All(Player.CurrentOfficers, o => Assert.Equal(2, o.GetStatValue(StatType.Diplomacy)));
            Assert.All(Player.CurrentOfficers, o => Assert.Equal(2, o.GetStatValue(StatType.Luck)));
        }

        [Fact]
        public void EvaluateEncounterResult_MatchesRangesBranchesAndNoneStats()
        {
            StartGame();
            ToVoyage("Long Hauler");
            MissionManager missions = MissionManager.Instance;
            // A real encounter is used only as the context for hand-built stat entries.
            Encounter encounter = InventoryManager.Instance.Encounters.GetItem(new SerializableLong(505UL));

            // The test expects a range of -9 to -1 to miss the total, so no result panel opens.
            missions.EvaluateEncounterResult(new EncounterStats { Type = StatType.Luck, Outcomes = new List<StatOutcomes> { new StatOutcomes { MinValue = -9, MaxValue = -1, Effects = "Fuel +1" } } }, encounter);
            Assert.False(UIManager.Instance.EncounterResult.IsDisplayed);

            // A matching outcome with a branch opens the next step's stat encounter, named
            // "Haggling", instead of a result.
            missions.EvaluateEncounterResult(new EncounterStats { Type = StatType.Luck, Outcomes = new List<StatOutcomes> { new StatOutcomes { MinValue = 1, MaxValue = 99, hasBranch = true, NextStep = new SerializableLong(515UL) } } }, encounter);
            Assert.True(UIManager.Instance.StatEncounter.IsDisplayed);
            Assert.Equal("Haggling", UIManager.Instance.StatEncounter.Name.text);

            int fuel = Player.Resources.Fuel;
            // The encounter's first stat entry gives a roll of 0 and a total of 0, and its effect
            // adds 10 fuel.
            missions.EvaluateEncounterResult(encounter.EncounterStatsList[0], encounter);
            Assert.Equal(0, missions.RollResult);
            Assert.Equal("0", UIManager.Instance.EncounterResult.Total.text);
            Assert.Equal(fuel + 10, Player.Resources.Fuel);
        }

        [Fact]
        public void PlayerResources_ClampToTheShipAndEndTheGameOutsideAnEncounter()
        {
            StartGame();
            // The voyage is not started, so no encounter is running when the resources change.
            ToVoyage("Long Hauler", false);
            Ship ship = Player.CurrentShip;
            // Gains are clamped to the ship's FuelCap and CrewCap.
            Player.UpdateFuel(100000);
            Player.UpdateCrew(1000f);
            Assert.Equal(ship.FuelCap, Player.Resources.Fuel);
            Assert.Equal(ship.CrewCap, Player.Resources.Crew);
            // A food loss larger than the stock leaves food at 0 and takes the crew down to 0.
            // Outside an encounter this ends the game at once with the reason "Crew".
            Player.UpdateFood(-100000f);
            Assert.Equal(0f, Player.Resources.Food);
            Assert.Equal(0f, Player.Resources.Crew);
            Assert.Equal("Crew", GameManager.Instance.GameOverReason);
        }

        [Fact]
        public void PlayerResources_InAnEncounterLossWaitsForTheLoseCheckAndTheNextUpdate()
        {
            StartGame();
            ToVoyage("Long Hauler");
            Assert.Equal(State.Encounter, CurrentState);
            // In an encounter, hull is clamped to 0, but the game does not end yet.
            Player.UpdateHull(-1000);
            Assert.Equal(0, Player.CurrentShip.Hull);
            Assert.False(GameManager.Instance.GameOver);

            // The lose check followed by any later resource update is what sets game over, with
            // the reason "Hull".
            Player.CheckLoseConditions();
            Player.UpdateFuel(5);
            Assert.True(GameManager.Instance.GameOver);
            Assert.Equal("Hull", GameManager.Instance.GameOverReason);
        }

        [Fact]
        public void EvaluateEndMission_ScoresCrewGoalsOnTheCrewAndAFailureUndoubled()
        {
            StartGame();
            ToVoyage("Long Hauler");
            // Setting crew to 30 and sending the GameOver message with "Crew" runs the
            // end-of-mission evaluation directly.
            Player.Resources.Crew = 30f;
            Messenger.Send<string>("GameOver", "Crew");

            Assert.Equal("Most of the crew made it.", UIManager.Instance.MissionResult.GoalsDescriptions[2].text);
            MissionResultUI result = UIManager.Instance.MissionResult;
            // Each part is parsed as a float and truncated. Their sum equals the grand total, so a
            // failed mission is not doubled.
            int total = new[] { result.StatsTotalPoints, result.FoodTotalPointsTxt, result.FuelTotalPointsTxt, result.CrewTotalPointsTxt, result.HullTotalPointsTxt }.Sum(t => (int)float.Parse(t.text));
            Assert.Equal(total.ToString(), result.GrandTotalPointsTxt.text);
            Assert.Contains("nobody left to run the ship", result.MissionEndDescription.text);
        }

        [Fact]
        public void Reset_GivesOfficersAndShipsTheirOriginalStatsAgain()
        {
            StartGame();
            ToVoyage("Long Hauler");
            Officer officer = Player.CurrentOfficers[0];
            Ship ship = Player.CurrentShip;
            int officerScience = officer.GetStatValue(StatType.Science), shipLuck = ship.GetStatValue(StatType.Luck);
            // The stat is moved down when it is above 0 and up otherwise, so the change is always
            // visible before Reset.
            officer.UpdateCurrentStatValue(StatType.Science, officerScience > 0 ? -1 : 1);
            ship.UpdateCurrentStatValue(StatType.Luck, shipLuck > 0 ? -1 : 1);

            officer.Reset();
            ship.Reset();

            Assert.Equal(officerScience, officer.GetStatValue(StatType.Science));
            Assert.Equal(shipLuck, ship.GetStatValue(StatType.Luck));
            // ResetStats on the whole player must not throw.
            Assert.Null(Record.Exception(() => Player.ResetStats()));
        }

        [Fact]
        public void StatEncounter_ShowsPrimariesFirstAndSkipsBlankOptions()
        {
            StartGame();
            ToVoyage("Long Hauler");
            StatEncounterUI ui = UIManager.Instance.StatEncounter;

            // Options marked with "*" come first. The test accepts either of the other two options
            // in the third slot.
            ui.SetEncounter(new SerializableLong(501UL));
            Assert.Equal(new[] { "*Scan the hull", "*Dock and hope" }, ui.OptionsBtn.Take(2).Select(b => b.Text));
            Assert.Contains(ui.OptionsBtn[2].Text, new[] { "Blast the airlock", "Hail it" });

            ui.SetEncounter(new SerializableLong(505UL));
            // An option with no text leaves its button inactive.
            Assert.Equal("Drift on", ui.OptionsBtn[0].Text);
            Assert.False(ui.OptionsBtn[1].gameObject.activeSelf);
        }
        #endregion
    }
}
