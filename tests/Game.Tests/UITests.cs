/*
 * Tests the menu UI: the screen stack with the coin display, the back key and its blocking, hide
 * notices to child handlers, a reused highscore row, and the HUD's new highscore message across
 * games. xUnit makes a new class instance for each test, so the constructor resets the engine,
 * points save data at a new temporary folder, registers a config and a player prefs save service,
 * and puts the game state machine in its initialized state. Scenes are registered as builder
 * callbacks and loaded through StandIn.Engine, and Wire.Set sets private fields.
 */
using Host;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.UI;
using Pelsara.Galaga.UI.InGame;
using Pelsara.Galaga.UI.Screens;
using Pelsara.Galaga.UI.Screens.Highscore;
using Pelsara.Galaga.Warping;
using Pelsara.Implementation.Social;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class UITests
    {
        /// <summary>
        /// One game state machine per test, because each test gets its own instance of this class.
        /// </summary>
        private readonly GameStateMachine gameStateMachine = new GameStateMachine();

        public UITests()
        {
            StandIn.Engine.Reset();
            StandIn.Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            ServiceLocator.Instance.RemoveAll();

            var config = ScriptableObject.CreateInstance<Config>();
            // A warp config with warpCapsulesRequiredToWarp set to a single 0, plus an empty score
            // milestone config.
            Wire.Set(config, "warpSectorsConfig", Wire.Set(ScriptableObject.CreateInstance<WarpSectorsConfig>(), "warpCapsulesRequiredToWarp", new[] { 0 }));
            Wire.Set(config, "scoreMilestoneConfig", ScriptableObject.CreateInstance<ScoreMilestoneConfig>());
            ServiceLocator.Instance.RegisterInstance(Wire.Set(new GameObject().AddComponent<ConfigService>(), "config", config));
            // Registered under the interface so GetService<IPlayerSaveDataService> returns it.
            ServiceLocator.Instance.RegisterInstance<IPlayerSaveDataService>(new PlayerSaveDataPlayerPrefsService());
            gameStateMachine.Start();
            gameStateMachine.DoTransition<InitializeGameTransition>();
            ServiceLocator.Instance.RegisterInstance(gameStateMachine);
        }

        private static T Add<T>(string name, Transform parent) where T : Component
        {
            var gameObject = new GameObject(name);
            // worldPositionStays false keeps the child's local transform as it was, rather than
            // adjusting it to hold its world position.
            gameObject.transform.SetParent(parent, false);
            return gameObject.AddComponent<T>();
        }

        /// <summary>
        /// GalagaUIManager over the screens Menu, Settings and Credits and the coin display; returns
        /// it after the first frame has shown the start screen.
        /// </summary>
        private static GalagaUIManager LoadMenuScene(out MenuCurrencyDisplay coinDisplay)
        {
            MenuCurrencyDisplay display = null;
            // The builder runs when the scene loads. display is captured from it so the coin
            // display can be handed back through the out parameter.
            StandIn.Engine.RegisterScene("UI", () =>
            {
                var root = new GameObject("UI").transform;
                foreach (var name in new[] { "Menu", "Settings", "Credits" })
                {
                    Add<UIBaseScreen>(name, root);
                }
                display = Add<MenuCurrencyDisplay>("CoinDisplay", root);
                Wire.Set(display, "coinsText", Add<Text>("Coins", display.transform));
                Wire.Set(display, "warpCapsulesText", Add<Text>("WarpCapsules", display.transform));
                Wire.Set(display, "coinButton", new GameObject("CoinButton"));
                Wire.Set(root.gameObject.AddComponent<GalagaUIManager>(), "menuCoinDisplay", display);
            });
            StandIn.Engine.LoadScene("UI");
            // One tick lets the manager show its start screen.
            StandIn.Engine.Tick(0.1f);
            coinDisplay = display;
            return Object.FindObjectOfType<GalagaUIManager>();
        }

        private static void PressBack()
        {
            StandIn.Engine.KeyDown(KeyCode.Escape);
            StandIn.Engine.Tick(0.1f);
        }

        private static string[] ShownScreens(UIManager manager)
        {
            // GetComponentsInChildren leaves out inactive objects by default, so this lists only
            // the shown screens, including the coin display.
            return manager.GetComponentsInChildren<UIBaseScreen>().Select(screen => screen.name).ToArray();
        }

        [Fact]
        public void ChangingToMenuShowsTheCoinDisplayWithTheSavedCoinsAndFollowsThem()
        {
            var saveData = ServiceLocator.Instance.GetService<IPlayerSaveDataService>().GetPlayerSaveData();
            // The 40 coins are saved before the scene loads, so the display starts from the saved
            // value.
            saveData.Coins.AddAmount(40);
            var manager = LoadMenuScene(out var coinDisplay);
            Assert.Equal(new[] { "Menu", "CoinDisplay" }, ShownScreens(manager));

            manager.ChangeScreenTo("Settings");
            Assert.Equal(new[] { "Settings" }, ShownScreens(manager));

            manager.ChangeScreenTo("Menu");
            Assert.Equal(new[] { "Menu", "CoinDisplay" }, ShownScreens(manager));
            saveData.Coins.AddAmount(2);
            // The first Text is the coins label, added first. It reads 42 straight after
            // AddAmount(2), so the display follows the coin amount as it changes.
            Assert.Equal("42", coinDisplay.GetComponentsInChildren<Text>()[0].text);
        }

        [Fact]
        public void BackKeyGoesBackThroughTheStackAndIsIgnoredWhileBlocked()
        {
            var manager = LoadMenuScene(out _);
            var changes = new List<string>();
            manager.OnScreenChangedEvent += (previous, current) => changes.Add(previous.name + ">" + current.name);
            manager.ChangeScreenTo("Settings");
            manager.ChangeScreenTo("Credits");

            // While blocked, Escape is ignored and Credits stays shown.
            manager.BlockBackButton();
            PressBack();
            Assert.Equal(new[] { "Credits" }, ShownScreens(manager));

            manager.AllowBackButton();
            PressBack();
            Assert.Equal(new[] { "Settings" }, ShownScreens(manager));
            PressBack();
            Assert.Equal(new[] { "Menu", "CoinDisplay" }, ShownScreens(manager));
            // Back on Menu there is nothing left to go back to, so this press adds no fifth
            // change.
            PressBack();
            Assert.Equal(new[] { "Menu>Settings", "Settings>Credits", "Credits>Settings", "Settings>Menu" }, changes);
        }

        private class HideCounter : MonoBehaviour, IOnScreenHide
        {
            /// <summary>
            /// Counts calls to OnScreenHide.
            /// </summary>
            public int Hides;

            public void OnScreenHide()
            {
                Hides++;
            }
        }

        [Fact]
        public void HidingAScreenTellsItsActiveChildrenThatImplementTheHideHandler()
        {
            var manager = LoadMenuScene(out _);
            // The handler is an active child of the Menu screen, so leaving Menu must tell it
            // once.
            var counter = Add<HideCounter>("Handler", manager.GetScreenByName("Menu").transform);
            manager.ChangeScreenTo("Settings");
            Assert.Equal(1, counter.Hides);
        }

        [Fact]
        public void AReusedHighscoreRowKeepsItsNewUsersPictureWhenTheOldUsersArrivesLate()
        {
            var row = new GameObject("Row").AddComponent<HighscoreUserDisplay>();
            foreach (var label in new[] { "nameLabel", "scoreLabel", "positionLabel" })
            {
                Wire.Set(row, label, Add<Text>(label, row.transform));
            }
            var picture = Add<RawImage>("Picture", row.transform);
            Wire.Set(row, "profilePicture", picture);
            // The row first gets a user with a picture address, and then, at the same position, a
            // user without one.
            row.UpdateData(new FacebookUser { Name = "Ann", PictureUrl = "https://graph.facebook.com/2/picture" }, 1);
            row.UpdateData(new FacebookUser { Name = "Bob" }, 1);
            for (int frame = 0; frame < 5; frame++)
            {
                StandIn.Engine.Tick(0.1f);
            }
            // After five frames the texture is still null, so the first user's picture does not
            // land on the reused row.
            Assert.Null(picture.texture);
        }

        [Fact]
        public void ScoreDisplayShowsTheNewHighscoreMessageOncePerGame()
        {
            // The saved best score is 100, so 150 beats it.
            ServiceLocator.Instance.GetService<IPlayerSaveDataService>().GetPlayerSaveData().PlayerUserData.Score = 100;
            ScoreController scoreController = null;
            MessageDisplayController messages = null;
            StandIn.Engine.RegisterScene("HUD", () =>
            {
                var localization = new GameObject("Localization").AddComponent<LocalizationService>();
                // The localization CSV maps the NewHighscoreText key to the text the asserts
                // count.
                Wire.Set(localization, "localizationFile", new TextAsset("key,english\nNewHighscoreText,NEW HIGHSCORE!"));
                ServiceLocator.Instance.RegisterInstance<ILocalizationService>(localization);
                ServiceLocator.Instance.RegisterInstance<IAudioService>(new GameObject("Audio").AddComponent<AudioManager>());
                ServiceLocator.Instance.RegisterInstance(new StageEventBusService());

                scoreController = Wire.Set(new GameObject("Score").AddComponent<ScoreController>(), "enemyBalance", ScriptableObject.CreateInstance<EnemyBalance>());
                ServiceLocator.Instance.RegisterInstance(scoreController);

                var messagePrefab = new GameObject("Message").AddComponent<InGameMessage>();
                Wire.Set(messagePrefab, "lines", new[] { Add<Text>("Line", messagePrefab.transform) });
                StandIn.Engine.MarkPrefab(messagePrefab.gameObject);
                messages = new GameObject("Messages").AddComponent<MessageDisplayController>();
                // The same message prefab fills all five message slots.
                Wire.Set(messages, "messagePrefabs", Enumerable.Repeat(messagePrefab, 5).ToArray());
                ServiceLocator.Instance.RegisterInstance(messages);

                Wire.Set(new GameObject("HUD").AddComponent<ScoreDisplay>(), "ScoreValueLabel", new GameObject("ScoreValue").AddComponent<Text>());
            });
            StandIn.Engine.LoadScene("HUD");

            for (int game = 0; game < 2; game++)
            {
                // In each game, 90 stays below the best, 150 shows the message and 200 must not
                // show it again. No time passes, so earlier messages stay and the count is game +
                // 1.
                gameStateMachine.DoTransition<StartGameTransition>();
                scoreController.SetScore(90);
                scoreController.SetScore(150);
                scoreController.SetScore(200);
                Assert.Equal(game + 1, messages.GetComponentsInChildren<Text>().Count(text => text.text == "NEW HIGHSCORE!"));
                // Die, End and Reset bring the state machine back to where StartGame can be
                // applied again.
                gameStateMachine.DoTransition<DieGameTransition>();
                gameStateMachine.DoTransition<EndGameTransition>();
                gameStateMachine.DoTransition<ResetGameTransition>();
            }

            // A 3 s tick clears every message shown in both games.
            StandIn.Engine.Tick(3f);
            Assert.Empty(messages.GetComponentsInChildren<Text>());
        }
    }
}
