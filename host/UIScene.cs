// The UI part of the Main scene: the canvas, every screen under the GalagaUIManager (named as the code names them),
// the HUD, the in-game messages and the UI prefabs. Main button paths for `click`:
//   Menu:     Canvas/UIManager/Menu/PlayButton, .../Menu/SectorMapButton, UpgradesButton, ShipSelectButton,
//             SettingsButton, WelcomePackButton, CoinDoublerButton, GameInformationButton, HighscoresButton,
//             .../Menu/FreeRewardChest/ClaimButton, .../Menu/Mission/ClaimButton (while a completed mission is
//             unclaimed); coin display: Canvas/UIManager/MenuCoinDisplay/CoinButton
//   Back:     Canvas/UIManager/<screen>/MenuButton (Settings, Credits, Upgrades, PlayerShipSelectScreen, SectorMap,
//             WelcomePackShop, CoinDoublerShop, GameInformation); Highscores/CloseButton
//   Game over: Canvas/UIManager/GameOverScreen/EndGameButton, ContinueCoinsButton, ContinueVideoButton, MenuButton,
//             HighscoresButton, ShareButton, ExtraOptions/UpgradeShipOption (BuyNewShipOption, MoreCoinsOption)
//   Sector map: Canvas/SectorMapWorld/SectorMapCanvas/ScrollView/Content/Sector 1 (2, ...)
//   A part NAME#N is the N-th (from 1) of same-named children, e.g. the list clones below.
//   Ship select: Canvas/UIManager/PlayerShipSelectScreen/NextShipButton, .../Carousel/ShipSelectData/SelectButton
//             (Galaga), .../Carousel/ShipSelectData(Clone)#1, #2, #3 (Galaxian, Starblade, Xevius)/SelectButton, BuyButton
//   Upgrades: Canvas/UIManager/Upgrades/Entries/UpgradeEntry(Clone)#1, #2, #3 (ability slots), #4 (Rapid Fire)/
//             UpgradeButton, ReadyButton; Canvas/UIManager/Upgrades/ShipSelectButton
//   Settings: Canvas/UIManager/Settings/SoundToggle, MusicToggle, NotificationToggle, LanguageButton, CreditsButton
//   Gacha:    Canvas/UIManager/GachaScreen/GachaButton; HUD cheat: Canvas/UIManager/In Game/CheatButton
using Pelsara.Framework.Audio;
using Pelsara.Framework.Localization.UI;
using Pelsara.Galaga;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.RewardBox;
using Pelsara.Galaga.UI;
using Pelsara.Galaga.UI.Gameplay;
using Pelsara.Galaga.UI.InGame;
using Pelsara.Galaga.UI.Screens;
using Pelsara.Galaga.UI.Screens.Highscore;
using Pelsara.Galaga.UI.Screens.Missions;
using Pelsara.Galaga.UI.Screens.SectorMap;
using Pelsara.Galaga.UI.Screens.ShipSelect;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Toggle = Pelsara.Galaga.UI.Widgets.Toggle;

namespace Host
{
    /// <summary>
    /// Builds what Unity's Main scene held for the UI. Screens start inactive, as Unity's scene kept them (the menu's
    /// free chest throws otherwise), so their OnEnable code first runs when the UIManager shows them; the HUD
    /// ("In Game", whose score display and pause controller subscribe in Awake) and the ship select screen start
    /// active, and the UIManager turns them off after initializing every screen.
    /// </summary>
    public static class UIScene
    {
        /// <summary>
        /// Reference size of a portrait screen, 1080 by 1920 units. It is given to the root canvas,
        /// to the messages holder and, as the visible area, to every scroll view Scroll makes.
        /// </summary>
        private static readonly Vector2 ScreenSize = new Vector2(1080f, 1920f);

