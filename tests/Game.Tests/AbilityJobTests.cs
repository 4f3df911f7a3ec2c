using System;
using System.Globalization;
using System.Linq;
using Host;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Ship.Player;
using StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The abilities job through the host: each ship ability acts, the fire-rate upgrade counts, one magnet per ship.</summary>
    [Collection("Engine")]
    public class AbilityJobTests : HostSession
    {
        private GameplayController Gameplay
        {
            get { return Service<GameplayController>(); }
        }

        private static BaseAbility Running(AbilityType type)
        {
            return Object.FindObjectsOfType<BaseAbility>().SingleOrDefault(ability => ability.AbilityType == type);
        }

        /// <summary>Selects the ship as its select button does, then plays without pressing, so the main cannon stays off.</summary>
        private void PlayWith(PlayerShipType type)
        {
            Service<GameDataController>().GameData.SetSelectedPlayerShip(type);
            Gameplay.Player.ReplaceShip(Service<GameDataController>().GameData.SelectedPlayerShip);
            Play();
            session.Run("console PlayerInvulnerability");
            session.Wait(4f);
        }

        [Fact]
        public void SpreadshotAndTwinLaserKillEnemiesWithTheMainCannonOff()
        {
            PlayWith(PlayerShipType.Galaga);
            int kills = 0;
            Gameplay.EnemyManager.EnemyDestroyedByPlayerEvent += enemy => kills++;
            foreach (AbilityType type in new[] { AbilityType.Spreadshot, AbilityType.TwinLaser })
            {
                int before = kills;
                session.Run("console SetActiveSlot" + (type == AbilityType.Spreadshot ? 0 : 1));
                BaseAbility ability = Running(type);
                session.Wait(ability.AutoDeactivateTimer.Duration + 0.1f);
                Assert.True(kills > before, type + " killed nothing");
                Assert.Null(Running(type));
            }

            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void RicochetBulletsRunForTheirDurationWithTheMainCannonSilenced()
        {
            PlayWith(PlayerShipType.Starblade);
            session.Run("console SetActiveSlot1");
            PlayerShip ship = Gameplay.Player.PlayerShips[0];
            Assert.True(Running(AbilityType.RicochetBullets).AutoDeactivateTimer.Duration >= 5f);
            session.Wait(Running(AbilityType.RicochetBullets).AutoDeactivateTimer.Duration - 0.5f);
            Assert.Equal(0, ship.Cannon.ShotCount);
            Assert.NotEmpty(Object.FindObjectsOfType<RicochetBullet>());
            session.Wait(1f);
            Assert.Null(Running(AbilityType.RicochetBullets));
            Assert.Equal(1, ship.Cannon.ShotCount);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AnExplosiveShotThatHitsScattersDebris()
        {
            PlayWith(PlayerShipType.Starblade);
            int debris = 0;
            session.Run("console SetActiveSlot0");
            session.Run("press 0.5 0.2");
            for (int frame = 0; frame < 300 && debris == 0; frame++)
            {
                // The ship follows the pointer under the nearest enemy, so the shot fired straight ahead can hit.
                float shipX = Gameplay.Player.PlayerShips[0].transform.position.x;
                EnemyShip enemy = Object.FindObjectsOfType<EnemyShip>().OrderBy(e => Math.Abs(e.transform.position.x - shipX)).FirstOrDefault();
                float x = enemy == null ? 0.5f : Service<FieldController>().GetScreenPositionFromWorld(enemy.transform.position).x;
                session.Run("drag " + x.ToString(CultureInfo.InvariantCulture) + " 0.2");
                debris = Object.FindObjectsOfType<OnHitDamageTrigger>().Length;
            }

            Assert.True(debris > 0, "no debris spawned");
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ABoughtFireRateLevelSetsTheFireRatePickupsBoostLengthAndRate()
        {
            AbilityUpgrade fireRate = Service<AbilityUpgradeFactory>().GetAbility(PlayerShipType.Galaga, AbilityType.FireRate);
            fireRate.Buy();
            fireRate.Buy();
            fireRate.ForceReady();
            var level = fireRate.GetCurrentValue<FireRateSlotConfig>();
            Assert.Equal((11f, 1.75f), (level.fireRatePickUpDuration, level.fireRateMultiplier));
            PlayWith(PlayerShipType.Galaga);
            PlayerShip ship = Gameplay.Player.PlayerShips[0];
            float baseRate = ship.Cannon.FireRateBoost;
            session.Run("console PlayerVulnerability");
            Gameplay.PickUpController.Spawn(PickUpType.FireRate, ship.transform.position);
            session.Wait(0.5f);
            session.Run("console PlayerInvulnerability");
            Assert.Equal(1.75f * baseRate, ship.Cannon.FireRateBoost);
            session.Wait(level.fireRatePickUpDuration - 1f);
            Assert.Equal(1.75f * baseRate, ship.Cannon.FireRateBoost);
            session.Wait(1f);
            Assert.Equal(baseRate, ship.Cannon.FireRateBoost);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ALostShipsMagnetStopsSoTheMenuHasNoneAndTheNextRunOne()
        {
            Play();
            Gameplay.Player.PlayerShips.Single().Health.DepleteHealth(float.MaxValue);
            session.Wait(12f);
            Assert.Equal(string.Empty, session.Run("click Canvas/UIManager/GameOverScreen/EndGameButton"));
            session.Wait(10f);
            Assert.Equal(string.Empty, session.Run("click Canvas/UIManager/GameOverScreen/MenuButton"));
            session.Wait(2f);
            Assert.Null(Running(AbilityType.MainMagnet));
            Play();
            Assert.NotNull(Running(AbilityType.MainMagnet));
            Assert.Empty(Engine.Errors);
        }
    }
}
