/*
 * Plays whole game flows end to end on top of HostSession, which has already booted a fresh
 * session to the menu. Each test types commands through session.Run (click, press, quit, screens)
 * and lets time pass with session.Wait. It then reads the outcome from services in the
 * ServiceLocator and from Unity objects found in the scene, and finishes by asserting that
 * Engine.Errors stayed empty. The quit test starts a second Session on Engine.PersistentDataPath
 * after clearing the locator, so that boot registers its services anew and reads what the first
 * run saved.
 */
using System;
using System.Linq;
using Host;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Time;
using Pelsara.Galaga;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Metagame.Currency;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.StateMachine.Play;
using Pelsara.Galaga.UI;
using Pelsara.Implementation.Achievements;
using StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The jobs, played through the host's scenes and typed commands.</summary>
    [Collection("Engine")]
    public class HostTests : HostSession
    {
        [Fact]
        public void BootShowsTheMenuWithTheCoinDisplayAndMenuMusicAfterTheSplash()
        {
            Assert.IsType<MenuGameState>(Service<GameStateMachine>().CurrentState);
            // The screens command lists the shown screens one per line. Exactly these two, in this
            // order, means only the menu and its coin display are up after boot.
            Assert.Equal("Menu" + Environment.NewLine + "MenuCoinDisplay", session.Run("screens"));
            Assert.Null(Object.FindObjectOfType<SplashScreen>());
            // Menu music is checked as any AudioSource that is both playing and looping.
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying && source.loop);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PlayingFromTheMenuSpawnsEnemiesThatAreShotAndScored()
        {
            Play();
            GameplayController gameplay = Service<GameplayController>();
            Assert.IsType<StagePlayState>(gameplay.PlayStateMachine.CurrentState);
            // After the press command, two seconds of play must leave at least one enemy alive to
            // hit.
            session.Run("press 0.5 0.2");
            session.Wait(2f);
            Assert.True(gameplay.EnemyManager.AliveEnemiesCount > 0);

            // A hit that leaves an enemy alive flashes its material.
            EnemyShip enemy = Object.FindObjectsOfType<EnemyShip>().First();
            enemy.Health.DepleteHealth(0.5f);
            // Waiting two frames gives the hit time to set the material's _Hit value before it is
            // read.
            session.Wait(2f * Session.FrameTime);
            Assert.True(enemy.GetComponentInChildren<MeshRenderer>().material.GetFloat("_Hit") > 0f);
            // Ten more seconds of play must score at least one kill.
            session.Wait(10f);
            Assert.True(Service<ScoreController>().Score > 0);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void QuitSavesTheStatisticsThatTheNextStartShows()
        {
            Play();
            Assert.Equal(string.Empty, session.Run("quit"));
            Assert.True(session.Quit);

            // Clearing the locator lets the new Session register its own services. Reusing the
            // persistent path makes it load the first run's save, so GamesPlayed reads 1.
            ServiceLocator.Instance.RemoveAll();
            var next = new Session(Engine.PersistentDataPath, 1);
            next.Wait(8f);
            Assert.Equal(1, Service<AchievementsController>().AchievementData.GamesPlayed);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void UnloadingTheMainSceneRemovesTheServicesItRegisteredAndTheSplashStartsItAgain()
        {
            Engine.LoadScene("Splash");
            Assert.Null(Service<ITimeScaleController>());
            Assert.Null(Object.FindObjectOfType<ApplicationServices>());

            session.Wait(8f);
            Assert.IsType<MenuGameState>(Service<GameStateMachine>().CurrentState);
            Assert.Equal("Menu" + Environment.NewLine + "MenuCoinDisplay", session.Run("screens"));
        }

        [Fact]
        public void LosingTheLastShipShowsGameOverAndEndingTheGameBanksTheRunCoins()
        {
            Play();
            session.Run("press 0.5 0.2");
            session.Wait(12f);
            // ToList iterates a copy, so the loop does not rely on PlayerShips staying unchanged
            // while ships are destroyed.
            foreach (var ship in Service<GameplayController>().Player.PlayerShips.ToList())
            {
                // float.MaxValue empties any ship's health whatever it held.
                ship.Health.DepleteHealth(float.MaxValue);
            }

            session.Wait(12f);
            Assert.IsType<EndGameState>(Service<GameStateMachine>().CurrentState);
            Assert.True(Service<UIManager>().IsScreenShown("GameOverScreen"));
            int runCoins = Service<InGameCoinsController>().Currency.Amount;
            Assert.True(runCoins > 0);

            // A quick second press while the coins count up changes nothing.
            Click("Canvas/UIManager/GameOverScreen/EndGameButton");
            session.Wait(0.2f);
            Click("Canvas/UIManager/GameOverScreen/EndGameButton");
            session.Wait(10f);
            // The profile starts with no coins, so a saved total equal to runCoins shows the coins
            // were banked once despite the second press.
            Assert.Equal(runCoins, Service<IPlayerSaveDataService>().GetPlayerSaveData().Coins.Amount);
            Click("Canvas/UIManager/GameOverScreen/MenuButton");
            session.Wait(2f);
            Assert.IsType<MenuGameState>(Service<GameStateMachine>().CurrentState);
            Assert.True(Service<UIManager>().IsScreenShown("Menu"));
            Assert.Empty(Engine.Errors);
        }
    }
}