        /// <summary>
        /// The context's Camera, GameplayController, InputController, AchievementsController,
        /// CameraController and FriendsInteractionController are read here, so they must be set
        /// beforehand. Build fills in Canvas, UIManager and MessageDisplayController itself. The
        /// coin display, particle prefab and reward box come before the screens because several
        /// builders take them as shared references.
        /// </summary>
        public static void Build(MainContext scene)
        {
            // With a null parent, Make leaves the canvas at the scene root. Because Make adds a
            // RectTransform, the cast on the next line succeeds.
            GameObject canvasObject = scene.Canvas = Make("Canvas", null);
            ((RectTransform)canvasObject.transform).sizeDelta = ScreenSize;
            Canvas canvas = canvasObject.AddComponent<Canvas>();
            // Camera mode draws the canvas through the context's camera, so that camera must
            // already be in the context.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = scene.Camera;
            // Without an EventSystem in the scene, Unity UI buttons get no pointer clicks.
            Make("EventSystem", canvasObject.transform).AddComponent<EventSystem>();

            // The UIManager is stored in the context here, before BuildMenu, whose menu buttons
            // link to scene.UIManager. Its transform is the parent of every screen, which gives
            // the Canvas/UIManager/<screen> paths.
            GalagaUIManager ui = scene.UIManager = Make("UIManager", canvasObject.transform).AddComponent<GalagaUIManager>();
            Transform root = ui.transform;
            // Made from a plain GameObject rather than Make, so this prefab has no RectTransform
            // and stays on the default layer. The upgrades screen hands its ParticleController to
            // three separate fields.
            GameObject particles = Blank.Prefab(new GameObject("UIParticles").AddComponent<ParticleController>().gameObject);
            // One reward box prefab is shared by the menu's free reward chest and the gacha
            // screen.
            GameObject rewardBox = RewardBoxPrefab();

            // Built before the screens because the game over, ship select, sector map, settings
            // and both shop screens take it as their menuCoinDisplay. Made by NewScreen, it starts
            // inactive like them.
            MenuCurrencyDisplay coins = NewScreen<MenuCurrencyDisplay>("MenuCoinDisplay", root);
            Wire.Set(coins, "coinsText", Label("Coins", coins.transform, "0"));
            Wire.Set(coins, "warpCapsulesText", Label("WarpCapsules", coins.transform, "0"));
            // The "+" button has no localization key, so its label shows the symbol. Its listener
            // asks the UIManager to change to the WelcomePackShop screen, and the field receives
            // the button's GameObject rather than the Button.
            Wire.Set(coins, "coinButton", Link(NewButton("CoinButton", coins.transform, null, "+"), ui, "ChangeScreenTo", "WelcomePackShop").gameObject);
            Wire.Set(ui, "menuCoinDisplay", coins);

            BuildMenu(scene, root, rewardBox);
            BuildInGame(root, scene);
            // The messages go under the canvas itself, not under the UIManager, so they are not
            // one of its screens.
            BuildMessages(scene, canvasObject.transform);
            // The intro is a plain UIBaseScreen object carrying an IntroSequence, which receives
            // the whole context through its own Set call.
            NewScreen<UIBaseScreen>("Intro", root).gameObject.AddComponent<IntroSequence>().Set(scene);
            BuildGameOver(root, coins);

            // Only the row prefab, its parent and the close button are wired into the screen; the
            // three buttons below carry their own components and no field refers to them.
            var highscores = NewScreen<HighscoresScreen>("Highscores", root);
            Wire.Set(highscores, "rowPrefab", HighscoreRowPrefab());
            Wire.Set(highscores, "rowsParent", Make("Rows", highscores.transform).transform);
            Wire.Set(highscores, "closeButton", NewButton("CloseButton", highscores.transform, "ButtonBack"));
            NewButton("FacebookButton", highscores.transform, "ButtonFacebook").gameObject.AddComponent<FacebookLoginButton>();
            NewButton("LeaderboardButton", highscores.transform, "ButtonLeaderboard").gameObject.AddComponent<GameActivitiesLeaderboardButton>();
            NewButton("AchievementsButton", highscores.transform, "ButtonAchievements").gameObject.AddComponent<GameActivitiesAchievementsButton>();

            BuildShipSelect(root, coins);
            BuildUpgrades(root, particles);
            BuildSectorMap(scene, canvasObject.transform, root, coins);
            BuildSettings(root, coins);

            // The gacha screen reuses the free chest's reward box prefab. Its GachaButton has
            // neither a key nor a symbol, so its label stays empty.
            var gacha = NewScreen<GachaScreen>("GachaScreen", root);
            Wire.Set(gacha, "gachaButton", NewButton("GachaButton", gacha.transform, null));
            // Localized returns the TextLocalization, so GetComponent fetches the Text on the same
            // object for a field that wants the Text.
            Wire.Set(gacha, "tapToOpenText", Localized("TapToOpen", gacha.transform, "LabelTapToOpen").GetComponent<Text>());
            Wire.Set(gacha, "gachaText", Label("Item", gacha.transform));
            Wire.Set(gacha, "gachaDescriptionText", Label("Description", gacha.transform));
            Wire.Set(gacha, "rewardChestTransform", Make("RewardChest", gacha.transform).transform);
            Wire.Set(gacha, "rewardBoxPrefab", rewardBox);

            var welcomePack = NewScreen<WelcomePackShopScreen>("WelcomePackShop", root);
            Wire.Set(welcomePack, "menuCoinDisplay", coins);
            Wire.Set(welcomePack, "menuButton", NewButton("MenuButton", welcomePack.transform, "ButtonBack"));
            // PurchaseButton labels the button with the ButtonBuy key and puts a Price label
            // inside it; the coin doubler and the ship select template get their buy buttons the
            // same way.
            Wire.Set(welcomePack, "welcomePackButton", PurchaseButton("BuyButton", welcomePack.transform));
            Wire.Set(welcomePack, "welcomePack3Localization", Localized("CoinsOffer", welcomePack.transform, "WelcomePackCoins"));
            // shipVisual is an empty holder with only a RectTransform.
            Wire.Set(welcomePack, "shipVisual", Make("ShipVisual", welcomePack.transform));
            Wire.Set(welcomePack, "coinAmountText", Label("CoinAmount", welcomePack.transform));

            var coinDoubler = NewScreen<CoinDoublerShopScreen>("CoinDoublerShop", root);
            Wire.Set(coinDoubler, "menuCoinDisplay", coins);
            Wire.Set(coinDoubler, "menuButton", NewButton("MenuButton", coinDoubler.transform, "ButtonBack"));
            Wire.Set(coinDoubler, "coinDoublerButton", PurchaseButton("BuyButton", coinDoubler.transform));

            // No code opens the game information screen: the menu button does, by name.
            var information = NewScreen<UIBaseScreen>("GameInformation", root).gameObject.AddComponent<GameInformationScreen>();
            Wire.Set(information, "achievementsController", scene.AchievementsController);
            Wire.Set(information, "menuButton", NewButton("MenuButton", information.transform, "ButtonBack"));
            Wire.Set(information, "informationText", Label("Information", information.transform));

            var credits = NewScreen<Credits>("Credits", root);
            Wire.Set(credits, "menuButton", NewButton("MenuButton", credits.transform, "ButtonBack"));
            Wire.Set(credits, "supportButton", NewButton("SupportButton", credits.transform, "ButtonSupport"));
            // The credits content is 4000 units tall against a 1920-unit view, which leaves 2080
            // units of vertical scrolling; Scroll turns horizontal scrolling off.
            Wire.Set(credits, "scrollRect", Scroll("ScrollView", credits.transform, new Vector2(1080f, 4000f)));

            // This screen has only an Image and no wired fields. Image graphics are raycast
            // targets by default, so while it is active it takes pointer input wherever it covers.
            NewScreen<UIBaseScreen>("ScreenBlocker", root).gameObject.AddComponent<Image>();
            var popup = NewScreen<OverlayPopupScreen>("OverlayPopupScreen", root);
            Wire.Set(popup, "titleText", Label("Title", popup.transform));
            Wire.Set(popup, "descriptionText", Label("Description", popup.transform));
            // The popup's single button is labeled by the ButtonOk key.
            Wire.Set(popup, "button", NewButton("Button", popup.transform, "ButtonOk"));
        }

