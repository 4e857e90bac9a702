/*
 * Builds the game's object hierarchy in code at load time, the way a loaded scene would provide
 * it. Build makes the stat bar template first, because every Locator call copies it, and then the
 * canvas and one builder per menu. Each builder adds a node under the canvas, attaches the menu
 * component and fills its fields through the small helpers in the Parts region. Those helpers
 * create nodes, labels, buttons, cards, readouts, silent audio and empty animation clips. All
 * roots start inactive and are switched on only at the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LanleVan.OrionTrail.Inventory;
using LanleVan.OrionTrail.Sound;
using LanleVan.OrionTrail.UI;

namespace LanleVan.OrionTrail.Game
{
    /// <summary>
    /// The game's start: builds the scene the editor would load, with every menu, the children
    /// and references their fields and lookups need, the music, the screen fader and
    /// MainApplication. Art stays blank: icons are plain labels and sprites are empty.
    /// </summary>
    public static class GameScene
    {
        /// <summary>
        /// Template shared by every UILocator. It is assigned before any menu is built; moving the
        /// BuildStatBarPrefab call after the menus would leave the Prefab fields null.
        /// </summary>
        private static GameObject _statBarPrefab;

        /// <summary>
        /// Everything is built inactive and woken at once, as a loaded scene is, so every Awake
        /// sees its references set. MainApplication is the first root, so its Start asks for the
        /// title screen before the menus start.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static void Build()
        {
            GameObject app = new GameObject("MainApplication");
            // Deactivated before AddComponent so MainApplication's Awake waits until the final
            // SetActive.
            app.SetActive(false);
            app.AddComponent<MainApplication>();

            GameObject scene = new GameObject("Scene");
            scene.SetActive(false);
            GameObject prefabs = new GameObject("Prefabs");
            // The Prefabs root is never activated here, so the stat bar template's components
            // never wake. It exists only to be referenced.
            prefabs.SetActive(false);
            _statBarPrefab = BuildStatBarPrefab(prefabs);

            // Node gives the canvas a RectTransform and parents it under Scene without changing
            // its local values.
            GameObject canvas = Node("Canvas", scene);
            canvas.AddComponent<Canvas>();
            BuildMainMenu(canvas);
            BuildTitleMenu(canvas);
            BuildMissionPicker(canvas);
            BuildCaptainPicker(canvas);
            BuildShipPicker(canvas);
            BuildOfficerPicker(canvas);
            BuildStatEncounter(canvas);
            BuildEncounterResult(canvas);
            BuildMissionResult(canvas);
            BuildGreenlightReminder(canvas);
            // Built last among the canvas children, so it is the last sibling and draws over every
            // menu.
            Node("ScreenFader", canvas).AddComponent<Image>().gameObject.AddComponent<CustomScreenFader>();
            BuildMusic(scene);

            // Scene goes first, so the menus wake before MainApplication, which is activated on
            // the next line.
            scene.SetActive(true);
            app.SetActive(true);
        }

        #region Menus
        private static void BuildMainMenu(GameObject canvas)
        {
            MainMenu menu = Node("MainMenu", canvas).AddComponent<MainMenu>();
            GameObject go = menu.gameObject;
            menu.MissionGoal = Label(go, "MissionGoal", "");
            menu.Fuel = Readout(go, "Fuel");
            menu.Food = Readout(go, "Food");
            menu.Crew = Readout(go, "Crew");
            menu.Hull = Readout(go, "Hull");
            menu.AttackLocator = Locator(go, "Attack");
            menu.DefenseLocator = Locator(go, "Defense");
            menu.DiplomacyLocator = Locator(go, "Diplomacy");
            menu.LuckLocator = Locator(go, "Luck");
            menu.ScienceLocator = Locator(go, "Science");
            // The HUD captain and three officer cards get no stat bars (false) and are not stored
            // in any field of the menu.
            Card<OfficerCard, Officer>(go, "HudCaptain", false);
            for (int i = 1; i <= 3; i++)
                Card<OfficerCard, Officer>(go, "HudOfficer" + i, false);
            // Both card clips last 0.5 s and move nothing. The alert is a 1-second clip with no
            // sample data set.
            menu.OfficerCardBringInAnimation = Clip("BringIn", 0.5f);
            menu.OfficerCardDismissAnimation = Clip("Dismiss", 0.5f);
            menu.LowResourceAlert = Silence("LowResourceAlert", 1f);

            MissionTrackerUI tracker = Node("TravelingShip", go).AddComponent<MissionTrackerUI>();
            tracker.StartTravelPosition = Node("TravelStart", go);
            // World positions. The ship travels from x = 600 to x = -600 and starts at the start
            // point.
            tracker.StartTravelPosition.transform.position = new Vector3(600, 0, 0);
            tracker.EndTravelPosition = Node("TravelEnd", go);
            tracker.EndTravelPosition.transform.position = new Vector3(-600, 0, 0);
            tracker.transform.position = tracker.StartTravelPosition.transform.position;
            menu.TravelingShip = tracker;

            menu.Background = Node("Background", go).AddComponent<ScrollingBackground>();
            // Scrolls 40 units per second over tiles 200 units wide.
            menu.Background.scrollSpeed = 40f;
            menu.Background.tileSizeX = 200f;

            ResourceComsuptionUI consumption = Node("ResourceConsumption", go).AddComponent<ResourceComsuptionUI>();
            consumption.AnimationName = "Loss";
            consumption.FuelComsuptionParent = Animated(consumption.gameObject, "FuelConsumption", "FuelLoss");
            consumption.FoodComsuptionParent = Animated(consumption.gameObject, "FoodConsumption", "FoodLoss");
            // FoodIcon and CrewIcon are nested under FoodConsumption. Only FoodIcon gets its own
            // clip.
            consumption.FoodIcon = Animated(consumption.FoodComsuptionParent, "FoodIcon", "FoodLossIcon");
            consumption.CrewIcon = Node("CrewIcon", consumption.FoodComsuptionParent);
            menu.ResourceComsuption = consumption;

            // All five bridge nodes start active and empty.
            menu.EmptyBridge = Node("EmptyBridge", go);
            menu.IdleBridge = Node("IdleBridge", go);
            menu.AlarmBridge = Node("AlarmBridge", go);
            menu.SuccessBridge = Node("SuccessBridge", go);
            menu.FailBridge = Node("FailBridge", go);
        }

        private static void BuildTitleMenu(GameObject canvas)
        {
            TitleMenuUI title = Node("TitleMenu", canvas).AddComponent<TitleMenuUI>();
            GameObject go = title.gameObject;
            title.PressAnyKey = Label(go, "PressAnyKey", "PRESS ANY KEY");
            title.ButtonContainer = Node("Buttons", go);
            // Each button's click calls the title menu's handler directly through a UnityAction
            // listener.
            ButtonNode(title.ButtonContainer, "Play", title.OnPlay);
            ButtonNode(title.ButtonContainer, "Instructions", title.OnInstructions);
            title.Instructions = Node("InstructionsPanel", go);
            Label(title.Instructions, "Text", "Pick a mission, a captain, a ship and three officers. Each leg of the voyage uses fuel and food; " +
                                             "at each stop choose how to face what you meet. Finish with plenty of what the mission asks for.");
            ButtonNode(title.Instructions, "CloseInstructions", title.OnCloseInstructions);
            title.SupportUs = Node("SupportUs", go);
            ButtonNode(title.SupportUs, "Greenlight", title.OnGreenlight);
            title.OnlyAPrototype = Node("OnlyAPrototype", go);
            Label(title.OnlyAPrototype, "Text", "This is only a prototype.");
            title.Bandcamp = Node("Soundtrack", go);
            ButtonNode(title.Bandcamp, "Bandcamp", title.OnBandcamp);
            // These three panels start hidden, while Buttons and InstructionsPanel stay active as
            // built.
            title.SupportUs.SetActive(false);
            title.OnlyAPrototype.SetActive(false);
            title.Bandcamp.SetActive(false);
        }

        private static void BuildMissionPicker(GameObject canvas)
        {
            MissionPickerUI picker = Node("MissionPicker", canvas).AddComponent<MissionPickerUI>();
            Label(picker.gameObject, "Title", "CHOOSE A MISSION");
            for (int i = 1; i <= 3; i++)
                Card<MissionCard, Mission>(picker.gameObject, "Mission" + i, false);
        }

        private static void BuildCaptainPicker(GameObject canvas)
        {
            CaptainPickerUI picker = Node("CaptainPicker", canvas).AddComponent<CaptainPickerUI>();
            Label(picker.gameObject, "Title", "CHOOSE A CAPTAIN");
            for (int i = 1; i <= 3; i++)
                Card<OfficerCard, Officer>(picker.gameObject, "Captain" + i, true);
        }

        private static void BuildShipPicker(GameObject canvas)
        {
            ShipPickerUI picker = Node("ShipPicker", canvas).AddComponent<ShipPickerUI>();
            Label(picker.gameObject, "Title", "CHOOSE A SHIP");
            for (int i = 1; i <= 3; i++)
            {
                // Ship cards also get the four resource readouts, each with its own caption label.
                ShipCard card = Card<ShipCard, Ship>(picker.gameObject, "Ship" + i, true);
                card.Fuel = Readout(card.gameObject, "Fuel");
                card.Food = Readout(card.gameObject, "Food");
                card.Crew = Readout(card.gameObject, "Crew");
                card.Hull = Readout(card.gameObject, "Hull");
            }
        }

        private static void BuildOfficerPicker(GameObject canvas)
        {
            OfficerPickerUI picker = Node("OfficerPicker", canvas).AddComponent<OfficerPickerUI>();
            Label(picker.gameObject, "Title", "CHOOSE AN OFFICER");
            for (int i = 1; i <= 3; i++)
                Card<OfficerCard, Officer>(picker.gameObject, "Officer" + i, true);
        }

        private static void BuildStatEncounter(GameObject canvas)
        {
            StatEncounterUI encounter = Node("StatEncounter", canvas).AddComponent<StatEncounterUI>();
            GameObject go = encounter.gameObject;
            encounter.EncounterImage = Node("EncounterImage", go).AddComponent<Image>();
            encounter.Name = Label(go, "Name", "");
            encounter.Description = Label(go, "Description", "");
            // The list is created before the loop. Each option is added after its icons, so index
            // 0 is "Option1".
            encounter.OptionsBtn = new List<OTButton>();
            for (int i = 1; i <= 3; i++)
            {
                // OptionButton wires the click to encounter.OnButtonClicked, passing this button.
                OTButton option = OptionButton(go, "Option" + i, encounter);
                EncounterButton icons = option.gameObject.AddComponent<EncounterButton>();
                // Node already added a RectTransform, so GetComponent finds it instead of
                // returning null.
                icons.BenefitIndicator = Node("Benefit", option.gameObject).GetComponent<RectTransform>();
                GameObject benefit = icons.BenefitIndicator.gameObject;
                // Each option gets two indicator groups, benefit and trade-off, each holding a
                // sign, four resources and a mystery mark, all as text placeholders.
                icons.Benefit_Plus = Icon(benefit, "Plus", "+");
                icons.Benefit_Minus = Icon(benefit, "Minus", "-");
                icons.Benefit_Crew = Icon(benefit, "Crew", "CREW");
                icons.Benefit_Food = Icon(benefit, "Food", "FOOD");
                icons.Benefit_Fuel = Icon(benefit, "Fuel", "FUEL");
                icons.Benefit_Hull = Icon(benefit, "Hull", "HULL");
                icons.Benefit_Mystery = Icon(benefit, "Mystery", "?");
                icons.TradeOffIndicator = Node("TradeOff", option.gameObject).GetComponent<RectTransform>();
                GameObject tradeOff = icons.TradeOffIndicator.gameObject;
                icons.Tradeoff_Plus = Icon(tradeOff, "Plus", "+");
                icons.Tradeoff_Minus = Icon(tradeOff, "Minus", "-");
                icons.Tradeoff_Crew = Icon(tradeOff, "Crew", "CREW");
                icons.Tradeoff_Food = Icon(tradeOff, "Food", "FOOD");
                icons.Tradeoff_Fuel = Icon(tradeOff, "Fuel", "FUEL");
                icons.Tradeoff_Hull = Icon(tradeOff, "Hull", "HULL");
                icons.Tradeoff_Mystery = Icon(tradeOff, "Mystery", "?");
                // The five stat icons sit directly on the option, not inside either indicator.
                icons.Attack = Icon(option.gameObject, "Attack", "ATTACK");
                icons.Defense = Icon(option.gameObject, "Defense", "DEFENSE");
                icons.Science = Icon(option.gameObject, "Science", "SCIENCE");
                icons.Diplomacy = Icon(option.gameObject, "Diplomacy", "DIPLOMACY");
                icons.Luck = Icon(option.gameObject, "Luck", "LUCK");
                encounter.OptionsBtn.Add(option);
            }
        }

        private static void BuildEncounterResult(GameObject canvas)
        {
            EncounterResultUI result = Node("EncounterResult", canvas).AddComponent<EncounterResultUI>();
            GameObject go = result.gameObject;
            result.EncounterImage = Node("EncounterImage", go).AddComponent<Image>();
            result.StatsObj = Node("Stats", go);

            // The roller's clip plays when the panel opens and reveals the roll at its end.
            GameObject roller = Node("Roller", result.StatsObj);
            roller.AddComponent<EncounterResultRoller>();
            Animation rollerAnimation = roller.AddComponent<Animation>();
            // Clip sets legacy to true, which a legacy Animation component needs in order to play
            // it.
            rollerAnimation.clip = Clip("Roll", 1f);
            // Fires at 1 s, the clip's full length. The engine sends the named function to
            // components on the roller object, which includes EncounterResultRoller.
            rollerAnimation.clip.AddEvent(new AnimationEvent { time = 1f, functionName = "EndOfAnimationEvent" });
            // Registered under "Roll" so it can also be played by that name, not only as the
            // default clip.
            rollerAnimation.AddClip(rollerAnimation.clip, "Roll");

            result.Attack = Icon(result.StatsObj, "Attack", "ATTACK");
            result.Defense = Icon(result.StatsObj, "Defense", "DEFENSE");
            result.Science = Icon(result.StatsObj, "Science", "SCIENCE");
            result.Diplomacy = Icon(result.StatsObj, "Diplomacy", "DIPLOMACY");
            result.Luck = Icon(result.StatsObj, "Luck", "LUCK");
            // Hidden as in the scene: the result shows only the rolled stat's icon.
            foreach (GameObject icon in new[] { result.Attack, result.Defense, result.Science, result.Diplomacy, result.Luck })
                icon.SetActive(false);
            // The labels form the line "roll + bonus = total". Only "+" and "=" have fixed text.
            result.StatRoll = Label(result.StatsObj, "StatRoll", "");
            result.Plus = Label(result.StatsObj, "Plus", "+");
            result.Bonus = Label(result.StatsObj, "Bonus", "");
            result.EqualsObj = Label(result.StatsObj, "Equals", "=");
            result.Total = Label(result.StatsObj, "Total", "");
            result.Description = Label(go, "Description", "");

            result.Effects = Node("Effects", go).AddComponent<EncounterEffectsUI>();
            // Effects gets a Text component on its own object, in addition to its children.
            result.Effects.gameObject.AddComponent<Text>();
            result.Effects.Portraits = new List<GameObject>();
            for (int i = 1; i <= 3; i++)
                result.Effects.Portraits.Add(Portrait(result.Effects.gameObject, "Portrait" + i));

            result.OKBtn = OptionButton(go, "OK", result);
            // The scene is still inactive during the build, so the search must include inactive
            // objects. Without true it would find nothing. It returns the "Text" child made by
            // OptionButton.
            result.OKBtn.GetComponentInChildren<Text>(true).text = "Continue";
        }

        private static void BuildMissionResult(GameObject canvas)
        {
            MissionResultUI result = Node("MissionResult", canvas).AddComponent<MissionResultUI>();
            GameObject go = result.gameObject;
            result.Background = Node("Background", go).AddComponent<Image>();
            result.BottomBackground = Node("BottomBackground", go).AddComponent<Image>();
            // Success is green and failure is red, both as RGB with full alpha.
            result.SuccessColor = new Color(0.2f, 0.6f, 0.3f);
            result.FailureColor = new Color(0.7f, 0.2f, 0.2f);
            result.SuccessTitle = "MISSION COMPLETE";
            result.FailureTitle = "MISSION FAILED";
            result.FailureDesc = "The voyage is over.";
            result.MissionEndTitle = Label(go, "Title", "");
            result.MissionEndDescription = Label(go, "Description", "");
            result.GoalsDescriptions = new List<Text>();
            // Four goal lines, kept in order as Goal1 to Goal4.
            for (int i = 1; i <= 4; i++)
                result.GoalsDescriptions.Add(Label(go, "Goal" + i, ""));

            result.AttackLocator = Locator(go, "Attack");
            result.DefenseLocator = Locator(go, "Defense");
            result.DiplomacyLocator = Locator(go, "Diplomacy");
            result.LuckLocator = Locator(go, "Luck");
            result.ScienceLocator = Locator(go, "Science");

            // The STATS row gets a multiplier label too, but the menu has no field for it, so this
            // local only receives it.
            Text noMultiplier;
            // ScoreRow returns the row root and hands back its four value labels through the out
            // parameters, straight into the menu's fields.
            result.AttributeScoreObj = ScoreRow(go, "STATS", out result.StatsTotalAmountTxt, out result.StatsPointValTxt, out noMultiplier, out result.StatsTotalPoints);
            result.FoodScoreObj = ScoreRow(go, "FOOD", out result.FoodAmountTxt, out result.FoodPointValTxt, out result.FoodMultiplierTxt, out result.FoodTotalPointsTxt);
            result.FuelScoreObj = ScoreRow(go, "FUEL", out result.FuelAmountTxt, out result.FuelPointValTxt, out result.FuelMultiplierTxt, out result.FuelTotalPointsTxt);
            result.CrewScoreObj = ScoreRow(go, "CREW", out result.CrewAmountTxt, out result.CrewPointValTxt, out result.CrewMultiplierTxt, out result.CrewTotalPointsTxt);
            result.HullScoreObj = ScoreRow(go, "HULL", out result.HullAmountTxt, out result.HullPointValTxt, out result.HullMultiplierTxt, out result.HullTotalPointsTxt);

            result.FailureDisplay = Node("FailureDisplay", go);
            Label(result.FailureDisplay, "Text", "FAILED");
            result.SuccessDisplay = Node("SuccessDisplay", go);
            Label(result.SuccessDisplay, "Text", "SCORE");
            result.SuccessDisplayTotalScore = Label(result.SuccessDisplay, "Score", "");
            Label(go, "TotalLabel", "TOTAL");
            result.GrandTotalPointsTxt = Label(go, "Total", "");
            result.OkBtn = OptionButton(go, "OK", result);
            result.OkBtn.GetComponentInChildren<Text>(true).text = "OK";
        }

        private static void BuildGreenlightReminder(GameObject canvas)
        {
            GreenlightReminderUI reminder = Node("GreenlightReminder", canvas).AddComponent<GreenlightReminderUI>();
            GameObject go = reminder.gameObject;
            Label(go, "Quote", "\"Every voyage ends. Another can begin.\"");
            // Each fader sits on its own Image node. QuoteFader is created after the quote label,
            // so it draws over it.
            reminder.QuoteFader = Node("QuoteFader", go).AddComponent<Image>().gameObject.AddComponent<LazyFader>();
            GameObject rest = Node("Rest", go);
            Label(rest, "Text", "Thanks for playing this prototype.");
            ButtonNode(rest, "Greenlight", reminder.OnGreenlight);
            ButtonNode(rest, "PlayAgain", reminder.OnPlayAgain);
            // Created after Rest, so this fader is the later sibling and covers Rest's text and
            // buttons.
            reminder.EverythingElseFader = Node("EverythingElseFader", go).AddComponent<Image>().gameObject.AddComponent<LazyFader>();
        }

        private static void BuildMusic(GameObject scene)
        {
            // Made with new GameObject rather than Node, so it keeps a plain Transform. It sits
            // under Scene, not the canvas.
            OrionTrailMusic music = new GameObject("Music").AddComponent<OrionTrailMusic>();
            music.transform.SetParent(scene.transform, false);
            // Every track is a silent clip of the given length in seconds.
            music.OpeningMusic = Silence("Opening", 30f);
            music.FailureMusic = Silence("Failure", 15f);
            music.SuccessMusic = Silence("Success", 15f);
            music.TheirContinuingMission = Silence("TheirContinuingMission", 20f);
            // Collections are created as runtime ScriptableObject instances. The default one has
            // an intro and three voyage clips; the completion one has no intro and a single clip.
            music.DefaultMissionSoundCollection = ScriptableObject.CreateInstance<MissionSoundCollection>();
            music.DefaultMissionSoundCollection.IntroClip = Silence("MissionIntro", 20f);
            music.DefaultMissionSoundCollection.Sounds = new[] { Silence("Voyage1", 40f), Silence("Voyage2", 40f), Silence("Voyage3", 40f) };
            music.MissionCompletedSoundCollection = ScriptableObject.CreateInstance<MissionSoundCollection>();
            music.MissionCompletedSoundCollection.Sounds = new[] { Silence("MissionComplete", 15f) };
        }
        #endregion

        #region Parts
        /// <summary>
        /// Adding RectTransform replaces the plain Transform. SetParent with false keeps local
        /// position, rotation and scale rather than world values.
        /// </summary>
        private static GameObject Node(string name, GameObject parent)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        private static Text Label(GameObject parent, string name, string text)
        {
            Text label = Node(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// A placeholder icon: a label where the art would be.
        /// </summary>
        private static GameObject Icon(GameObject parent, string name, string text)
        {
            return Label(parent, name, text).gameObject;
        }

        private static Text Readout(GameObject parent, string name)
        {
            // For example, Readout(go, "Fuel") adds "FuelLabel" showing "FUEL" and returns an
            // empty label named "Fuel" for the value.
            Label(parent, name + "Label", name.ToUpper());
            return Label(parent, name, "");
        }

        private static Button ButtonNode(GameObject parent, string name, UnityAction onClick)
        {
            GameObject go = Node(name, parent);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }

        /// <summary>
        /// Typed as Menu, so any menu that derives from it can receive the click.
        /// </summary>
        private static OTButton OptionButton(GameObject parent, string name, Menu menu)
        {
            GameObject go = Node(name, parent);
            go.AddComponent<Image>();
            Label(go, "Text", "");
            OTButton button = go.AddComponent<OTButton>();
            // The lambda captures this button, so every option reports itself to the same menu
            // handler.
            button.onClick.AddListener(() => menu.OnButtonClicked(button));
            return button;
        }

        /// <summary>
        /// Shared card layout. It adds an image, an Animation with no clips, a button wired to the
        /// card's own OnBtnPressed, name and description labels, and a bust image.
        /// </summary>
        private static TCard Card<TCard, TItem>(GameObject parent, string name, bool statBars) where TCard : BaseCard<TItem> where TItem : InventoryItem
        {
            GameObject go = Node(name, parent);
            go.AddComponent<Image>();
            go.AddComponent<Animation>();
            TCard card = go.AddComponent<TCard>();
            card.CardBtn = go.AddComponent<Button>();
            card.CardBtn.onClick.AddListener(card.OnBtnPressed);
            card.Name = Label(go, "Name", "");
            card.Description = Label(go, "Description", "");
            card.Bust = Node("Bust", go).AddComponent<Image>();
            // Only picker cards pass true. HUD and mission cards have no stat bar locators.
            if (statBars)
            {
                card.AttackLocator = Locator(go, "Attack");
                card.DefenseLocator = Locator(go, "Defense");
                card.DiplomacyLocator = Locator(go, "Diplomacy");
                card.LuckLocator = Locator(go, "Luck");
                card.ScienceLocator = Locator(go, "Science");
            }
            return card;
        }

        private static UILocator Locator(GameObject parent, string stat)
        {
            UILocator locator = Node(stat + "Bar", parent).AddComponent<UILocator>();
            // Read at call time, which is why Build creates the template before any menu.
            locator.Prefab = _statBarPrefab;
            return locator;
        }

        private static GameObject BuildStatBarPrefab(GameObject parent)
        {
            StatBar bar = Node("StatBar", parent).AddComponent<StatBar>();
            // Ticks are 12 units apart horizontally. All three tick sprites are blank single-pixel
            // sprites.
            bar.HorizontalOffset = 12f;
            bar.ShipBarTick = BlankSprite("ShipTick");
            bar.CrewBarTick = BlankSprite("CrewTick");
            bar.EmptyBarTick = BlankSprite("EmptyTick");
            return bar.gameObject;
        }

        private static GameObject Portrait(GameObject parent, string name)
        {
            EncounterResultIconManager icons = Node(name, parent).AddComponent<EncounterResultIconManager>();
            GameObject go = icons.gameObject;
            // There are three layouts: one image, a group of three faces and a group of four. Each
            // group's faces are listed in creation order.
            icons.SinglePortrait = Node("Single", go);
            icons.SinglePortrait.AddComponent<Image>();
            icons.TriplePortrait = Node("Triple", go);
            icons.TriplePortraits = new List<GameObject>();
            for (int i = 0; i < 3; i++)
                icons.TriplePortraits.Add(Node("Face" + i, icons.TriplePortrait).AddComponent<Image>().gameObject);
            icons.QuadPortrait = Node("Quad", go);
            icons.QuadPortraits = new List<GameObject>();
            for (int i = 0; i < 4; i++)
                icons.QuadPortraits.Add(Node("Face" + i, icons.QuadPortrait).AddComponent<Image>().gameObject);

            icons.Food = new List<GameObject>(); icons.Fuel = new List<GameObject>(); icons.Crew = new List<GameObject>();
            icons.Hull = new List<GameObject>(); icons.Attack = new List<GameObject>(); icons.Defense = new List<GameObject>();
            icons.Science = new List<GameObject>(); icons.Diplomacy = new List<GameObject>(); icons.Luck = new List<GameObject>();
            icons.Amount = new List<Text>();
            // Three result slots, each holding nine stat and resource icons and an amount label.
            // Index i in every list refers to slot "Result" + i.
            for (int i = 0; i < 3; i++)
            {
                GameObject slot = Node("Result" + i, go);
                icons.Food.Add(Icon(slot, "Food", "FOOD"));
                icons.Fuel.Add(Icon(slot, "Fuel", "FUEL"));
                icons.Crew.Add(Icon(slot, "Crew", "CREW"));
                icons.Hull.Add(Icon(slot, "Hull", "HULL"));
                icons.Attack.Add(Icon(slot, "Attack", "ATTACK"));
                icons.Defense.Add(Icon(slot, "Defense", "DEFENSE"));
                icons.Science.Add(Icon(slot, "Science", "SCIENCE"));
                icons.Diplomacy.Add(Icon(slot, "Diplomacy", "DIPLOMACY"));
                icons.Luck.Add(Icon(slot, "Luck", "LUCK"));
                icons.Amount.Add(Label(slot, "Amount", ""));
            }
            return go;
        }

        /// <summary>
        /// One line of the score breakdown: amount, points per unit, goal multiplier, points.
        /// </summary>
        private static GameObject ScoreRow(GameObject parent, string title, out Text amount, out Text pointValue, out Text multiplier, out Text points)
        {
            // The row name comes from the title, for example "FOODScore".
            GameObject row = Node(title + "Score", parent);
            Label(row, "Title", title);
            amount = Label(row, "Amount", "");
            pointValue = Label(row, "PointValue", "");
            multiplier = Label(row, "Multiplier", "");
            points = Label(row, "Points", "");
            return row;
        }

        private static GameObject Animated(GameObject parent, string name, string clipName)
        {
            GameObject go = Node(name, parent);
            // The clip lasts 0.5 s and is registered under its own name, so it can be played by
            // that name.
            go.AddComponent<Animation>().AddClip(Clip(clipName, 0.5f), clipName);
            return go;
        }

        /// <summary>
        /// A clip that moves nothing and lasts the given time.
        /// </summary>
        private static AnimationClip Clip(string name, float seconds)
        {
            AnimationClip clip = new AnimationClip();
            clip.name = name;
            // The legacy flag is needed for clips played by the Animation component.
            clip.legacy = true;
            // A flat curve holding localScale.z at 1 from 0 to the given time. It gives the clip
            // its length without visibly moving anything; Clip("Roll", 1f) lasts 1 s.
            clip.SetCurve("", typeof(Transform), "localScale.z", AnimationCurve.Linear(0f, 1f, seconds, 1f));
            return clip;
        }

        private static AudioClip Silence(string name, float seconds)
        {
            // Mono, 44100 Hz, not streamed, with no sample data set. Length in samples is seconds
            // × 44100, so 30 s gives 1,323,000 samples.
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }

        private static Sprite BlankSprite(string name)
        {
            // The sprite covers the whole one-pixel texture, with its pivot at the bottom-left
            // corner.
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }
        #endregion
    }
}
