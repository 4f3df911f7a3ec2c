/*
 * Plays the game end to end through a HostSession: typed commands such as press, drag, release,
 * pause and console drive the scenes, texts reads UI labels, Click presses buttons by hierarchy
 * path and Service looks up live services. The checks on movement, continues, missions,
 * achievements, social login, highscores, ads, analytics, notifications and cheats all go through
 * these paths. Several tests restart by clearing the ServiceLocator and opening a new Session on
 * the same PersistentDataPath, so what was saved there is read as on a later start. Each test ends
 * by asserting the engine logged no errors.
 */
using System;
using System.IO;
using System.Linq;
using ChartboostSDK;
using DeltaDNA;
using Facebook.Unity;
using GooglePlayGames;
using Host;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Gameplay;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Metagame.Currency;
using Pelsara.Galaga.Metagame.Missions;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.UI;
using Pelsara.Implementation.Achievements;
using Pelsara.Implementation.GameActivities;
using Pelsara.Implementation.Social;
using Prime31;
using StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Jobs 7, 12, 18, 20 and 23-28, played through the host's scenes and typed commands.</summary>
    [Collection("Engine")]
    public class ServiceJobTests : HostSession
    {
        /// <summary>
        /// Path prefixes of UI objects, joined with a child name to form the paths that Click, Find
        /// and texts take.
        /// </summary>
        private const string GameOver = "Canvas/UIManager/GameOverScreen/";
        private const string Row = "Canvas/UIManager/Highscores/Rows/HighscoreRow(Clone)/";

        private static bool Shown(string screen)
        {
            return Service<UIManager>().IsScreenShown(screen);
        }

        /// <summary>Loses every ship and waits until the game over screen has run its sequence.</summary>
        private void Die()
        {
            // A copy of the list is iterated so the loop does not depend on PlayerShips staying
            // unchanged while ships lose their health.
            foreach (var ship in Service<GameplayController>().Player.PlayerShips.ToList())
            {
                // float.MaxValue removes all health whatever the ship had.
                ship.Health.DepleteHealth(float.MaxValue);
            }

            // 8 s covers the game over sequence before the screen is checked.
            session.Wait(8f);
            Assert.True(Shown("GameOverScreen"));
        }

        [Fact]
        public void DraggingMovesTheShipWithinTheFieldHoldingFiresAndReleasingPausesUntilTheNextPress()
        {
            Play();
            var field = Service<FieldController>();
            Transform ship = Service<GameplayController>().Player.PlayerShipMovement.transform;
            // press and drag take x and y as screen fractions, which the asserts compare with
            // GetScreenPositionFromWorld.
            session.Run("press 0.5 0.2");
            session.Run("drag 1 0.3");
            session.Wait(1f);
            Vector3 right = field.GetScreenPositionFromWorld(ship.position);
            // Dragging to the right edge, x = 1, leaves the ship at 0.95, so movement is held
            // inside the field; y follows the drag to 0.3.
            Assert.InRange(right.x, 0.949f, 0.951f);
            Assert.InRange(right.y, 0.29f, 0.31f);
            Assert.Contains(Object.FindObjectsOfType<BaseBullet>(), bullet => bullet.name.StartsWith("PlayerBullet"));
            session.Run("drag 0 0.3");
            session.Wait(2f);
            // Likewise dragging to x = 0 stops at 0.05.
            Assert.InRange(field.GetScreenPositionFromWorld(ship.position).x, 0.049f, 0.051f);

            session.Run("release");
            // Releasing the touch pauses by slowing time to 0.1 and showing PAUSED; the next press
            // brings the scale back to 1.
            Assert.Equal(0.1f, Time.timeScale);
            Assert.Contains("PAUSED", session.Run("texts Canvas/UIManager/In Game/Pause"));
            session.Run("press 0.5 0.3");
            Assert.Equal(1f, Time.timeScale);
            Assert.DoesNotContain("PAUSED", session.Run("texts Canvas/UIManager/In Game/Pause"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void GameOverOffersOneContinueARunByVideoOrCoinsThenOneExtraOption()
        {
            var saveData = Service<IPlayerSaveDataService>().GetPlayerSaveData();
            int cost = Service<ConfigService>().Config.ContinueCost;
            // The profile holds exactly one coin continue's cost, so a video continue must leave
            // it unchanged.
            saveData.Coins.AddAmount(cost);
            var gameplay = Service<GameplayController>();

            // Run 1: the plays-until-video count has run out, so the video continue is offered.
            PlayerPrefs.SetInt("CONTINUE_REWARD_VIDEO_COUNT", 1);
            Play();
            session.Run("press 0.5 0.2");
            Die();
            Click(GameOver + "ContinueVideoButton");
            Assert.Equal(new[] { "DefaultRewardedVideo" }, Supersonic.Agent.ShownPlacements);
            session.Wait(4f);
            Assert.IsType<PlayGameState>(Service<GameStateMachine>().CurrentState);
            Assert.True(gameplay.Player.IsAlive);
            // The video continue charged no coins.
            Assert.Equal(cost, saveData.Coins.Amount);

            // A second death in the run offers no continue: the run's coins are banked at once.
            session.Wait(2f);
            Die();
            Assert.IsType<GameOverGameState>(Service<GameStateMachine>().CurrentState);
            int runCoins = Service<InGameCoinsController>().Currency.Amount;
            // Banking adds the run's coins to the cost still held.
            Assert.Equal(cost + runCoins, saveData.Coins.Amount);
            Click(GameOver + "MenuButton");
            session.Wait(2f);

            // Run 2: no video this time; continue with coins.
            Play();
            session.Run("press 0.5 0.2");
            Die();
            Assert.Null(Session.Find(GameOver + "ContinueVideoButton"));
            // A double tap pays once.
            Click(GameOver + "ContinueCoinsButton");
            Click(GameOver + "ContinueCoinsButton");
            // One payment: cost + runCoins - cost = runCoins.
            Assert.Equal(runCoins, saveData.Coins.Amount);
            session.Wait(4f);
            Assert.True(gameplay.Player.IsAlive);
            session.Wait(2f);
            Die();

            // After more than one game, one extra option shows; the coins are too few for an upgrade, so it is the
            // bonus-coins video.
            Assert.Null(Session.Find(GameOver + "ExtraOptions/UpgradeShipOption"));
            int banked = saveData.Coins.Amount;
            Click(GameOver + "ExtraOptions/MoreCoinsOption");
            // The bonus video adds WatchAdCoinAmount to the banked coins, then shows the gacha
            // screen.
            Assert.Equal(banked + Service<ConfigService>().Config.WatchAdCoinAmount, saveData.Coins.Amount);
            Assert.True(Shown("GachaScreen"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ADailyMissionIsAssignedAdvancesInPlayAndShowsOnPauseAndGameOver()
        {
            Mission mission = Service<MissionService>().GetCurrentMission();
            // The assigned mission is saved in the profile at once.
            Assert.Equal(mission.GetID(), Service<IPlayerSaveDataService>().GetPlayerSaveData().MissionData.MissionID);
            Assert.Equal(0, mission.GetProgressAmount());

            // Seed 1 assigns the coin collecting mission; the run's coin pickups advance it.
            Play();
            session.Run("press 0.5 0.2");
            // 12 s of firing gives the coin pickups time to advance the mission.
            session.Wait(12f);
            int progress = mission.GetProgressAmount();
            Assert.True(progress > 0);
            string shown = progress + "/" + mission.GetGoalAmount();

            // release pauses the game, and the pause screen shows progress as progress/goal.
            session.Run("release");
            Assert.Contains("MissionProgress/Progress: " + shown, session.Run("texts Canvas/UIManager/In Game/Pause"));
            session.Run("press 0.5 0.2");
            Die();
            // Progress is read again, since the run may have advanced it after the pause.
            Assert.Contains("MissionProgress/Progress: " + mission.GetProgressAmount() + "/" + mission.GetGoalAmount(), session.Run("texts " + GameOver + "MissionProgress"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PlayEventsCountTowardAchievementsReportedToGameServicesAndSavedStatisticsShowOnTheInformationScreen()
        {
            Play();
            session.Run("press 0.5 0.2");
            session.Wait(12f);
            Die();
            Click(GameOver + "EndGameButton");
            session.Wait(4f);

            // Ending the game pushes every counted achievement's progress to the signed-in game services.
            AchievementData statistics = Service<AchievementsController>().AchievementData;
            int bees = statistics.AmountOfKilledEnemiesOfType(Pelsara.Galaga.Gameplay.Ship.Enemy.Enemy.Type.Bee);
            Assert.True(bees > 0);
            // The achievement takes 100 bees, so its progress in percent is the number killed.
            Assert.Equal(bees, PlayGamesPlatform.Instance.Progress["achievement_kill_100_bees"]);
            Assert.Contains("achievement_collect_1000_coins", PlayGamesPlatform.Instance.Progress.Keys);

            // Statistics are saved when the application pauses, and the next start shows them, also after a pause there.
            session.Run("pause");
            // Clears the services so the new Session builds its own, reading the folder the first
            // one saved to.
            ServiceLocator.Instance.RemoveAll();
            var restarted = new Session(Engine.PersistentDataPath, 2);
            restarted.Wait(8f);
            restarted.Run("pause");
            // The click must give an empty reply, as successful clicks do in these tests.
            Assert.Equal(string.Empty, restarted.Run("click Canvas/UIManager/Menu/GameInformationButton"));
            string information = restarted.Run("texts Canvas/UIManager/GameInformation");
            // One game played, and the bee count from the first session survived the restart.
            Assert.Contains("TOTAL GAMES PLAYED: <color=#FF0000>1</color>", information);
            Assert.Contains("BEE</color> TOTAL:<color=#FF0000>" + bees + "</color>", information);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void FacebookLoginGivesTheFirstLoginRewardFriendsInTheDataFileShowOnHighscoresInARunAndBesideACaptive()
        {
            // Two friends and the player's posted score in the Facebook stand-in's file, read on the next start.
            File.WriteAllText(Path.Combine(Engine.PersistentDataPath, FB.FileName),
                "{ \"friends\": [ { \"id\": \"2\", \"name\": \"Ann\", \"score\": 500 }, { \"id\": \"3\", \"name\": \"Bob\", \"score\": 2000 } ], \"score\": 100 }");
            ServiceLocator.Instance.RemoveAll();
            // A new session on the same folder reads the file written above.
            new Session(Engine.PersistentDataPath, 1).Wait(8f);
            var saveData = Service<IPlayerSaveDataService>().GetPlayerSaveData();
            Click("Canvas/UIManager/Menu/HighscoresButton");
            Click("Canvas/UIManager/Highscores/FacebookButton");
            Assert.True(Service<IFacebookService>().IsLoggedIn());
            Assert.True(Shown("GachaScreen"));
            session.Wait(1f);
            Assert.True(Service<IFacebookService>().HasPublishPermissions());
            // Three gacha reveals, each with its wait; afterwards the gacha screen is closed.
            foreach (float reveal in new[] { 3f, 3f, 1f })
            {
                Click("Canvas/UIManager/GachaScreen/GachaButton");
                session.Wait(reveal);
            }

            Assert.False(Shown("GachaScreen"));
            // The reveals' coins and capsules land in the profile, which also records the social
            // login.
            Assert.Equal(500, saveData.Coins.Amount);
            Assert.Equal(3, saveData.WarpCapsules.Amount);
            Assert.True(saveData.HasLoggedInOnSocialNetworkBefore());
            // Builds the expected text of one row: the name line, then score and position lines
            // each prefixed with the row path as texts prints them; the first prefix is left off
            // so Contains matches wherever the row starts.
            Func<string, long, int, string> listed = (name, score, position) => "Name: " + name + Environment.NewLine + Row + "Score: " + score + Environment.NewLine + Row + "Position: " + position;
            string rows = session.Run("texts Canvas/UIManager/Highscores/Rows");
            // Rows are sorted by score, highest first: Bob 2000, Ann 500, then the player's posted
            // 100.
            Assert.Contains(listed("Bob", 2000, 1), rows);
            Assert.Contains(listed("Ann", 500, 2), rows);
            Assert.Contains(listed("Local Player", 100, 3), rows);
            Click("Canvas/UIManager/Highscores/CloseButton");

            // The run loads the scores itself: passing each friend's score shows the friend-beaten display.
            Play();
            // The ship cannot die, and with no press it does not fire, so the score rises in the
            // console's 1000-point steps.
            session.Run("console PlayerInvulnerability");
            session.Wait(1f);
            AchievementData statistics = Service<AchievementsController>().AchievementData;
            RectTransform line1 = (RectTransform)Session.Find("Canvas/UIManager/In Game/FriendBeaten/line1RectTransform").transform;
            session.Run("console Add1000Score");
            session.Wait(1f);
            // 1000 passes Ann's 500 only: one friend beaten.
            Assert.Equal(1, statistics.FriendsScoreBeaten);
            Assert.Equal(new Vector2(36f, 0f), line1.anchoredPosition);
            Assert.Equal(100d, PlayGamesPlatform.Instance.Progress["achievement_beat_a_friend"]);
            session.Wait(5f);
            // Two more steps reach 3000 and pass Bob's 2000.
            session.Run("console Add1000Score");
            session.Run("console Add1000Score");
            session.Wait(1f);
            Assert.Equal(2, statistics.FriendsScoreBeaten);
            // The friend-beaten display is laid out the same for the second friend.
            Assert.Equal(new Vector2(36f, 0f), line1.anchoredPosition);

            // A captive ship shows a friend's picture beside it.
            session.Run("console SpawnTwin");
            session.Wait(0.5f);
            // The ?. makes a missing RawImage fail the NotNull instead of throwing.
            Assert.NotNull(Service<GameplayController>().DisplayRandomFriendImage.GetComponentInChildren<UnityEngine.UI.RawImage>()?.texture);

            // The posted best is kept in the file: after a restart and a login, Highscores lists it.
            Die();
            // The run's score is posted as the best, and as it passed Bob's 2000 the player tops
            // the list after the restart and login.
            int best = Service<ScoreController>().Score;
            ServiceLocator.Instance.RemoveAll();
            new Session(Engine.PersistentDataPath, 1).Wait(8f);
            Click("Canvas/UIManager/Menu/HighscoresButton");
            Click("Canvas/UIManager/Highscores/FacebookButton");
            Assert.Contains(listed("Local Player", best, 1), session.Run("texts Canvas/UIManager/Highscores/Rows"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void HighscoresAreSubmittedToGameServicesAndTheLeaderboardAndAchievementsButtonsShowThem()
        {
            // The game services are signed in from the start, so the score is submitted without a
            // login step.
            Assert.True(Service<GameActivitiesProvider>().IsLoggedIn);
            Play();
            session.Run("press 0.5 0.2");
            session.Wait(3f);
            Die();
            int score = Service<ScoreController>().Score;
            // The score reaches the game services under the provider's leaderboard ID.
            Assert.Contains(PlayGamesPlatform.Instance.Scores, s => s.value == score && s.leaderboardID == Service<GameActivitiesProvider>().LeaderboardID);
            Click(GameOver + "EndGameButton");
            session.Wait(3f);
            Click(GameOver + "MenuButton");
            session.Wait(1f);

            Click("Canvas/UIManager/Menu/HighscoresButton");
            Click("Canvas/UIManager/Highscores/LeaderboardButton");
            Click("Canvas/UIManager/Highscores/AchievementsButton");
            // Each button opened its own UI, in click order.
            Assert.Equal(new[] { "leaderboard", "achievements" }, PlayGamesPlatform.Instance.ShownUI);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void InterstitialsShowOnLeavingGameOverOrEnteringSettingsOnlyWhenTheRulesAllow()
        {
            // A new player gets none.
            Click("Canvas/UIManager/Menu/SettingsButton");
            Assert.Empty(Chartboost.ShownInterstitials);
            Click("Canvas/UIManager/Settings/MenuButton");

            // A player with a best above 5000, a fifth game and the countdown run out gets one on leaving game over.
            var saveData = Service<IPlayerSaveDataService>().GetPlayerSaveData();
            // 6000 is above the 5000 best the rule needs; four NewGameplayStarted calls plus this
            // Play make the fifth game.
            saveData.PlayerUserData.Score = 6000;
            for (int game = 0; game < 4; game++)
            {
                Service<AchievementsController>().AchievementData.NewGameplayStarted();
            }

            PlayerPrefs.SetInt("CHARTBOOST_INTERSTITIAL_COUNT", 1);
            Play();
            session.Run("press 0.5 0.2");
            session.Wait(3f);
            Die();
            Click(GameOver + "EndGameButton");
            session.Wait(3f);
            Click(GameOver + "MenuButton");
            // Leaving game over by the MenuButton showed exactly one interstitial.
            Assert.Single(Chartboost.ShownInterstitials);

            // Showing one restarts the countdown, so entering settings next shows none.
            Click("Canvas/UIManager/Menu/SettingsButton");
            Assert.Single(Chartboost.ShownInterstitials);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheGamesEventsReachTheAnalyticsStandIn()
        {
            // Single in the asserts below also checks each event was recorded exactly once.
            var events = DDNA.Instance.RecordedEvents;
            Assert.Equal(0, events.Single(e => e.Name == "newPlayer").Parameters["coinsBalance"]);

            // Approves only the coin doubler purchase.
            IAP.TestPurchaseApproval = id => id == "coin_doubler";
            Click("Canvas/UIManager/Menu/CoinDoublerButton");
            Click("Canvas/UIManager/CoinDoublerShop/BuyButton");
            Assert.Equal("coin_doubler", events.Single(e => e.Name == "transaction").Parameters["productID"]);
            Click("Canvas/UIManager/CoinDoublerShop/MenuButton");
            session.Wait(1f);

            Play();
            // The ship in use is reported when play starts.
            Assert.Equal(PlayerShipType.Galaga, events.Single(e => e.Name == "missionStarted").Parameters["shipID"]);
            session.Run("press 0.5 0.2");
            session.Wait(3f);
            Die();
            Click(GameOver + "EndGameButton");
            session.Wait(3f);
            Click(GameOver + "MenuButton");
            // The final score is reported on leaving game over.
            Assert.Equal(Service<ScoreController>().Score, events.Single(e => e.Name == "missionCompleted").Parameters["userScore"]);
            Assert.Contains(events, e => e.Name == "uiInteraction" && (string)e.Parameters["UIName"] == "scoreScreenHome");

            session.Wait(2f);
            Click("Canvas/UIManager/Menu/HighscoresButton");
            Click("Canvas/UIManager/Highscores/FacebookButton");
            Assert.Equal("Facebook", events.Single(e => e.Name == "socialConnect").Parameters["socialPlatform"]);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PausingTheApplicationSchedulesRemindersForRunningUpgradesAndTheChestWhenNotificationsAreOn()
        {
            // Claim the first free chest, so the next one is not ready yet.
            Click("Canvas/UIManager/Menu/FreeRewardChest/ClaimButton");
            // Four reveals with 3 s waits close the chest's gacha screen.
            for (int item = 0; item < 4; item++)
            {
                Click("Canvas/UIManager/GachaScreen/GachaButton");
                session.Wait(3f);
            }

            Assert.False(Shown("GachaScreen"));
            // AddCoins gives enough to buy the first upgrade, which then starts running.
            session.Run("console AddCoins");
            Click("Canvas/UIManager/Menu/UpgradesButton");
            Click("Canvas/UIManager/Upgrades/Entries/UpgradeEntry(Clone)/UpgradeButton");
            Click("Canvas/UIManager/Upgrades/MenuButton");

            session.Run("pause");
            // Sorted by request code so the order is fixed: 1 is the upgrade reminder, 2 the
            // chest.
            var scheduled = EtceteraAndroid.ScheduledNotifications.OrderBy(n => n.requestCode).ToList();
            Assert.Equal(new[] { 1, 2 }, scheduled.Select(n => n.requestCode));
            Assert.Contains("Spreadshot", scheduled[0].tickerText);
            // The upgrade finishes within a minute; the chest reminder is six hours out, less up
            // to 60 s already passed.
            Assert.InRange(scheduled[0].secondsFromNow, 1, 60);
            Assert.InRange(scheduled[1].secondsFromNow, 6 * 3600 - 60, 6 * 3600);
            session.Run("resume");

            Click("Canvas/UIManager/Menu/SettingsButton");
            // Turning notifications off in Settings means the next pause schedules none.
            Click("Canvas/UIManager/Settings/NotificationToggle");
            session.Run("pause");
            Assert.Empty(EtceteraAndroid.ScheduledNotifications);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ConsoleCommandsAndTheCheatButtonChangeTheGame()
        {
            // Unknown commands are reported; known ones reply with an empty string.
            Assert.Equal("no console command Nothing", session.Run("console Nothing"));
            Assert.Equal(string.Empty, session.Run("console AddCoins"));
            // AddCoins takes a new profile to 5000.
            Assert.Equal(5000, Service<IPlayerSaveDataService>().GetPlayerSaveData().Coins.Amount);

            Play();
            PlayerShip ship = Service<GameplayController>().Player.PlayerShips[0];
            Click("Canvas/UIManager/In Game/CheatButton");
            // The cheat disables the ship's trigger volume, found even among inactive children,
            // and raises the shot count to 5.
            Assert.False(ship.GetComponentInChildren<TriggerVolume>(true).enabled);
            Assert.Equal(5, ship.Cannon.ShotCount);
            int score = Service<ScoreController>().Score;
            session.Run("console Add1000Score");
            Assert.Equal(score + 1000, Service<ScoreController>().Score);
            session.Run("console CompleteMission");
            Assert.True(Service<MissionService>().GetCurrentMission().IsCompleted());

            Click("Canvas/UIManager/In Game/CheatButton");
            Assert.True(ship.GetComponentInChildren<TriggerVolume>(true).enabled);
            // Turning the cheat off restores the trigger volume but leaves the shot count at 5.
            Assert.Equal(5, ship.Cannon.ShotCount);
            Assert.Empty(Engine.Errors);
        }
    }
}