        private static void BuildMenu(MainContext scene, Transform root, GameObject rewardBox)
        {
            // The menu starts inactive: the free chest throws if it is enabled before the screens are initialized.
            Transform menu = NewScreen<UIBaseScreen>("Menu", root).transform;
            // PlayButton calls StartGameFromBegin on the gameplay controller with no argument, so
            // Link takes its no-argument branch.
            Link(NewButton("PlayButton", menu, "ButtonPlay"), scene.GameplayController, "StartGameFromBegin");
            // Each row holds the button's object name, the localization key of its label and the
            // screen name passed to ChangeScreenTo. The first row, for example, makes
            // SectorMapButton, labeled by ButtonSectorMap, which opens SectorMap. The game
            // information button uses the ButtonStatistics key.
            string[,] links =
            {
                { "SectorMapButton", "ButtonSectorMap", "SectorMap" }, { "UpgradesButton", "ButtonUpgrades", "Upgrades" },
                { "ShipSelectButton", "ButtonShips", "PlayerShipSelectScreen" }, { "SettingsButton", "ButtonSettings", "Settings" },
                { "WelcomePackButton", "ButtonWelcomePack", "WelcomePackShop" }, { "CoinDoublerButton", "ButtonCoinDoubler", "CoinDoublerShop" },
                { "GameInformationButton", "ButtonStatistics", "GameInformation" }, { "HighscoresButton", "ButtonHighscores", "Highscores" },
            };
            // GetLength(0) is the row count, eight here; each row's three columns are read by
            // index.
            for (int i = 0; i < links.GetLength(0); i++)
            {
                // scene.UIManager is the GalagaUIManager that Build stored before calling this
                // method.
                Link(NewButton(links[i, 0], menu, links[i, 1]), scene.UIManager, "ChangeScreenTo", links[i, 2]);
            }

            // Find looks for a direct child that the loop above has already made. Were that button
            // built later, Find would return null and Make would leave the badge at the scene
            // root.
            var badge = Make("NotificationCount", menu.Find("UpgradesButton")).AddComponent<NotificationCount>();
            Wire.Set(badge, "numberLabel", Label("Number", badge.transform));
            Wire.Set(badge, "backgroundImage", Make("Background", badge.transform).AddComponent<Image>());

            // The chest object carries the FreeRewardChestUI and, further down, a ButtonAnimator
            // on itself. Its time label, claim button, chest holder and timer are its children.
            var chest = Make("FreeRewardChest", menu).AddComponent<FreeRewardChestUI>();
            Wire.Set(chest, "timeDisplay", Label("Time", chest.transform));
            Wire.Set(chest, "claimRewardButton", NewButton("ClaimButton", chest.transform, "ButtonOpen"));
            Wire.Set(chest, "rewardChestTransform", Make("RewardChest", chest.transform).transform);
            Wire.Set(chest, "rewardBoxPrefab", rewardBox);
            Wire.Set(chest, "timer", Make("Timer", chest.transform));
            Wire.Set(chest, "buttonAnimator", chest.gameObject.AddComponent<ButtonAnimator>());

            var mission = Make("Mission", menu).AddComponent<MissionRewardUI>();
            // MissionProgress builds a whole new display on each call; the menu mission, the pause
            // root and the game over screen each get their own.
            Wire.Set(mission, "missionProgressDisplay", MissionProgress(mission.transform));
            Wire.Set(mission, "claimRewardButton", NewButton("ClaimButton", mission.transform, "ButtonClaim"));

            // DisplayVersionNumber goes on a label that starts with empty text.
            Label("Version", menu).gameObject.AddComponent<DisplayVersionNumber>();
        }

