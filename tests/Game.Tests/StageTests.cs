/*
 * Exercises the stage pipeline on a scene built in code: the stages generator dealing stage
 * configs from balance tables, waves spawning and ending, border warnings, the stage flow's outro,
 * the sector controller stepping through sector events, grid shooter intervals and a boss event.
 * BuildScene clears the engine and the service locator, puts the game state machine into its
 * started state and registers the config, score and stage services. It then sets private fields on
 * an inactive gameplay controller and a stage flow by reflection, activates the flow and ticks
 * once. After that, tests move time only through StandIn.Engine.Tick and end ships only through
 * Shoot, so each outcome depends on the number and size of the ticks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Boss;
using Pelsara.Galaga.Gameplay.GridSystem;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Galaga.Gameplay.Sector;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Gameplay.Splines;
using Pelsara.Galaga.Gameplay.Stage;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.StateMachine.Play;
using Pelsara.Galaga.UI.InGame;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit runs tests in the same collection one at a time, which these tests need because they
    /// share the engine and ServiceLocator.Instance.
    /// </summary>
    [Collection("Engine")]
    public class StageTests
    {
        /// <summary>
        /// Both fields are set by BuildScene and read by the tests; they hold the last scene built.
        /// </summary>
        private GameplayController gameplay;
        private StageFlow stageFlow;

        /// <summary>Sets fields (private or inherited) by name, in name/value pairs.</summary>
        private static T Set<T>(T target, params object[] nameValues)
        {
            // nameValues must come in name/value pairs; an odd count makes nameValues[i + 1] throw
            // IndexOutOfRangeException.
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                FieldInfo field = null;
                // Walks from the runtime type up through its base types, because GetField with
                // these flags does not return private fields declared on a base class; a name
                // found on no type reaches a null type and throws NullReferenceException.
                for (Type type = target.GetType(); field == null; type = type.BaseType)
                {
                    field = type.GetField((string)nameValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }
                // The value is boxed as object, so a value whose type does not match the field
                // throws ArgumentException here.
                field.SetValue(target, nameValues[i + 1]);
            }
            return target;
        }

        /// <summary>
        /// Builds a plain data row with a parameterless constructor and sets its fields from the
        /// pairs.
        /// </summary>
        private static T Row<T>(params object[] nameValues) where T : new()
        {
            return Set(new T(), nameValues);
        }

        /// <summary>
        /// Wraps rows in a new ScriptableObject table through its dataArray field; rows is typed
        /// object so any array type the field accepts can be passed.
        /// </summary>
        private static T Table<T>(object rows) where T : ScriptableObject
        {
            return Set(ScriptableObject.CreateInstance<T>(), "dataArray", rows);
        }

        /// <summary>
        /// A play scene: the gameplay controller (kept inactive, so only its references are used),
        /// sectors, a spline entering from the top, an enemy prefab, score and stage services, and
        /// a stage flow dealing the given stage rows (each a clear or grid stage of one Bee).
        /// </summary>
        private void BuildScene(List<SectorData> sectors, params StagesBalanceData[] stages)
        {
            // A fresh engine, a new temporary persistent data path and an empty service locator
            // keep save files and registrations from earlier tests out of this scene.
            StandIn.Engine.Reset();
            StandIn.Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            ServiceLocator.Instance.RemoveAll();

            var gameStateMachine = new GameStateMachine();
            // Start, InitializeGame and StartGame are applied in order so the game state machine
            // is in its started state before it is registered.
            gameStateMachine.Start();
            gameStateMachine.DoTransition<InitializeGameTransition>();
            gameStateMachine.DoTransition<StartGameTransition>();
            ServiceLocator.Instance.RegisterInstance(gameStateMachine);
            ServiceLocator.Instance.RegisterInstance(new StageEventBusService());

            var root = new GameObject("Gameplay");
            root.SetActive(false);
            gameplay = root.AddComponent<GameplayController>();
            var camera = new GameObject("Camera").AddComponent<Camera>();
            // Rotating 90° about x points the camera down the -y axis from 100 units up, so screen
            // up is +z and the xz plane fills the view.
            camera.transform.position = new Vector3(0, 100, 0);
            camera.transform.rotation = Quaternion.Euler(90, 0, 0);
            var field = Set(root.AddComponent<FieldController>(), "gameCamera", camera);

            var splines = new GameObject("Splines").AddComponent<SplineController>();
            // The single spline position is named Top at viewport (0.5, 1); the wave event rows
            // below refer to it by that name.
            Set(splines, "positions", new List<SplineController.SplinePosition> { new SplineController.SplinePosition { Name = "Top", ViewportPosition = new Vector2(0.5f, 1f) } });
            var spline = new GameObject("Enter").AddComponent<Spline>();
            spline.transform.SetParent(splines.transform);
            // Three points at z 0, -30 and -60 make a path that runs down the screen from the top.
            for (int i = 0; i < 3; i++)
            {
                new GameObject("Point").transform.SetParent(spline.transform);
                // GetChild(i) is the point just added, since the spline had no children before the
                // loop.
                spline.transform.GetChild(i).localPosition = new Vector3(0, 0, -30 * i);
            }

            // The Bee prefab: an EnemyShip typed Bee, a material control, a mainGeoGrp child and a
            // Body child holding a visibility checker and an animator.
            var enemy = new GameObject("Bee");
            Set(enemy.AddComponent<EnemyShip>(), "type", Enemy.Type.Bee);
            enemy.AddComponent<EnemyMaterialControl>();
            new GameObject("mainGeoGrp").transform.SetParent(enemy.transform);
            var body = new GameObject("Body");
            body.transform.SetParent(enemy.transform);
            body.AddComponent<RendererVisibilityChecker>();
            body.AddComponent<Animator>();
            StandIn.Engine.MarkPrefab(enemy);

            var enemyConfig = ScriptableObject.CreateInstance<EnemyConfig>();
            // Maps the Bee type to that prefab and gives it a one-row enemy balance table.
            enemyConfig.EnemyConfigs.Add(new EnemyConfigEntry { EnemyShipPrefab = enemy.GetComponent<EnemyShip>(), EnemyType = Enemy.Type.Bee });
            Set(enemyConfig, "enemyBalanceFile", Table<EnemyBalance>(new[] { Row<EnemyBalanceData>("enemyType", Enemy.Type.Bee) }));
            // Intro and outro waits of 0.2 s let a stage pass through its intro and outro within a
            // few ticks.
            var stageTime = Set(ScriptableObject.CreateInstance<StageTimeConfig>(), "introStageWaitTime", 0.2f, "outroStageWaitTime", 0.2f);
            var config = Set(ScriptableObject.CreateInstance<Config>(), "enemyConfig", enemyConfig, "stageTimeConfig", stageTime);
            ServiceLocator.Instance.RegisterInstance(Set(root.AddComponent<ConfigService>(), "config", config));
            // Inactive, so no score table: every ship scores 100 in sector 0.
            ServiceLocator.Instance.RegisterInstance(root.AddComponent<ScoreController>());

            // The player is marked alive through its private field.
            var player = Set(root.AddComponent<Player>(), "isAlive", true);
            var sectorController = Set(new GameObject("Sectors").AddComponent<SectorController>(), "sectorData", sectors);
            var flowObject = new GameObject("StageFlow");
            // The flow object stays inactive until its fields are set, because Unity runs Awake
            // only when an object becomes active.
            flowObject.SetActive(false);
            stageFlow = flowObject.AddComponent<StageFlow>();
            // W1 lists event E1 and W2 lists "E1," whose trailing comma yields an empty key; both
            // waves have a zero interval, and E1 sends Bees along the Enter spline from Top.
            Set(flowObject.AddComponent<StagesGenerator>(),
                "stagesBalance", Table<StagesBalance>(stages),
                "wavesBalance", Table<WavesBalance>(new[] { Row<WavesBalanceData>("key", "W1", "waves", "E1", "intervalbetweenwaves", "0"), Row<WavesBalanceData>("key", "W2", "waves", "E1,", "intervalbetweenwaves", "0") }),
                "waveEventsBalance", Table<WaveEventBalance>(new[] { Row<WaveEventBalanceData>("key", "E1", "spline", "Enter", "enemiestype", "Bee", "position", "Top") }));
            Set(gameplay, "sectorController", sectorController, "splineController", splines, "fieldController", field, "stageFlow", stageFlow, "player", player);
            ServiceLocator.Instance.RegisterInstance(gameplay);
            // Activating the flow runs its own and the generator's Awake with every field already
            // set, and the 0.05 s tick lets them start.
            flowObject.SetActive(true);
            StandIn.Engine.Tick(0.05f);
        }

        /// <summary>
        /// Unless given, a row has no exclusions and wave W1, and every row has an attack phase
        /// delay of 2 s.
        /// </summary>
        private static StagesBalanceData StageRow(string name, Stage.Type type, string exclude = "", string waves = "W1")
        {
            return Row<StagesBalanceData>("name", name, "type", type, "waves", waves, "exclude", exclude, "attackphasestartdelay", 2f);
        }

        /// <summary>
        /// Gives one SectorData per event array, all sharing the same OneGridStageEach.
        /// </summary>
        private static List<SectorData> Sectors(int oneGridStageEach, params GameplayEvent[][] events)
        {
            return events.Select(e => new SectorData { GameplayEvents = e.ToList(), OneGridStageEach = oneGridStageEach }).ToList();
        }

        /// <summary>The way a shot ends a ship, without its explosion effects.</summary>
        private static void Shoot(EnemyShip ship)
        {
            ship.DispatchOnShipDestroyedEvent(Enemy.RemoveCause.Destroyed);
            ship.Despawn(Enemy.RemoveCause.Destroyed);
        }

        [Fact]
        public void GeneratorDealsTheTiersStagesAndAGridStageAfterTwoClearOnes()
        {
            // One sector with OneGridStageEach 2. C excludes tier 0, and the dealt stages must
            // skip it just as they skip the boss row X.
            BuildScene(Sectors(2, new[] { GameplayEvent.Stage }),
                StageRow("A", Stage.Type.Clear, "1"), StageRow("B", Stage.Type.Clear), StageRow("G", Stage.Type.Grid), StageRow("C", Stage.Type.Clear, "0"), StageRow("X", Stage.Type.Boss));

            // Twelve draws, enough to show both the grid spacing and the exclusions.
            List<StageConfig> dealt = Enumerable.Range(0, 12).Select(i => stageFlow.StagesGenerator.GetNextStage()).ToList();

            // Boss stages are never dealt.
            Assert.DoesNotContain(dealt, s => s.Balance.Name == "C" || s.Balance.Name == "X");
            // Each row of type Grid must come out as a GridStageConfig, and no other row may.
            Assert.All(dealt, s => Assert.Equal(s.Balance.TYPE == Stage.Type.Grid, s is GridStageConfig));
            // The 2 s value comes from the attackphasestartdelay column set in StageRow.
            Assert.Equal(2f, dealt.OfType<GridStageConfig>().First().AttackPhaseDelay);
            // Each window of three consecutive stages must hold a grid stage, so no more than two
            // clear stages come in a row, matching OneGridStageEach 2.
            for (int i = 2; i < dealt.Count; i++)
            {
                Assert.True(dealt.Skip(i - 2).Take(3).Any(s => s is GridStageConfig), "three clear stages in a row at " + i);
            }
            // The first stage's first event, E1, resolves its enemies column to the Bee type and
            // its Top position to viewport (0.5, 1).
            WaveEventConfig waveEvent = dealt[0].Waves[0].WaveTimeEvents[0].WaveEventConfig;
            Assert.Equal(new[] { Enemy.Type.Bee }, waveEvent.EnemyRotation);
            Assert.Equal(new Vector2(0.5f, 1f), waveEvent.PathInitialPosition);
        }

        [Fact]
        public void GeneratorSkipsWaveAndEventKeysMissingFromTheTables()
        {
            // A trailing comma leaves an empty key in the stage's waves and in W2's events.
            BuildScene(Sectors(1, new[] { GameplayEvent.Stage }), StageRow("A", Stage.Type.Clear, "", "W2,"));

            // W2 resolves but the empty wave key is skipped, giving one wave, and W2's empty event
            // key is skipped too, giving one event.
            StageConfig stage = stageFlow.StagesGenerator.GetNextStage();
            Assert.Single(stage.Waves);
            Assert.Single(stage.Waves[0].WaveTimeEvents);
        }

        /// <summary>Starts a wave of one event: two Bees entering the given seconds apart.</summary>
        private void StartWave(float interval, Action waveDone)
        {
            // No stage rows are needed, because the wave is built by hand below.
            BuildScene(Sectors(1, new[] { GameplayEvent.Stage }));
            var waveEvent = new WaveEventConfig();
            waveEvent.SetSpline("Enter");
            waveEvent.SetInterval(interval);
            waveEvent.SetInitialPosition(new Vector2(0.5f, 1f), "Top");
            waveEvent.SetEnemyRotation(new[] { Enemy.Type.Bee, Enemy.Type.Bee });
            var timeEvent = new WaveTimeEventConfig();
            timeEvent.SetWaveEventConfig(waveEvent);
            var waveConfig = new WaveConfig();
            waveConfig.SetWaveTimeEvents(new List<WaveTimeEventConfig> { timeEvent });
            // Records each wave bonus paid; waveBonus stays -1 if none is paid.
            ServiceLocator.Instance.GetService<ScoreController>().OnWaveScoreAddedEvent += (score, position) => waveBonus = score;
            new Wave(waveConfig, waveDone);
            // The wave's routine and then the spawner's begin on the runner's next steps.
            StandIn.Engine.Tick(0.1f);
            StandIn.Engine.Tick(0.1f);
        }

        /// <summary>
        /// -1 means no wave bonus was paid.
        /// </summary>
        private int waveBonus = -1;

        [Fact]
        public void WaveEndsOnlyOnceSpawnedAndShotAndPaysHalfTheGroupScores()
        {
            bool done = false;
            // With a 0.5 s interval, only the first Bee has spawned after StartWave's two 0.1 s
            // ticks.
            StartWave(0.5f, () => done = true);

            Shoot(UnityEngine.Object.FindObjectsOfType<EnemyShip>().Single());
            // The wave is not done even though every spawned ship is gone, because the second Bee
            // has not spawned yet.
            Assert.False(done);
            // Six more ticks add 0.6 s, which passes the 0.5 s interval, so the second Bee spawns.
            for (int i = 0; i < 6; i++) { StandIn.Engine.Tick(0.1f); }
            Assert.False(done);
            Shoot(UnityEngine.Object.FindObjectsOfType<EnemyShip>().Single());

            Assert.True(done);
            // Two Bees at 100 each make a group score of 200, and half of that gives the wave
            // bonus of 100.
            Assert.Equal(100, waveBonus);
            // 200 group bonus and 100 wave bonus; the shots here skip the ships' own score.
            Assert.Equal(300, ServiceLocator.Instance.GetService<ScoreController>().Score);
        }

        [Fact]
        public void BorderWarningsShowAtTheirEventsStartTimesSummedFromTheDelays()
        {
            BuildScene(Sectors(1, new[] { GameplayEvent.Stage }));
            var warning = new GameObject("RightWarning");
            warning.SetActive(false);
            ServiceLocator.Instance.RegisterInstance(Set(new GameObject("Messages").AddComponent<MessageDisplayController>(), "rightBorderWarning", warning, "borderWarningTime", 0.05f));
            var waveEvent = new WaveEventConfig();
            waveEvent.SetSpline("Enter");
            // The event starts at viewport (1, 0.5), named Right, which is the side whose warning
            // object is watched.
            waveEvent.SetInitialPosition(new Vector2(1f, 0.5f), "Right");
            waveEvent.SetEnemyRotation(new[] { Enemy.Type.Bee });
            // Delays 0, 3 and 0.5 start the events at 0, 3 and 3.5 s, each pushed 0.5 s behind its warning.
            var waveConfig = new WaveConfig();
            waveConfig.SetWaveTimeEvents(new[] { 0f, 3f, 0.5f }.Select(delay =>
            {
                var timeEvent = new WaveTimeEventConfig();
                timeEvent.SetTime(delay);
                timeEvent.SetWaveEventConfig(waveEvent);
                return timeEvent;
            }).ToList());
            new Wave(waveConfig, () => { });

            // A tick is counted when the warning was inactive before it and active after it. The
            // 0.05 s warning time is shorter than a 0.125 s tick, so each warning hides again
            // before the next check and shows up as a fresh rise.
            var shownAtTicks = new List<int>();
            for (int tick = 0; tick < 40; tick++)
            {
                bool shown = warning.activeSelf;
                StandIn.Engine.Tick(0.125f);
                if (!shown && warning.activeSelf) { shownAtTicks.Add(tick); }
            }
            // 3 s / 0.125 s = 24 ticks and 3.5 s / 0.125 s = 28 ticks, and the first event warns
            // on tick 0.
            Assert.Equal(new[] { 0, 24, 28 }, shownAtTicks);
        }

        [Fact]
        public void AShipLeavingTheFieldEndsTheWaveWithoutBonus()
        {
            bool done = false;
            // A zero interval spawns both Bees together, within StartWave's two ticks.
            StartWave(0f, () => done = true);

            EnemyShip[] ships = UnityEngine.Object.FindObjectsOfType<EnemyShip>();
            Shoot(ships[0]);
            // One ship shot and one run off ends the wave. No wave bonus is paid, and the score
            // stays 0 because Shoot skips the ships' own score.
            ships[1].RunAway();

            Assert.True(done);
            Assert.Equal(-1, waveBonus);
            Assert.Equal(0, ServiceLocator.Instance.GetService<ScoreController>().Score);
        }

        [Fact]
        public void StoppingTheFlowDuringTheOutroKeepsTheStageFromCompleting()
        {
            // A single clear stage dealing W1, which spawns one Bee.
            BuildScene(Sectors(1, new[] { GameplayEvent.Stage }), StageRow("A", Stage.Type.Clear));
            bool done = false;
            stageFlow.StartGameEvent(() => done = true);
            // The stage's waves are done once its current wave is cleared.
            for (int i = 0; i < 50 && (stageFlow.CurrentStage == null || stageFlow.CurrentStage.CurrentWave != null); i++)
            {
                StandIn.Engine.Tick(0.05f);
                foreach (EnemyShip ship in UnityEngine.Object.FindObjectsOfType<EnemyShip>()) { Shoot(ship); }
            }

            // Stop comes during the 0.2 s outro; the ten ticks that follow run a full second past
            // it, and the done callback must still not be called.
            stageFlow.Stop();
            for (int i = 0; i < 10; i++) { StandIn.Engine.Tick(0.1f); }
            Assert.False(done);
        }

        [Fact]
        public void SectorControllerPlaysTheSectorsEventsThenTheNextSector()
        {
            // OneGridStageEach 9 keeps grid stages out of these few stages, so clear stage A is
            // dealt each time. Sector 0 has two stage events and sector 1 has one.
            BuildScene(Sectors(9, new[] { GameplayEvent.Stage, GameplayEvent.Stage }, new[] { GameplayEvent.Stage }), StageRow("A", Stage.Type.Clear));
            SectorController sectors = gameplay.SectorController;
            var steps = new List<string>();
            sectors.OnStartNextGameplayEvent += e => steps.Add("next " + e);
            sectors.OnSectorChangedEvent += s => steps.Add("sector " + s);
            // The play state machine is started and moved past its intro before the sector starts.
            gameplay.PlayStateMachine.Start();
            gameplay.PlayStateMachine.DoTransition<IntroCompletePlayTransition>();

            sectors.StartSector(0);
            // Runs up to 200 ticks (10 s), shooting every ship, and stops as soon as Sector leaves
            // 0. That is why the expected steps end at the sector change.
            for (int i = 0; i < 200 && sectors.Sector == 0; i++)
            {
                StandIn.Engine.Tick(0.05f);
                foreach (EnemyShip ship in UnityEngine.Object.FindObjectsOfType<EnemyShip>()) { Shoot(ship); }
            }

            Assert.Equal(new[] { "sector 0", "next Stage", "sector 1" }, steps);
        }

        [Fact]
        public void GridShooterIntervalsReadDotDecimalsOnACommaDecimalDevice()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so a culture-dependent parse would read
            // "0.5,1.5" differently.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var difficulty = new GridDifficultyConfig();
                difficulty.SetIntervalBetweenShooter("0.5,1.5");
                // The range bounds must be read with dot decimals, and the interval must fall
                // between them.
                Assert.InRange(difficulty.GetIntervalBetweenShooters(), 0.5f, 1.5f);
            }
            finally
            {
                // The culture is restored in finally so later tests on the thread keep the
                // original culture.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ASectorsFirstStageIsDealtForItsTierAndCountsTowardItsGridStage()
        {
            // Two sectors with OneGridStageEach 1. A is excluded from tier 1, while B and G are
            // excluded from tier 0, so sector 1 can deal only B and G.
            BuildScene(Sectors(1, new[] { GameplayEvent.Stage }, new[] { GameplayEvent.Stage, GameplayEvent.Stage }),
                StageRow("A", Stage.Type.Clear, "1"), StageRow("B", Stage.Type.Clear, "0"), StageRow("G", Stage.Type.Grid, "0"));
            gameplay.PlayStateMachine.Start();
            gameplay.PlayStateMachine.DoTransition<IntroCompletePlayTransition>();
            UnityEngine.Random.InitState(2); // a shuffle that offers the clear stage first

            gameplay.SectorController.StartSector(1);
            StandIn.Engine.Tick(0.05f);

            // Starting at sector 1 deals B, the clear stage its tier allows.
            Assert.Equal("B", stageFlow.CurrentStageConfig.Balance.Name);
            // B counts toward the one clear stage before a grid, so the next stage dealt is G.
            Assert.Equal("G", stageFlow.StagesGenerator.GetNextStage().Balance.Name);
        }

        [Fact]
        public void BossEventCompletesOnceEveryHitPartIsDestroyed()
        {
            // One sector whose only event is a boss.
            BuildScene(Sectors(1, new[] { GameplayEvent.Boss }));
            var cameraObject = new GameObject("CameraController");
            cameraObject.SetActive(false);
            // A camera controller with camera effects is registered while its object stays
            // inactive.
            ServiceLocator.Instance.RegisterInstance(Set(cameraObject.AddComponent<CameraController>(), "cameraEffects", cameraObject.AddComponent<CameraEffects>()));
            var bossObject = new GameObject("Boss");
            bossObject.AddComponent<Animator>();
            var boss = bossObject.AddComponent<Boss>();
            // Two hit parts under the boss, both at the origin, each with a Destroyed animation
            // trigger.
            var parts = new[] { new GameObject("Part"), new GameObject("Part") }.Select(part =>
            {
                part.transform.SetParent(bossObject.transform);
                return Set(part.AddComponent<BossHitPart>(), "destroyAnimationTrigger", "Destroyed");
            }).ToArray();
            bossObject.SetActive(false);
            var controllerObject = new GameObject("BossPlay");
            controllerObject.SetActive(false);
            // Boss balance gives each hit part 2 HP and lists no bursts or cannon point, and the
            // burst tables are empty.
            var controller = Set(controllerObject.AddComponent<BossPlayController>(), "boss", boss,
                "bossBalance", Table<BossBalance>(new[] { Row<BossBalanceData>("key", "Boss", "sector", 1, "hitpartshp", 2, "burstsequences", "", "cannonpoint", "") }),
                "burstSequenceBalance", Table<BurstSequenceBalance>(new BurstSequenceBalanceData[0]),
                "burstBalance", Table<BurstBalance>(new BurstBalanceData[0]));
            controllerObject.SetActive(true);
            StandIn.Engine.Tick(0.05f);
            bool done = false;

            controller.StartGameEvent(() => done = true);
            // Part 0 takes its full 2 HP, while part 1 takes 1 and keeps 1.
            parts[0].OnReceiveDamage(2);
            parts[1].OnReceiveDamage(1);
            for (int i = 0; i < 30; i++) { StandIn.Engine.Tick(0.1f); }
            Assert.False(done);
            // Both parts sit at the origin, yet part 1 is returned as closest because part 0 is
            // already destroyed.
            Assert.Same(parts[1], boss.GetClosestHitPart(Vector3.zero));
            parts[1].OnReceiveDamage(1);
            // The last point of damage leaves no hit part active; completion and the boss's
            // deactivation follow within 3 s of ticks.
            Assert.False(boss.HitPartsActive);
            for (int i = 0; i < 30; i++) { StandIn.Engine.Tick(0.1f); }

            Assert.True(done);
            Assert.False(bossObject.activeSelf);
        }
    }
}
