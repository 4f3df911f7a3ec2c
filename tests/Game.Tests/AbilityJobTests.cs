/*
 * Drives the whole game through the host session to check ship abilities end to end: console
 * commands unlock ships, toggle invulnerability and fire ability slots, clicks walk the menus, and
 * timed waits let the engine run while the tests read live objects. PlayWith is the shared entry:
 * it picks a ship from the carousel and starts a run. Each test then activates a slot, finds the
 * live ability with Running, and watches kill events, positions, cannon shot counts or fire-rate
 * boosts. Every test ends by requiring that the engine logged no errors.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using Host;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Pooling;
using UnityEngine;
using StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The abilities job through the host: each ship ability acts, the fire-rate upgrade counts, one magnet per ship.</summary>
    [Collection("Engine")]
    public class AbilityJobTests : HostSession
    {
        /// <summary>
        /// Fetched from the service lookup on each access rather than stored in a field.
        /// </summary>
        private GameplayController Gameplay
        {
            get { return Service<GameplayController>(); }
        }

        /// <summary>
        /// Gives null when no ability of this type is live. SingleOrDefault throws if two are live,
        /// so every call also checks that at most one instance of the type runs; the twin-laser and
        /// magnet tests rely on this.
        /// </summary>
        private static BaseAbility Running(AbilityType type)
        {
            return Object.FindObjectsOfType<BaseAbility>().SingleOrDefault(ability => ability.AbilityType == type);
        }

        /// <summary>Owns every ship, selects this one through its carousel entry (the n-th clone after the first entry),
        /// then plays without pressing, so the main cannon stays off.</summary>
        private void PlayWith(PlayerShipType type)
        {
            session.Run("console PurchaseAllTheShips");
            Click("Canvas/UIManager/Menu/ShipSelectButton");
            for (int i = 0; i < (int)type; i++)
            {
                Click("Canvas/UIManager/PlayerShipSelectScreen/NextShipButton");
                session.Wait(1f);
            }

            // The path is built from the enum number. Galaga's entry is the plain ShipSelectData,
            // and any other type numbered n is ShipSelectData(Clone)#n; for example, a type
            // numbered 2 clicks ShipSelectData(Clone)#2/SelectButton.
            Click("Canvas/UIManager/PlayerShipSelectScreen/Carousel/ShipSelectData" + (type == PlayerShipType.Galaga ? "" : "(Clone)#" + (int)type) + "/SelectButton");
            // Single also fails unless the player flies exactly one ship.
            Assert.Equal(type, Gameplay.Player.PlayerShips.Single().PlayerShipConfig.PlayerShipType);
            Play();
            // Tests that need the ship hurt, such as the fire-rate pickup and the lost-ship cases,
            // switch to PlayerVulnerability themselves.
            session.Run("console PlayerInvulnerability");
            session.Wait(4f);
        }

        [Fact]
        public void SpreadshotAndTwinLaserKillEnemiesWithTheMainCannonOff()
        {
            PlayWith(PlayerShipType.Galaga);
            int kills = 0;
            // The handler stays subscribed for the whole test, so kills is a running total and
            // each ability is judged by the rise over before.
            Gameplay.EnemyManager.EnemyDestroyedByPlayerEvent += enemy => kills++;
            foreach (AbilityType type in new[] { AbilityType.Spreadshot, AbilityType.TwinLaser })
            {
                int before = kills;
                session.Run("console SetActiveSlot" + (type == AbilityType.Spreadshot ? 0 : 1));
                // This is read right after the slot fires. A null here fails on
                // AutoDeactivateTimer, so the ability must have started at once.
                BaseAbility ability = Running(type);
                // The wait is the ability's own duration plus a tenth of a second, so it has time
                // to kill and then to switch itself off, which the null check confirms.
                session.Wait(ability.AutoDeactivateTimer.Duration + 0.1f);
                Assert.True(kills > before, type + " killed nothing");
                Assert.Null(Running(type));
            }

            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void RicochetBulletsRunForTheirDurationWithTheMainCannonSilencedAndTurnOffWhatTheyKill()
        {
            PlayWith(PlayerShipType.Starblade);
            session.Run("console SetActiveSlot1");
            PlayerShip ship = Gameplay.Player.PlayerShips[0];
            Assert.True(Running(AbilityType.RicochetBullets).AutoDeactivateTimer.Duration >= 5f);

            // A kill is announced before its bullet bounces: by the frame's end, the bullet at the kill heads elsewhere.
            var headings = new List<(RicochetBullet Bullet, Vector3 Heading)>();
            // For each kill, every ricochet bullet within 10 units of the dead enemy is recorded
            // with its forward at that moment.
            Gameplay.EnemyManager.EnemyDestroyedByPlayerEvent += enemy => headings.AddRange(Object.FindObjectsOfType<RicochetBullet>()
                .Where(bullet => Vector3.Distance(bullet.transform.position, enemy.transform.position) < 10f).Select(bullet => (bullet, bullet.transform.forward)));
            int turns = 0;
            // Running is looked up again on each pass. If the ability ended early, the loop fails
            // on a null instead of stopping quietly; it stops half a second before the timer runs
            // out.
            for (float time = 0f; time < Running(AbilityType.RicochetBullets).AutoDeactivateTimer.Duration - 0.5f; time += Session.FrameTime)
            {
                session.Wait(Session.FrameTime);
                // A recorded bullet counts as a turn when, a frame later, its forward differs by
                // more than one degree from the recorded heading. The list is cleared every frame,
                // so each kill is judged once.
                turns += headings.Count(seen => Vector3.Angle(seen.Heading, seen.Bullet.transform.forward) > 1f);
                headings.Clear();
            }

            Assert.True(turns > 0);
            // No main-cannon shot while the ability ran, and ricochet bullets still present when
            // the loop ends.
            Assert.Equal(0, ship.Cannon.ShotCount);
            Assert.NotEmpty(Object.FindObjectsOfType<RicochetBullet>());
            session.Wait(1f);
            Assert.Null(Running(AbilityType.RicochetBullets));
            // One second later the ability has ended and the main cannon has fired exactly one
            // shot.
            Assert.Equal(1, ship.Cannon.ShotCount);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AnExplosiveShotThatHitsScattersDebris()
        {
            PlayWith(PlayerShipType.Starblade);
            int debris = 0;
            session.Run("console SetActiveSlot0");
            // Pointer positions are screen fractions, the same scale as the x that
            // GetScreenPositionFromWorld returns and that is fed to drag below.
            session.Run("press 0.5 0.2");
            // The loop stops at the first round that finds an OnHitDamageTrigger, or after 300
            // rounds.
            for (int frame = 0; frame < 300 && debris == 0; frame++)
            {
                // The ship follows the pointer under the nearest enemy, so the shot fired straight ahead can hit.
                float shipX = Gameplay.Player.PlayerShips[0].transform.position.x;
                // Nearest is judged by world x distance only. With no enemy, the pointer returns
                // to the middle.
                EnemyShip enemy = Object.FindObjectsOfType<EnemyShip>().OrderBy(e => Math.Abs(e.transform.position.x - shipX)).FirstOrDefault();
                float x = enemy == null ? 0.5f : Service<FieldController>().GetScreenPositionFromWorld(enemy.transform.position).x;
                session.Run("drag " + x.ToString(CultureInfo.InvariantCulture) + " 0.2");
                // Any OnHitDamageTrigger object in the scene counts as debris from the explosive
                // shot.
                debris = Object.FindObjectsOfType<OnHitDamageTrigger>().Length;
            }

            Assert.True(debris > 0, "no debris spawned");
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ABoughtFireRateLevelSetsTheFireRatePickupsBoostLengthAndRate()
        {
            // Rapid Fire is the fourth entry of the Upgrades screen; there is no ninth.
            string rapidFire = "Canvas/UIManager/Upgrades/Entries/UpgradeEntry(Clone)#4/";
            session.Run("console AddCoins");
            Click("Canvas/UIManager/Menu/UpgradesButton");
            Click(rapidFire + "UpgradeButton");
            Click(rapidFire + "ReadyButton");
            // The host's click command returns this text when no active, interactable button
            // exists at the path, so the ninth entry's upgrade button must not be usable.
            Assert.Equal("no active, interactable button at " + rapidFire.Replace("#4", "#9") + "UpgradeButton", session.Run("click " + rapidFire.Replace("#4", "#9") + "UpgradeButton"));
            Click("Canvas/UIManager/Upgrades/MenuButton");
            // The bought level must give an 8 second pickup and a 1.75 multiplier. The timed
            // checks below are built on these values.
            var level = Service<AbilityUpgradeFactory>().GetAbility(PlayerShipType.Galaga, AbilityType.FireRate).GetCurrentValue<FireRateSlotConfig>();
            Assert.Equal((8f, 1.75f), (level.fireRatePickUpDuration, level.fireRateMultiplier));
            PlayWith(PlayerShipType.Galaga);
            PlayerShip ship = Gameplay.Player.PlayerShips[0];
            float baseRate = ship.Cannon.FireRateBoost;
            // Vulnerability is on only while the pickup is spawned on the ship and taken during
            // the next half second.
            session.Run("console PlayerVulnerability");
            Gameplay.PickUpController.Spawn(PickUpType.FireRate, ship.transform.position);
            session.Wait(0.5f);
            session.Run("console PlayerInvulnerability");
            // This is exact float equality. The timing checks fall 0.5 s, 7.5 s (0.5 + 8 − 1) and
            // 8.5 s after the spawn, so the boost must end between 7.5 and 8.5 s, around its 8 s
            // length.
            Assert.Equal(1.75f * baseRate, ship.Cannon.FireRateBoost);
            session.Wait(level.fireRatePickUpDuration - 1f);
            Assert.Equal(1.75f * baseRate, ship.Cannon.FireRateBoost);
            session.Wait(1f);
            Assert.Equal(baseRate, ship.Cannon.FireRateBoost);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheTurretStaysWhereItWasPlacedWhileTheShipMovesAndKillsFromThere()
        {
            PlayWith(PlayerShipType.Xevius);
            session.Run("console SetActiveSlot1");
            Transform turret = Running(AbilityType.Turret).transform;
            Vector3 placed = turret.position;
            Transform ship = Gameplay.Player.PlayerShips[0].transform;
            // The turret is placed 30 units ahead of the ship on z, matched to three decimals.
            Assert.Equal(ship.position.z + 30f, placed.z, 3);

            // Moving the ship fires the main cannon too. Releasing slows time to a tenth; the cannon's shots are gone
            // (a scaled second) before the kills are counted.
            session.Run("press 0.5 0.2");
            session.Run("drag 0.8 0.2");
            session.Wait(0.5f);
            session.Run("release");
            session.Wait(10f);
            // The ship must have moved more than 20 units sideways from the turret, so an
            // unchanged turret position afterwards shows the turret did not follow the ship.
            Assert.True(Mathf.Abs(ship.position.x - placed.x) > 20f);
            int kills = 0;
            // The handler is subscribed only after the ten second wait, so only kills in the
            // following 40 seconds count.
            Gameplay.EnemyManager.EnemyDestroyedByPlayerEvent += enemy => kills++;
            session.Wait(40f);
            // This is an exact position match, with no tolerance.
            Assert.Equal(placed, turret.position);
            Assert.True(kills > 0);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ATrailSegmentDestroysAnEnemyOnItAndThePlasmaBarrierRemovesAnEnemyBullet()
        {
            // No ship carries these two: Galaga takes them into its first two slots.
            AbilityType[] slots = Service<ConfigService>().Config.PlayerShipsConfig.GetPlayerShipConfig(PlayerShipType.Galaga).AbilityTypes;
            slots[0] = AbilityType.Trail;
            slots[1] = AbilityType.PlasmaBarrier;
            PlayWith(PlayerShipType.Galaga);
            session.Run("console SetActiveSlot0");
            session.Run("press 0.5 0.2");
            session.Run("drag 0.7 0.2");
            session.Wait(0.5f);
            // First throws unless some enemy still in the field has at most 1 health after the
            // half second.
            EnemyShip enemy = Object.FindObjectsOfType<EnemyShip>().First(e => e.Health.CurrentHealth <= 1f && e.GetComponent<InFieldTriggerable>().IsInField());
            // The first trail node is moved straight onto the enemy. The enemy must be dead two
            // frames later.
            Object.FindObjectsOfType<TrailNode>().First().transform.position = enemy.transform.position;
            session.Wait(2 * Session.FrameTime);
            Assert.True(enemy.Health.IsDead);

            session.Run("console SetActiveSlot1");
            session.Wait(0.5f);
            Transform barrier = Running(AbilityType.PlasmaBarrier).transform;
            // An enemy bullet is taken from the pool at the barrier and then shot from 50 units
            // ahead on z, heading back toward the barrier.
            var bullet = SimplePool.SpawnType(GameplayPoolType.EnemyBullet, barrier.position).GetComponent<BaseBullet>();
            bullet.Shoot(barrier.position + Vector3.forward * 50f, Vector3.back);
            session.Wait(1f);
            Assert.False(bullet.gameObject.activeSelf);
            // The bullet must be inactive and must end within 5 units of the barrier's z, so it
            // was removed at the barrier rather than elsewhere on its path.
            Assert.InRange(bullet.transform.position.z, barrier.position.z - 5f, barrier.position.z + 5f);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AShipLostAfterItsFirstAbilityEndedStopsTheSecondStillRunning()
        {
            PlayWith(PlayerShipType.Galaga);
            // The twin-laser slot is fired twice, one second apart. 6.5 s after the first
            // activation, exactly one TwinLaser must still run, because Running throws on two.
            session.Run("console SetActiveSlot1");
            session.Wait(1f);
            session.Run("console SetActiveSlot1");
            session.Wait(5.5f);
            Assert.NotNull(Running(AbilityType.TwinLaser));
            session.Run("console PlayerVulnerability");
            // Damage of float.MaxValue, with vulnerability on, destroys the only ship. One frame
            // later its running laser must be gone.
            Gameplay.Player.PlayerShips.Single().Health.DepleteHealth(float.MaxValue);
            session.Wait(Session.FrameTime);
            Assert.Null(Running(AbilityType.TwinLaser));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ALostShipsMagnetStopsSoTheMenuHasNoneAndTheNextRunOne()
        {
            Play();
            // The waits let each game-over step finish before its button is clicked.
            Gameplay.Player.PlayerShips.Single().Health.DepleteHealth(float.MaxValue);
            session.Wait(12f);
            Click("Canvas/UIManager/GameOverScreen/EndGameButton");
            session.Wait(10f);
            Click("Canvas/UIManager/GameOverScreen/MenuButton");
            session.Wait(2f);
            // Back in the menu no magnet may remain. After a new Play exactly one must run,
            // because Running throws on two.
            Assert.Null(Running(AbilityType.MainMagnet));
            Play();
            Assert.NotNull(Running(AbilityType.MainMagnet));
            Assert.Empty(Engine.Errors);
        }
    }
}