        private static void BuildInGame(Transform root, MainContext scene)
        {
            Transform hud = NewScreen<UIBaseScreen>("In Game", root, true).transform;
            // The touch area that takes the ship's input is part of the in-game HUD, so presses elsewhere don't fire.
            scene.InputController.transform.SetParent(hud, false);
            // The ability grid sits on the same object as the HUD component. Set returns the grid
            // itself, so it can receive the slots afterwards.
            var abilities = Make("Abilities", hud).AddComponent<PlayerAbilityHUD>();
            var grid = Set(abilities, "playerAbilityGrid", abilities.gameObject.AddComponent<PlayerAbilityGrid>());
            var slots = new System.Collections.Generic.List<AbilityUISlot>();
            // Three ability slots, named Slot1 to Slot3.
            for (int i = 0; i < 3; i++)
            {
                var slot = Make("Slot" + (i + 1), abilities.transform).AddComponent<AbilityUISlot>();
                // Visual is created with new, not AddComponent, so it is a plain object that holds
                // one slot's Light and Icon images.
                var visual = new Visual();
                Wire.Set(visual, "image", Make("Light", slot.transform).AddComponent<Image>());
                Wire.Set(visual, "icon", Make("Icon", slot.transform).AddComponent<Image>());
                // Wire.Set returns the object it writes to, so the slot, not the visual, is what
                // goes into the list.
                slots.Add(Wire.Set(slot, "visual", visual));
            }

            // The list is handed over only once all three slots are in it.
            Wire.Set(grid, "abilityUISlots", slots);

            var score = Make("Score", hud).AddComponent<ScoreDisplay>();
            Wire.Set(score, "ScoreLabel", Localized("ScoreLabel", score.transform, "LabelScore").GetComponent<Text>());
            Wire.Set(score, "ScoreValueLabel", Label("ScoreValue", score.transform, "0"));
            Wire.Set(score, "playerAbilityHUD", abilities);
            // The three-argument Color constructor leaves alpha at 1.
            Wire.Set(score, "waveScoreAddedColor", new Color(1f, 0.9f, 0.34f));
            Wire.Set(score, "scoreMilestoneColor", new Color(0.3f, 0.85f, 1f));

            var pause = Make("Pause", hud).AddComponent<PauseController>();
            // Set returns the made PauseRoot object, so the Paused label and the mission display
            // are parented under it rather than under the pause controller.
            GameObject pauseRoot = Set(pause, "pauseRoot", Make("PauseRoot", pause.transform));
            Localized("Paused", pauseRoot.transform, "LabelPaused");
            Wire.Set(pause, "missionProgressDisplay", MissionProgress(pauseRoot.transform));

            var tutorial = Make("Tutorial", hud).AddComponent<Tutorial>();
            Wire.Set(tutorial, "hand", Make("Hand", tutorial.transform));
            var stageIntro = Make("StageIntro", hud).AddComponent<StageIntro>();
            Wire.Set(stageIntro, "shipOverlay", Make("ShipOverlay", stageIntro.transform).AddComponent<Image>());
            // The CheatButton component goes on the same object as the Button, whose label uses
            // the ButtonCheat key.
            NewButton("CheatButton", hud, "ButtonCheat").gameObject.AddComponent<CheatButton>();
            var friendBeaten = Make("FriendBeaten", hud).AddComponent<Pelsara.Galaga.Gameplay.Friends.FriendBeatenDisplay>();
            Wire.Set(friendBeaten, "friendsInteractionController", scene.FriendsInteractionController);
            // The TextLocalization and the RectTransform given to the display belong to the same
            // Line2 object; the cast holds because Label goes through Make.
            TextLocalization beatenText = Set(friendBeaten, "line2Localization", Localized("Line2", friendBeaten.transform, "FriendBeatenText"));
            Wire.Set(friendBeaten, "line2RectTransform", (RectTransform)beatenText.transform);
        }

