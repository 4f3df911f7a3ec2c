/*
 * Runs whole stretches of play through HostSession: a test starts a game, acts by clicks, console
 * commands and press or drag inputs, advances time with session.Wait and then checks services and
 * scene objects. Warp reaches a sector through the sector map, PlayUntil kills every enemy each
 * half second until a condition holds, and RecordFlow keeps an ordered list of stage, hyperspace,
 * boss and sector events for tests to compare against. Two tests seed UnityEngine.Random so that
 * the first stage is a grid stage. Every test ends by requiring Engine.Errors to be empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Boss;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Deployable;
using Pelsara.Galaga.Gameplay.GridSystem;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Ship.Enemy.Actions;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Gameplay.Stage;
using Pelsara.Galaga.Metagame.Currency;
using Pelsara.Galaga.StateMachine.Play;
using Pelsara.Galaga.UI;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using BossComponent = Pelsara.Galaga.Gameplay.Boss.Boss;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The play jobs (stages, sectors, boss, hyperspace, pickups, abilities, twin, camera) through the host.</summary>
    [Collection("Engine")]
    public class GameplayJobTests : HostSession
    {
        /// <summary>
        /// Path prefix of the sector buttons inside the sector map's scroll view.
        /// </summary>
        private const string SectorMap = "Canvas/SectorMapWorld/SectorMapCanvas/ScrollView/Content/";

        private GameplayController Gameplay
        {
            // Resolves the GameplayController through Service on every read.
            get { return Service<GameplayController>(); }
        }

        /// <summary>Opens the sector map with the console's sectors and capsules and warps to a sector (1-based).</summary>
        private void Warp(int sectorNumber)
        {
            // The two console commands run before the map is opened from the menu's sector map
            // button.
            session.Run("console UnlockAllSectors");
            session.Run("console AddWarpCapsules");
            Click("Canvas/UIManager/Menu/SectorMapButton");
            session.Wait(2f);
            // The sector button is clicked twice, and then 8 s pass before the checks.
            Click(SectorMap + "Sector " + sectorNumber);
            Click(SectorMap + "Sector " + sectorNumber);
            session.Wait(8f);
            Assert.True(Service<UIManager>().IsScreenShown("In Game"));
            // The button label is 1-based and SectorController.Sector is 0-based, so Warp(3)
            // expects Sector 2.
            Assert.Equal(sectorNumber - 1, Gameplay.SectorController.Sector);
        }

        /// <summary>Plays on as a player who shoots every enemy down at once, until the condition holds.</summary>
        private void PlayUntil(Func<bool> condition, float maxSeconds)
        {
            // The condition is checked before each half second of play, and the test fails once
            // the elapsed time reaches maxSeconds; a limit of 40 s allows 80 rounds.
            for (float time = 0f; !condition(); time += 0.5f)
            {
                Assert.True(time < maxSeconds, "not reached within " + maxSeconds + " s");
                foreach (EnemyShip enemy in Object.FindObjectsOfType<EnemyShip>())
                {
                    // float.MaxValue of damage kills any enemy in one call.
                    enemy.Health.DepleteHealth(float.MaxValue);
                }

                session.Wait(0.5f);
            }
        }

        /// <summary>Records stage starts and ends, hyperspace and sector changes in the order they happen.</summary>
        private List<string> RecordFlow()
        {
            // Only events after the subscription are recorded; the first stage of a new run has
            // already started, so its list opens with "stage done" and not "stage".
            var flow = new List<string>();
            Service<StageEventBusService>().OnStageStartEvent += stage => flow.Add("stage");
            Service<StageEventBusService>().OnStageCompleteEvent += stage => flow.Add("stage done");
            Gameplay.PlayStateMachine.GetState<HyperspacePlayState>().OnEnterEvent += () => flow.Add("hyperspace");
            Gameplay.PlayStateMachine.GetState<BossPlayState>().OnEnterEvent += () => flow.Add("boss");
            // Sector numbers are recorded 0-based, so "sector 1" is the second sector.
            Gameplay.SectorController.OnSectorChangedEvent += sector => flow.Add("sector " + sector);
            return flow;
        }

        private static float Alpha(string hudPath)
        {
            // Reads the alpha the Image's canvas renderer has under the In Game HUD.
            return Session.Find("Canvas/UIManager/In Game/" + hudPath).GetComponent<Image>().canvasRenderer.GetAlpha();
        }

        [Fact]
        public void GridStageEnemiesTakeTheirSlotsAndDiveAndTheWaveEndsWhenItsGroupsAreGone()
        {
            UnityEngine.Random.InitState(10); // a run whose first stage is a grid stage
            Play();
            Assert.Equal(Stage.Type.Grid, Gameplay.StageFlow.CurrentStageConfig.Balance.TYPE);
            Pelsara.Galaga.Gameplay.GridSystem.Grid grid = Gameplay.GridController.CurrentGrid;
            // The ships fly in along their splines and settle on free slots of their own row.
            GridSlot[] taken = new GridSlot[0];
            // Waits up to 300 frames for at least four slots to hold a ship that sits within 0.1
            // units of the slot's position.
            for (int frame = 0; frame < 300 && taken.Length < 4; frame++)
            {
                session.Wait(Session.FrameTime);
                taken = grid.Slots.Where(slot => !slot.IsFree() && Vector3.Distance(slot.transform.position, slot.CurrentShip.transform.position) < 0.1f).ToArray();
            }

            Assert.True(taken.Length >= 4);
            // The slot's EnemiesType, cast to Enemy.Type, has to match the seated ship's type,
            // which means every ship took a slot of its own row.
            Assert.All(taken, slot => Assert.Equal((Enemy.Type)slot.EnemiesType, slot.CurrentShip.Type));

            // After the stage's attack delay a seated ship leaves its slot and dives at the player.
            EnemyShip[] seated = taken.Select(slot => slot.CurrentShip).ToArray();
            EnemyShip diver = null;
            // Waits up to 600 frames for a ship that was seated, is still active and is held by no
            // slot.
            for (int frame = 0; frame < 600 && diver == null; frame++)
            {
                session.Wait(Session.FrameTime);
                diver = seated.FirstOrDefault(ship => ship.isActiveAndEnabled && grid.Slots.All(slot => slot.CurrentShip != ship));
            }

            Assert.NotNull(diver);
            float diveStart = diver.transform.position.z;
            session.Wait(0.5f);
            // Diving at the player lowers z by more than 10 units in half a second.
            Assert.True(diver.transform.position.z < diveStart - 10f);

            Wave firstWave = Gameplay.StageFlow.CurrentStage.CurrentWave;
            foreach (EnemyShip enemy in Object.FindObjectsOfType<EnemyShip>())
            {
                enemy.Health.DepleteHealth(float.MaxValue);
            }

            // Killing the last ships does not switch the wave in the same frame; the next wave has
            // begun half a second later.
            Assert.Same(firstWave, Gameplay.StageFlow.CurrentStage.CurrentWave);
            session.Wait(0.5f);
            Assert.NotSame(firstWave, Gameplay.StageFlow.CurrentStage.CurrentWave);
            // With seed 10 the next wave's first event is the one with this key.
            Assert.Equal("G_SideL_Commander", Gameplay.StageFlow.CurrentStage.CurrentWave.WaveData.WaveTimeEvents[0].WaveEventConfig.Key);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AShipJoiningAFullGridWithNoneOfItsTypeSeatedTakesTheSlotOfAnother()
        {
            UnityEngine.Random.InitState(10); // a run whose first stage is a grid stage
            Play();
            Pelsara.Galaga.Gameplay.GridSystem.Grid grid = Gameplay.GridController.CurrentGrid;
            Func<Enemy.Type, EnemyShip> join = type =>
            {
                EnemyShip ship = Gameplay.EnemyManager.SpawnEnemy(type);
                // Replaces the spawned ship's action queue with a single grid attach action, using
                // the argument 90.
                ship.ActionController.OverwriteCurrentActionQueue(new AttachToTheGridAction(grid, 90f));
                return ship;
            };
            // ToArray fixes the number of free slots first, and one bee is spawned for each of
            // them, so the grid is full.
            foreach (GridSlot slot in grid.Slots.Where(slot => slot.IsFree()).ToArray())
            {
                join(Enemy.Type.Bee);
            }

            // No scorpion is seated when it joins, and the test expects it to hold a slot half a
            // second later.
            EnemyShip scorpion = join(Enemy.Type.Scorpion);
            session.Wait(0.5f);
            Assert.Contains(grid.Slots, slot => slot.CurrentShip == scorpion);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SectorsPlayTheirEventsInOrderAndThenTheNextSectorWithItsBackground()
        {
            Play();
            // Invulnerability keeps the run going while PlayUntil waits.
            session.Run("console PlayerInvulnerability");
            List<string> flow = RecordFlow();
            Assert.NotNull(Session.Find("Gameplay/Background/Sector1"));

            // Sector 1 is stage, stage, hyperspace; then sector 2 begins, and its first stage is dealt after that.
            PlayUntil(() => Gameplay.SectorController.Sector == 1, 40f);
            Assert.Equal(new[] { "stage done", "stage", "stage done", "hyperspace", "sector 1", "stage" }, flow);
            Assert.IsType<StagePlayState>(Gameplay.PlayStateMachine.CurrentState);
            // Each sector has its own background object; Sector1 is removed and Sector2 added once
            // the 0-based sector index becomes 1.
            Assert.Null(Session.Find("Gameplay/Background/Sector1"));
            Assert.NotNull(Session.Find("Gameplay/Background/Sector2"));
            Assert.Null(Session.Find("Gameplay/Background/Sector3"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DestroyingTheBossPartsEndsTheFightAndTheLastSectorRepeats()
        {
            // Sector index 2, which is the last one since the test ends with index 2 still
            // current.
            Warp(3);
            session.Run("console PlayerInvulnerability");
            List<string> flow = RecordFlow();
            BossComponent boss = Gameplay.BossPlayController.Boss;
            bool introduced = false;
            // Each completed stage overwrites introduced, so the value kept comes from the stage
            // right before the boss fight.
            Service<StageEventBusService>().OnStageCompleteEvent += stage => introduced = boss.gameObject.activeSelf && !boss.HitPartsActive;
            PlayUntil(() => Gameplay.PlayStateMachine.CurrentState is BossPlayState, 45f);
            Assert.Equal(new[] { "stage done", "hyperspace", "stage", "stage done", "boss" }, flow);
            Assert.True(introduced, "the boss shows, out of reach, during the stage before its fight");

            // The fight: the cannons fire their bursts and the tractor beam comes on at the sector's time.
            BossHitPart[] parts = boss.GetComponentsInChildren<BossHitPart>().OrderBy(part => part.transform.position.x).ToArray();
            // Exactly three parts, ordered from left to right by x.
            Assert.Equal(3, parts.Length);
            session.Wait(4.5f);
            Assert.Contains(Object.FindObjectsOfType<BaseBullet>(), bullet => bullet.name.StartsWith("BossBullet", StringComparison.Ordinal));
            Assert.True(boss.transform.Find("TractorBeam").gameObject.activeSelf);
            // No shot has been fired yet, so each part still has its 25 health.
            Assert.All(parts, part => Assert.Equal(25f, part.Health.CurrentHealth));

            // Shooting from under each part brings its health down until it is destroyed; the last one ends the fight.
            session.Run("console IncreaseFireRate");
            // More fire rate and more shots, then the finger goes down near the bottom middle of
            // the screen.
            session.Run("console IncreaseShots");
            session.Run("press 0.5 0.2");
            // The world width visible at depth 240, taken as twice the distance from the camera's
            // x to the right edge's x.
            float viewWidth = 2f * (Camera.main.ViewportToWorldPoint(new Vector3(1f, 0.5f, 240f)).x - Camera.main.transform.position.x);
            // For a part at x = 30 with a view 200 wide, the drag goes to 0.5 + 0.3 × 30 / 200 =
            // 0.545; the formatting is invariant so the decimal point does not depend on the
            // culture.
            foreach (BossHitPart part in parts)
            {
                // The camera follows 0.7 of the ship's offset, so the finger goes 0.3 of the part's x off centre.
                session.Run(FormattableString.Invariant($"drag {0.5f + 0.3f * part.transform.position.x / viewWidth} 0.2"));
                // Each part gets up to 8 s, checked every 0.1 s.
                for (float time = 0f; !part.Health.IsDead; time += 0.1f)
                {
                    Assert.True(time < 8f, part.name + " not destroyed");
                    session.Wait(0.1f);
                }

                // The hit parts stay active until the last one is destroyed.
                Assert.Equal(part != parts.Last(), boss.HitPartsActive);
            }

            session.Wait(2.5f);
            Assert.False(boss.gameObject.activeSelf);
            Assert.Equal(new[] { "stage done", "hyperspace", "stage", "stage done", "boss", "stage" }, flow);
            Assert.IsType<StagePlayState>(Gameplay.PlayStateMachine.CurrentState);
            // After the boss the sector index is still 2, so the last sector starts over with a
            // stage.
            Assert.Equal(2, Gameplay.SectorController.Sector);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ABurstCannonStartedAgainSweepsForTheNewSequenceAloneAndStopsWhenTold()
        {
            // No game is started here; the boss is introduced directly.
            BossComponent boss = Gameplay.BossPlayController.Boss;
            boss.Introduce();
            BurstCannon cannon = boss.GetComponentsInChildren<BurstCannon>().First();
            // A single burst that turns to 90 over a length of 3 at a fire rate of 1.
            var sweep = new BurstSequence { burstSequence = new[] { new Burst(new BurstBalanceData()) { length = 3f, endRotation = 90f, fireRate = 1f } } };
            cannon.StartBurst(sweep);
            session.Wait(1f);
            // The same sequence is started again halfway through, and a second later the cannon is
            // told to stop.
            cannon.StartBurst(sweep);
            session.Wait(1f);
            cannon.StopBurst();
            Quaternion stopped = cannon.transform.rotation;
            session.Wait(1f);
            // A rotation that stays the same for a second after StopBurst shows no sweep is still
            // running.
            Assert.Equal(stopped, cannon.transform.rotation);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void HyperspaceClearsTheFieldRunsItsCoinRunAndTheSectorGoesOn()
        {
            Warp(3);
            List<string> flow = RecordFlow();
            PickUp leftover = null;
            int[] pickupsLeftAtHyperspace = null;
            // When the sector announces hyperspace as its next event, a coin is dropped at z 120
            // as the leftover; every other event keeps the current value.
            Gameplay.SectorController.OnStartNextGameplayEvent += gameplayEvent =>
                leftover = gameplayEvent == Pelsara.Galaga.Gameplay.Sector.GameplayEvent.Hyperspace ? Gameplay.PickUpController.Spawn(PickUpType.Coins, new Vector3(0f, 0f, 120f)) : leftover;
            Gameplay.PlayStateMachine.GetState<HyperspacePlayState>().OnEnterEvent += () =>
                pickupsLeftAtHyperspace = new[] { Gameplay.PickUpController.GetNumberOfPickupsInTheField(PickUpType.Coins, PickUpType.Ability, PickUpType.FireRate), leftover.Active ? 1 : 0 };
            session.Run("press 0.5 0.2");
            PlayUntil(() => Gameplay.PlayStateMachine.CurrentState is HyperspacePlayState, 20f);

            // The stage clearer removed the leftover pickup before hyperspace began; the camera moves into its stage transition.
            Assert.Equal(new[] { 0, 0 }, pickupsLeftAtHyperspace);
            Animation clips = Object.FindObjectOfType<CameraController>().GetComponent<Animation>();
            Assert.True(clips["StageTransitionIn"].enabled);
            int coinsBefore = Service<InGameCoinsController>().Currency.Amount;
            session.Wait(2f);
            // Two seconds in, hyperspace coins are in the field.
            Assert.True(Gameplay.PickUpController.GetNumberOfPickupsInTheField(PickUpType.HyperSpaceCoins) > 0);
            bool transitionOut = false;
            // The |= latches transitionOut once the StageTransitionOut clip has been seen enabled,
            // so the loop ends only after that clip has played and hyperspace has been left, even
            // if the clip is no longer enabled by then.
            PlayUntil(() => (transitionOut |= clips["StageTransitionOut"].enabled) & !(Gameplay.PlayStateMachine.CurrentState is HyperspacePlayState), 15f);
            Assert.True(clips["GameplayPosition"].enabled);
            Assert.True(Service<InGameCoinsController>().Currency.Amount > coinsBefore);
            // The hyperspace coins are gone once the run is back in a stage.
            Assert.Equal(0, Gameplay.PickUpController.GetNumberOfPickupsInTheField(PickUpType.HyperSpaceCoins));

            // The sector goes on with its next event, a stage.
            Assert.Equal(new[] { "stage done", "hyperspace", "stage" }, flow);
            Assert.IsType<StagePlayState>(Gameplay.PlayStateMachine.CurrentState);
            Assert.Equal(2, Gameplay.SectorController.Sector);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void KilledEnemiesDropPickupsThatTheMagnetPullsInAndCollectingThemPays()
        {
            Play();
            GameplayController gameplay = Gameplay;
            int kills = 0;
            var drops = new List<PickUpType>();
            var picked = new List<PickUpType>();
            // Counts kills by the player and records the type of every pickup collected.
            gameplay.EnemyManager.EnemyDestroyedByPlayerEvent += enemy => kills++;
            gameplay.PickUpController.OnPickUpPickedUpEvent += pickup => picked.Add(pickup.Type);
            session.Run("press 0.5 0.2");
            var seen = new HashSet<PickUp>();
            // For 600 frames, a pickup counts as a drop on the first frame it appears in the
            // field; seen is rebuilt each frame from what is there now.
            for (int frame = 0; frame < 600; frame++)
            {
                session.Wait(Session.FrameTime);
                PickUp[] inField = Object.FindObjectsOfType<PickUp>();
                drops.AddRange(inField.Where(pickup => !seen.Contains(pickup)).Select(pickup => pickup.Type));
                seen = new HashSet<PickUp>(inField);
            }

            // Drops come by chance per kill, of the types the balance allows; the magnet brings them to the ship.
            Assert.True(kills >= 5);
            // At least one drop, yet fewer drops than kills, since a kill drops a pickup only by
            // chance.
            Assert.InRange(drops.Count, 1, kills - 1);
            Assert.All(drops, type => Assert.Contains(type, new[] { PickUpType.Coins, PickUpType.Ability, PickUpType.FireRate, PickUpType.WarpCapsule }));
            Assert.Contains(PickUpType.Coins, picked);
            // The coin balance equals the number of coins picked up.
            Assert.Equal(picked.Count(type => type == PickUpType.Coins), Service<InGameCoinsController>().Currency.Amount);

            // In the magnet's reach a pickup is pulled in; further off it keeps falling.
            Vector3 ship = gameplay.Player.PlayerShips[0].transform.position;
            PickUp[] near = new[] { PickUpType.FireRate, PickUpType.WarpCapsule, PickUpType.Ability }
                .Select(type => gameplay.PickUpController.Spawn(type, ship + new Vector3(0f, 0f, 20f))).ToArray();
            PickUp far = gameplay.PickUpController.Spawn(PickUpType.Coins, ship + new Vector3(0f, 0f, 90f));
            // Two frames are enough for the three pickups 20 units ahead to switch to magnet
            // movement, while the coin 90 units ahead keeps its stage movement.
            session.Wait(Session.FrameTime * 2f);
            Assert.All(near, pickup => Assert.IsType<MagnetMovement>(pickup.PickUpMovement));
            Assert.IsType<PickUpStageMovement>(far.PickUpMovement);
            // A fire-rate pickup caught earlier may still be boosting; the boosts do not stack.
            float fireRate = gameplay.Player.PlayerShips[0].Cannon.FireRateBoost / gameplay.Player.BoostController.FireRateMultiplier;
            session.Wait(0.5f);

            Assert.All(near, pickup => Assert.False(pickup.Active));
            Assert.Equal(1, Service<InGameWarpCapsulesController>().Currency.Amount);
            // The multiplier ends at 1.5 whether or not a boost was already running, and the
            // cannon's boost is 1.5 times the base.
            Assert.Equal(1.5f, gameplay.Player.BoostController.FireRateMultiplier);
            Assert.Equal(1.5f * fireRate, gameplay.Player.PlayerShips[0].Cannon.FireRateBoost);
            // The ability pickup lights at least one of the three slots.
            Assert.Contains(Enumerable.Range(0, 3), slot => gameplay.Player.PlayerAbilityController.GetSlot(slot).Active);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AnAbilityChargeRunsTheSlotRouletteAndDeploysTheShipsAbilityWithTheHudFollowing()
        {
            Play();
            PlayerAbilityController abilities = Gameplay.Player.PlayerAbilityController;
            PlayerShip ship = Gameplay.Player.PlayerShips[0];
            // The ship starts with its main magnet deployed.
            Assert.Contains(Object.FindObjectsOfType<BaseAbility>(), ability => ability.AbilityType == AbilityType.MainMagnet);
            int activatedSlot = -1;
            List<BaseAbility> deployed = null;
            // Stores the chosen slot and the deployed abilities when the charge resolves.
            abilities.OnAbilitiesActivatedEvent += (slot, list) => (activatedSlot, deployed) = (slot, list);

            // The roulette lights the slots in turn, slowing down, for 8 to 11 steps.
            Assert.Equal(string.Empty, session.Run("console GiveCharge"));
            var steps = new List<int>();
            for (int frame = 0; frame < 180 && activatedSlot < 0; frame++)
            {
                session.Wait(Session.FrameTime);
                // Records the lit slot only when it changes, so lit frames 0, 0, 1, 1, 2 give 0,
                // 1, 2. SingleOrDefault throws if two slots are lit at once and gives -1 when none
                // is.
                int lit = Enumerable.Range(0, 3).SingleOrDefault(slot => abilities.GetSlot(slot).Active, -1);
                if (lit >= 0 && (steps.Count == 0 || steps[steps.Count - 1] != lit))
                {
                    steps.Add(lit);
                }
            }

            Assert.InRange(steps.Count, 8, 11);
            // The roulette stops on the slot that was lit last.
            Assert.Equal(activatedSlot, steps.Last());
            // The chosen slot indexes the ship's ability types, and exactly one ability of that
            // type is deployed.
            AbilityType type = ship.PlayerShipConfig.AbilityTypes[activatedSlot];
            BaseAbility ability = Assert.Single(deployed);
            Assert.Equal(type, ability.AbilityType);
            Assert.Contains(Object.FindObjectsOfType<BaseAbility>(), found => found == ability);

            // The HUD's slot light follows the chosen slot; when the ability's time is up, the slots go dark.
            session.Wait(0.5f);
            for (int slot = 0; slot < 3; slot++)
            {
                // HUD slots are named from 1, so the 0-based slot 0 is "Slot1"; only the chosen
                // slot's light is fully opaque.
                Assert.Equal(slot == activatedSlot ? 1f : 0f, Alpha("Abilities/Slot" + (slot + 1) + "/Light"));
            }

            // Once the ability's deactivate duration has passed, it is gone and every slot is
            // dark.
            session.Wait(ability.AutoDeactivateTimer.Duration);
            Assert.DoesNotContain(Object.FindObjectsOfType<BaseAbility>(), found => found.AbilityType == type);
            Assert.All(Enumerable.Range(0, 3), slot => Assert.False(abilities.GetSlot(slot).Active));
            Assert.All(Enumerable.Range(1, 3), slot => Assert.Equal(0f, Alpha("Abilities/Slot" + slot + "/Light")));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ShootingTheSpecialCommanderFreesItsCaptiveAsATwinUntilItsTimeIsUp()
        {
            Play();
            Player player = Gameplay.Player;
            session.Run("console PlayerInvulnerability");
            // SpawnTwin prints nothing, and exactly one SpecialCommander is in the field with the
            // captive as its child.
            Assert.Equal(string.Empty, session.Run("console SpawnTwin"));
            EnemyShip commander = Object.FindObjectsOfType<EnemyShip>().Single(ship => ship.Type == Enemy.Type.SpecialCommander);
            TwinShipVisual captive = commander.GetComponentInChildren<TwinShipVisual>();
            Assert.NotNull(captive);

            session.Run("press 0.5 0.2");
            for (float time = 0f; commander.isActiveAndEnabled; time += 0.1f)
            {
                Assert.True(time < 5f, "the commander was not shot down");
                session.Wait(0.1f);
            }

            // Freed, the captive flies to the player and joins as a twin ship of its own type.
            Assert.Null(captive.transform.parent);
            // Takes the twin's type from the captive's name; the "(" after the type name keeps a
            // type from matching another type whose name begins with the same letters, which would
            // make Single throw.
            PlayerShipType twinType = Enum.GetValues(typeof(PlayerShipType)).Cast<PlayerShipType>().Single(type => captive.name.StartsWith("TwinShip_" + type + "(", StringComparison.Ordinal));
            for (float time = 0f; !player.InTwinMode; time += 0.1f)
            {
                Assert.True(time < 5f, "no twin joined");
                session.Wait(0.1f);
            }

            Assert.Equal(2, player.PlayerShips.Count);
            PlayerShip twin = player.PlayerShips[1];
            Assert.Equal(twinType, twin.PlayerShipConfig.PlayerShipType);
            Assert.NotNull(twin.GetComponent<PlayerTwinShip>());

            // When the config's seconds are up, the twin leaves the formation and flies away; hyperspace
            // freezes that countdown, and a twin still there leaves as hyperspace ends.
            float seconds = Service<ConfigService>().Config.TwinShipSpawnConfig.SecondsAfterDestroy;
            float twinTime = 0f, hyperspaceTime = 0f;
            // Counts the twin's time in 0.1 s steps together with the part of it spent in
            // hyperspace, so that hyperspace time can be left out of the limit.
            for (; player.InTwinMode; twinTime += 0.1f)
            {
                Assert.True(twinTime - hyperspaceTime < seconds + 1f, "the twin stayed");
                hyperspaceTime += Gameplay.PlayStateMachine.CurrentState is HyperspacePlayState ? 0.1f : 0f;
                session.Wait(0.1f);
            }

            // If hyperspace happened, the twin must have left once hyperspace was over; otherwise
            // it left within 0.2 s of the configured seconds, so 10 s means between 9.8 and 10.2.
            if (hyperspaceTime > 0f)
            {
                Assert.IsNotType<HyperspacePlayState>(Gameplay.PlayStateMachine.CurrentState);
            }
            else
            {
                Assert.InRange(twinTime, seconds - 0.2f, seconds + 0.2f);
            }

            // One frame later a single ship remains, and the leaving visual of the same type is
            // playing its fly-away clip.
            session.Wait(Session.FrameTime);
            Assert.Single(player.PlayerShips);
            TwinShipVisual leaving = Object.FindObjectsOfType<TwinShipVisual>().Single();
            Assert.StartsWith("TwinShip_" + twinType + "(", leaving.name);
            Assert.True(leaving.GetComponentInChildren<Animation>()["FlyAwayFromPlayer"].enabled);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheCameraPlaysTheIntroFollowsPartOfTheShipsOffsetAndShakes()
        {
            // This test starts from the menu and presses Play itself instead of calling Play().
            CameraController camera = Object.FindObjectOfType<CameraController>();
            Animation clips = camera.GetComponent<Animation>();
            Click("Canvas/UIManager/Menu/PlayButton");
            // The intro clip plays for its length, then the camera holds the gameplay position and play begins.
            session.Wait(0.5f);
            Assert.True(clips["Intro"].enabled);
            // Time starts at 0.5 s to include the wait above, then counts frames until the
            // gameplay position clip is enabled; that must happen within 0.1 s of the intro clip's
            // length.
            float time = 0.5f;
            for (; !clips["GameplayPosition"].enabled; time += Session.FrameTime)
            {
                Assert.True(time < 3f, "no gameplay position");
                session.Wait(Session.FrameTime);
            }

            Assert.InRange(time, clips["Intro"].length - 0.1f, clips["Intro"].length + 0.1f);
            Assert.False(clips["Intro"].enabled);
            session.Wait(Session.FrameTime);
            Assert.True(Service<UIManager>().IsScreenShown("In Game"));

            // The rig follows 0.7 of the ship's sideways offset and none of its forward one.
            session.Run("console PlayerInvulnerability");
            Vector3 start = camera.transform.position;
            // Pressing at 0.5 and dragging to 0.6 moves the ship right by more than 20 units and
            // also moves it forward or back by more than 5.
            session.Run("press 0.5 0.2");
            session.Run("drag 0.6 0.2");
            session.Wait(1f);
            Vector3 offset = Gameplay.Player.GetOffsetFromStartPosition();
            Assert.True(offset.x > 20f && Mathf.Abs(offset.z) > 5f);
            // An offset.x of 30 moves the camera 21 to the right; its z stays where it was, to 3
            // decimal places.
            Assert.Equal(start.x + 0.7f * offset.x, camera.transform.position.x, 3);
            Assert.Equal(start.z, camera.transform.position.z, 3);

            // The ship's third ability lays mines; the first that an enemy sets off shakes the camera.
            Assert.Equal(string.Empty, session.Run("console SetActiveSlot2"));
            session.Wait(Session.FrameTime);
            Mine[] mines = Object.FindObjectsOfType<Mine>();
            Assert.NotEmpty(mines);
            // The main camera's local position stays at zero except while the camera is shaking,
            // which happens inside its rig.
            Transform lens = Camera.main.transform;
            float shake = 0f;
            // Waits up to 600 frames for the lens to move off zero.
            for (int frame = 0; frame < 600 && shake == 0f; frame++)
            {
                session.Wait(Session.FrameTime);
                shake = lens.localPosition.magnitude;
            }

            // By then at least one mine has been set off and disabled.
            Assert.Contains(mines, mine => !mine.isActiveAndEnabled);
            Assert.True(shake > 0f);
            session.Wait(1f);
            // A second later the shake has ended and the lens is back at zero.
            Assert.Equal(Vector3.zero, lens.localPosition);
            Assert.Empty(Engine.Errors);
        }
    }
}