        /// <summary>Messages live outside the screens, so they can show (and run their timers) over any screen.</summary>
        private static void BuildMessages(MainContext scene, Transform canvas)
        {
            // The controller is stored in the context and sized to the full reference screen.
            var messages = scene.MessageDisplayController = Make("Messages", canvas).AddComponent<MessageDisplayController>();
            ((RectTransform)messages.transform).sizeDelta = ScreenSize;
            // Both border warnings start inactive.
            Wire.Set(messages, "leftBorderWarning", Make("LeftBorderWarning", messages.transform, false));
            Wire.Set(messages, "rightBorderWarning", Make("RightBorderWarning", messages.transform, false));

            // Indexed by MessageType: Points, DoubleLine, ShipUpgrades, StraightMessage, BigDoubleLineMessage.
            var prefabs = new InGameMessage[5];
            // Seconds on screen, in the same order as the types: Points 0.6, DoubleLine 1.2,
            // ShipUpgrades 1.2, StraightMessage 1.5, BigDoubleLineMessage 2.
            float[] times = { 0.6f, 1.2f, 1.2f, 1.5f, 2f };
            for (int type = 0; type < prefabs.Length; type++)
            {
                // Casting the index to MessageType relies on the enum values 0 to 4 following the
                // array order; type 0 gives an object named MessagePoints. These objects get no
                // parent, so they are not under the canvas.
                GameObject message = Make("Message" + (MessageType)type, null);
                // Points and StraightMessage get one text line and the other three get two;
                // DoubleLine, for instance, gets Line1 and Line2.
                int lines = type == (int)MessageType.Points || type == (int)MessageType.StraightMessage ? 1 : 2;
                var texts = new Text[lines];
                for (int line = 0; line < lines; line++)
                {
                    texts[line] = Label("Line" + (line + 1), message.transform);
                }

                // The inner Wire.Set returns the message, so the outer one sets timeOnScreen on
                // the same component. Blank.Prefab runs only after both fields are set.
                prefabs[type] = Wire.Set(Wire.Set(message.AddComponent<InGameMessage>(), "lines", texts), "timeOnScreen", times[type]);
                Blank.Prefab(message);
            }

            Wire.Set(messages, "messagePrefabs", prefabs);
        }

        private static void BuildGameOver(Transform root, MenuCurrencyDisplay coins)
        {
            var gameOver = NewScreen<GameOver>("GameOverScreen", root);
            Transform t = gameOver.transform;
            // Each word gives three names: EndGame makes the EndGameButton object, labels it with
            // the ButtonEndGame key and sets the endGameButton field.
            foreach (string button in new[] { "Menu", "Highscores", "Share", "EndGame", "ContinueCoins", "ContinueVideo" })
            {
                Wire.Set(gameOver, char.ToLower(button[0]) + button.Substring(1) + "Button", NewButton(button + "Button", t, "Button" + button));
            }

            // Find gets the ContinueCoinsButton the loop made, so this cost label must come after
            // the loop.
            Wire.Set(gameOver, "continueCoinsCostText", Label("Cost", t.Find("ContinueCoinsButton")));
            foreach (string text in new[] { "coins", "score", "personalBest", "countdown" })
            {
                // The word is capitalized for the object and suffixed for the field: personalBest
                // makes a PersonalBest label, set into personalBestText.
                Wire.Set(gameOver, text + "Text", Label(char.ToUpper(text[0]) + text.Substring(1), t));
            }

            Wire.Set(gameOver, "menuCoinDisplay", coins);
            // The one swoosh sound is an AudioContext instance created at run time.
            Wire.Set(gameOver, "swooshSounds", new[] { ScriptableObject.CreateInstance<AudioContext>() });
            var animation = Set(gameOver, "animation", gameOver.gameObject.AddComponent<Animation>());
            foreach (string clip in new[] { "GameOverYourScore", "GameOverPersonalBest", "GameOverNewHighscore", "GameOverContinueDailyMission",
                "GameOverEndGameButton", "GameOverContinueButtons", "GameOverContinueCountdown", "GameOverCoinsCollected", "GameOverMenuButtons" })
            {
                // Each clip is registered under its own name; the continue countdown clip is 1
                // second long and every other clip 0.4 seconds.
                animation.AddClip(new AnimationClip { name = clip, length = clip == "GameOverContinueCountdown" ? 1f : 0.4f }, clip);
            }

            var extra = Set(gameOver, "extraOptionsGameOver", Make("ExtraOptions", t).AddComponent<ExtraOptionsGameOver>());
            // Three options, in this order: upgrade ship, buy a new ship, more coins.
            Wire.Set(extra, "extraOptions", new ExtraOption[]
            {
                Option<UpgradeShipExtraOption>("UpgradeShipOption", extra.transform, "ExtraOptionUpgradeShip"),
                Option<BuyNewShipExtraOption>("BuyNewShipOption", extra.transform, "ExtraOptionBuyNewShip"),
                Option<MoreCoinsExtraOption>("MoreCoinsOption", extra.transform, "ExtraOptionMoreCoins"),
            });
            Wire.Set(gameOver, "missionProgressDisplay", MissionProgress(t));
        }

        private static void BuildShipSelect(Transform root, MenuCurrencyDisplay coins)
        {
            // Active in the scene: its initializer finds each ship's swing with GetComponentInChildren, which skips
            // inactive objects.
            var select = NewScreen<PlayerShipSelectScreen>("PlayerShipSelectScreen", root, true);
            Wire.Set(select, "menuButton", NewButton("MenuButton", select.transform, "ButtonBack"));
            Wire.Set(select, "menuCoinDisplay", coins);
            // With a null key the arrows keep their symbol text instead of a localized label.
            Wire.Set(select, "nextShipButton", NewButton("NextShipButton", select.transform, null, ">"));
            Wire.Set(select, "previousShipButton", NewButton("PreviousShipButton", select.transform, null, "<"));

            // The template is ship 0 of the carousel; its parent is the row the screen slides.
            var data = Make("ShipSelectData", Make("Carousel", select.transform).transform).AddComponent<ShipSelectData>();
            Wire.Set(data, "shipLogo", Make("Logo", data.transform).AddComponent<Image>());
            Wire.Set(data, "shipName", Label("ShipName", data.transform));
            Wire.Set(data, "abilityName", Label("AbilityName", data.transform));
            Wire.Set(data, "abilityDescription", Label("AbilityDescription", data.transform));
            // A single ability entry is built: a button under an Abilities holder, with the
            // ShipAbilityDataEntry added to the button's own object.
            Button entryButton = NewButton("Ability", Make("Abilities", data.transform).transform, null);
            var entry = Wire.Set(entryButton.gameObject.AddComponent<ShipAbilityDataEntry>(), "abilityDataButton", entryButton);
            Wire.Set(entry, "abilityIcon", Make("Icon", entry.transform).AddComponent<Image>());
            Wire.Set(entry, "selectedIcon", Make("Selected", entry.transform).AddComponent<Image>());
            Wire.Set(data, "abilityDataEntry", entry);
            Wire.Set(data, "buyButton", PurchaseButton("BuyButton", data.transform));
            Wire.Set(data, "selectButton", NewButton("SelectButton", data.transform, "ButtonSelect"));
            Wire.Set(data, "shipPosition", Make("ShipPosition", data.transform).transform);
            Wire.Set(select, "shipSelectData", data);
        }

        private static void BuildUpgrades(Transform root, GameObject particles)
        {
            var upgrades = NewScreen<UpgradesPanelUI>("Upgrades", root);
            Wire.Set(upgrades, "menuButton", NewButton("MenuButton", upgrades.transform, "ButtonBack"));
            Wire.Set(upgrades, "shipSelectionButton", NewButton("ShipSelectButton", upgrades.transform, "ButtonShips"));
            Wire.Set(upgrades, "shipNameLocalization", Localized("Title", upgrades.transform, "UpgradesPanelTitle"));
            // The same ParticleController from the shared particles prefab goes here and into both
            // effect prefab fields of the progress display below.
            Wire.Set(upgrades, "particleControllerPrefab", particles.GetComponent<ParticleController>());

            // The template entry stays hidden; the screen clones one entry per ability, plus the general upgrade.
            var entry = Make("UpgradeEntry", Make("Entries", upgrades.transform).transform, false).AddComponent<UpgradeEntryUI>();
            Wire.Set(upgrades, "upgradeEntry", entry);
            Transform t = entry.transform;
            // One NextUpgrade Text serves two fields: nextUpgradeContentsText gets the Text, and
            // nextUpgradeText gets the TextLocalization added to it with the NextUpgrade key.
            Text next = Label("NextUpgrade", t);
            Wire.Set(entry, "nextUpgradeContentsText", next);
            Wire.Set(entry, "nextUpgradeText", Localized(next, "NextUpgrade"));
            Wire.Set(entry, "upgradeNameText", Label("Name", t));
            Wire.Set(entry, "upgradeTimeText", Localized("UpgradeTime", t, "UpgradeTimeRemaining"));
            // Each word makes a button and two texts: upgrade gives UpgradeButton with the
            // ButtonUpgrade key, and fills the fields upgradeButton, upgradeButtonText and
            // upgradeButtonCoinText.
            foreach (string button in new[] { "upgrade", "ready" })
            {
                string word = char.ToUpper(button[0]) + button.Substring(1);
                Button made = Set(entry, button + "Button", NewButton(word + "Button", t, "Button" + word));
                // The template entry is inactive, so the search must include inactive objects or
                // it would find nothing. The button object itself has no Text, so the first match
                // is the Label child, which NewButton made before the Cost label.
                Wire.Set(entry, button + "ButtonText", made.GetComponentInChildren<Text>(true));
                Wire.Set(entry, button + "ButtonCoinText", Label("Cost", made.transform));
            }

            Wire.Set(entry, "completeNowText", Localized("CompleteNow", t, "LabelCompleteNow").GetComponent<Text>());
            Wire.Set(entry, "abilityIcon", Make("Icon", t).AddComponent<Image>());
            var progress = Set(entry, "progressDisplay", Make("Progress", t).AddComponent<UpgradeProgressDisplayUI>());
            // The block's object starts inactive, and the field takes its GameObject, not the
            // Image.
            Wire.Set(progress, "spriteObject", Make("Block", progress.transform, false).AddComponent<Image>().gameObject);
            Wire.Set(progress, "upgradeEffectPrefab", particles.GetComponent<ParticleController>());
            Wire.Set(progress, "readyEffectPrefab", particles.GetComponent<ParticleController>());
        }

        private static void BuildSectorMap(MainContext scene, Transform canvas, Transform root, MenuCurrencyDisplay coins)
        {
            var map = NewScreen<SectorMapScreen>("SectorMap", root);
            Wire.Set(map, "menuButton", NewButton("MenuButton", map.transform, "ButtonBack"));
            Wire.Set(map, "menuCoinDisplay", coins);
            Wire.Set(map, "cameraController", scene.CameraController);

            // The map has its own camera and canvas, under a holder the screen switches on when it is initialized.
            Transform world = Make("SectorMapWorld", canvas, false).transform;
            // The map camera comes from a plain GameObject, so it has no RectTransform and is not
            // on the UI layer. It is then parented under the inactive holder.
            Camera mapCamera = Set(map, "sectorMapCamera", new GameObject("SectorMapCamera").AddComponent<Camera>());
            mapCamera.transform.SetParent(world, false);
            Canvas mapCanvas = Set(map, "sectorMapCanvas", Make("SectorMapCanvas", world).AddComponent<Canvas>());
            // This canvas uses the map camera, not the main camera that the root canvas uses.
            mapCanvas.worldCamera = mapCamera;

            // 3000 units of content under a 1920-unit view leave 1080 units of vertical scroll.
            ScrollRect scroll = Scroll("ScrollView", mapCanvas.transform, new Vector2(1080f, 3000f));
            // SectorMapContent is added to the scroll view's own object, and the inner Wire.Set
            // returns it. The selection marker is parented under the scroll content.
            var content = Wire.Set(Wire.Set(scroll.gameObject.AddComponent<SectorMapContent>(), "scrollRect", scroll), "selectionMarker", Make("SelectionMarker", scroll.content));
            // The sector button template has neither a key nor a symbol, so its label starts
            // empty.
            Wire.Set(content, "sectorButtonTemplate", NewButton("SectorButton", scroll.content, null));
            Wire.Set(map, "content", content);

            var tutorial = Make("Tutorial", mapCanvas.transform).AddComponent<SectorMapTutorial>();
            GameObject textParent = Set(tutorial, "textParent", Make("TextBox", tutorial.transform));
            Wire.Set(tutorial, "tutorialTextBox", Label("Text", textParent.transform));
            Wire.Set(tutorial, "sectorMapContent", content);
            Wire.Set(map, "tutorial", tutorial);
        }

        private static void BuildSettings(Transform root, MenuCurrencyDisplay coins)
        {
            var settings = NewScreen<SettingsScreen>("Settings", root);
            // Each word names one button: facebookDisconnect gives the FacebookDisconnectButton
            // object, the ButtonFacebookDisconnect key and the facebookDisconnectButton field.
            foreach (string button in new[] { "menu", "language", "credits", "facebookDisconnect", "restorePurchases", "privacyPolicy", "termsOfService", "rateApp" })
            {
                string word = char.ToUpper(button[0]) + button.Substring(1);
                Wire.Set(settings, button + "Button", NewButton(word + "Button", settings.transform, "Button" + word));
            }

            foreach (string toggle in new[] { "sound", "music", "notification" })
            {
                string word = char.ToUpper(toggle[0]) + toggle.Substring(1);
                Button button = NewButton(word + "Toggle", settings.transform, "Toggle" + word);
                // Toggle is the alias for the Pelsara widget, not UnityEngine.UI's Toggle. It goes
                // on the button's object and takes that button plus child On and Off objects as
                // its two visuals.
                var made = Wire.Set(button.gameObject.AddComponent<Toggle>(), "button", button);
                Wire.Set(made, "onVisual", Make("On", button.transform));
                Wire.Set(made, "offVisual", Make("Off", button.transform));
                Wire.Set(settings, toggle + "Toggle", made);
            }

            Wire.Set(settings, "menuCoinDisplay", coins);
        }

        private static GameObject RewardBoxPrefab()
        {
            var box = Make("RewardBox", null).AddComponent<RewardBoxVisual>();
            // Set returns the Animation, so the clips can be added to it.
            var animation = Set(box, "animation", box.gameObject.AddComponent<Animation>());
            foreach (string clip in new[] { "RewardBoxClosedIdle", "RewardBoxOpenIdle", "RewardBoxOpen", "RewardBoxClick" })
            {
                // All four clips last 0.5 seconds. Clips whose names end in Idle loop:
                // RewardBoxClosedIdle and RewardBoxOpenIdle loop, while RewardBoxOpen and
                // RewardBoxClick play once.
                animation.AddClip(new AnimationClip { name = clip, length = 0.5f, wrapMode = clip.EndsWith("Idle") ? WrapMode.Loop : WrapMode.Once }, clip);
            }

            Wire.Set(box, "itemTransform", Make("Item", box.transform).transform);
            // Unlike HighscoreRowPrefab, this returns what Blank.Prefab returns.
            return Blank.Prefab(box.gameObject);
        }

        private static HighscoreUserDisplay HighscoreRowPrefab()
        {
            var row = Make("HighscoreRow", null).AddComponent<HighscoreUserDisplay>();
            Wire.Set(row, "profilePicture", Make("Picture", row.transform).AddComponent<RawImage>());
            foreach (string label in new[] { "name", "score", "position" })
            {
                Wire.Set(row, label + "Label", Label(char.ToUpper(label[0]) + label.Substring(1), row.transform));
            }

            // The row component made above is returned, not Blank.Prefab's result.
            Blank.Prefab(row.gameObject);
            return row;
        }

        private static MissionProgressDisplay MissionProgress(Transform parent)
        {
            var display = Make("MissionProgress", parent).AddComponent<MissionProgressDisplay>();
            Wire.Set(display, "missionText", Label("Mission", display.transform));
            Wire.Set(display, "progressText", Label("Progress", display.transform));
            Wire.Set(display, "timeRemainingText", Label("TimeRemaining", display.transform));
            // Wire.Set returns the display, so the method hands back the component with all four
            // fields set.
            return Wire.Set(display, "progressBar", (RectTransform)Make("ProgressBar", display.transform).transform);
        }

        private static T Option<T>(string name, Transform parent, string key) where T : ExtraOption
        {
            Button button = NewButton(name, parent, key);
            var option = Wire.Set(button.gameObject.AddComponent<T>(), "button", button);
            // The game over screen these options live under starts inactive, so the search must
            // include inactive children. What it finds is the TextLocalization that NewButton put
            // on the Label child.
            return Wire.Set(option, "label", button.GetComponentInChildren<TextLocalization>(true));
        }

        private static InAppPurchaseButton PurchaseButton(string name, Transform parent)
        {
            Button button = NewButton(name, parent, "ButtonBuy");
            var purchase = Wire.Set(button.gameObject.AddComponent<InAppPurchaseButton>(), "button", button);
            return Wire.Set(purchase, "priceText", Label("Price", button.transform));
        }

        private static ScrollRect Scroll(string name, Transform parent, Vector2 contentSize)
        {
            // The view takes the full reference screen size and only vertical scrolling is
            // allowed; the content size comes from the caller.
            var scroll = Make(name, parent).AddComponent<ScrollRect>();
            ((RectTransform)scroll.transform).sizeDelta = ScreenSize;
            scroll.horizontal = false;
            scroll.content = (RectTransform)Make("Content", scroll.transform).transform;
            scroll.content.sizeDelta = contentSize;
            return scroll;
        }

        /// <summary>A screen object under the UIManager; inactive unless said otherwise.</summary>
        private static T NewScreen<T>(string name, Transform root, bool active = false) where T : UIBaseScreen
        {
            // Components added to an inactive object don't run Awake until it is activated, so
            // screen code waits until the UIManager shows the screen.
            return Make(name, root, active).AddComponent<T>();
        }

        private static GameObject Make(string name, Transform parent, bool active = true)
        {
            var made = new GameObject(name);
            // Adding a RectTransform replaces the plain Transform, which is why callers can cast
            // transform to RectTransform.
            made.AddComponent<RectTransform>();
            made.layer = Layers.UI;
            if (parent != null)
            {
                // With worldPositionStays false, the local position, rotation and scale stay as
                // created instead of being adjusted to keep the world pose.
                made.transform.SetParent(parent, false);
            }

            // Activity is set last, after parenting. Even with active true, the object stays
            // inactive in the hierarchy while its parent is inactive.
            made.SetActive(active);
            return made;
        }

        private static Text Label(string name, Transform parent, string text = "")
        {
            Text label = Make(name, parent).AddComponent<Text>();
            // With the default empty text the label starts blank.
            label.text = text;
            return label;
        }

        private static TextLocalization Localized(string name, Transform parent, string key)
        {
            return Localized(Label(name, parent), key);
        }

        private static TextLocalization Localized(Text text, string key)
        {
            // The localization goes on the same object as its Text; the TextLocalization, not the
            // Text, is returned.
            return Wire.Set(text.gameObject.AddComponent<TextLocalization>(), "key", key);
        }

        /// <summary>A button whose "Label" child shows the text of a key, or a symbol as it is (none without either).</summary>
        private static Button NewButton(string name, Transform parent, string key, string symbol = "")
        {
            Button button = Make(name, parent).AddComponent<Button>();
            // The Image gives the button a graphic. A Label child is always made and carries the
            // symbol text.
            button.gameObject.AddComponent<Image>();
            Text label = Label("Label", button.transform, symbol);
            // With no key the label keeps the symbol as typed, such as "+" on the coin button;
            // with a key, a TextLocalization is added to the label.
            if (key != null)
            {
                Localized(label, key);
            }

            return button;
        }

        /// <summary>A persistent listener, as the scene's button held it.</summary>
        private static Button Link(Button button, Object target, string method, string argument = null)
        {
            // A null argument picks the no-argument listener, as for PlayButton; otherwise the
            // string is passed with the call, as a screen name is for ChangeScreenTo.
            if (argument == null)
            {
                button.onClick.AddPersistentListener(target, method);
            }
            else
            {
                button.onClick.AddPersistentListener(target, method, argument);
            }

            return button;
        }

        /// <summary>Sets a serialized field and returns the value set.</summary>
        private static TValue Set<TValue>(Object target, string field, TValue value)
        {
            // Wire.Set hands back its target; this wrapper returns the value instead, so callers
            // can keep working with what they just set, such as the ability grid.
            Wire.Set(target, field, value);
            return value;
        }
    }
}
