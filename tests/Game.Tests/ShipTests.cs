using Host;
using System;
using System.IO;
using System.Reflection;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.Gameplay.Input;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Galaga.Gameplay.Sector;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Ship.Enemy.Actions;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Gameplay.Splines;
using Pelsara.Galaga.Pooling;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.Warping;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Shares the Engine collection with the locator tests, so they never run at the same time over
    /// the same engine and singleton.
    /// </summary>
    [Collection("Engine")]
    public class ShipTests
    {
        /// <summary>
        /// Set by BuildScene, so these hold values only after LoadScene has run in the current
        /// test.
        /// </summary>
        private Player player;
        private GameplayController gameplay;
        private PlayerShipConfig shipConfig;
        private ScoreController score;

        [Fact]
        public void LosingTheLastShipRaisesPlayerDiedOnce()
        {
            LoadScene();
            int died = 0;
            player.OnPlayerDiedEvent += () => died++;
            // Adding a ship gives the player two ships, the one at index 1 being the twin.
            player.AddShip(shipConfig);

            // Losing the twin leaves one ship and ends twin mode without raising the died event.
            player.PlayerShips[1].OnReceiveDamage(1);
            Assert.Equal(0, died);
            Assert.False(player.InTwinMode);

            player.PlayerShips[0].OnReceiveDamage(1);
            Assert.Equal(1, died);
            Assert.False(player.IsAlive);
            Assert.Empty(player.PlayerShips);
        }

        [Fact]
        public void TwinJoinsInTwinModeAndLeavesQuietlyWhenItsTimerEnds()
        {
            LoadScene();
            bool twinModeAtEvent = false;
            int died = 0;
            // Records InTwinMode at the moment the formation changes, which shows the flag is
            // already set when the event fires.
            player.OnPlayerShipFormationChangeEvent += ships => twinModeAtEvent = player.InTwinMode;
            player.OnPlayerDiedEvent += () => died++;

            player.AddShip(shipConfig);
            Assert.True(twinModeAtEvent);
            Assert.Equal(2, player.PlayerShips.Count);

            // After 1.2 s of frames the twin is gone: one ship remains, twin mode is off, no died
            // event fired and no Explosion is left in the scene.
            Tick(1.2f);
            Assert.Single(player.PlayerShips);
            Assert.False(player.InTwinMode);
            Assert.Equal(0, died);
            Assert.Empty(Object.FindObjectsOfType<Explosion>());
        }

        [Fact]
        public void EnemyHitTwiceAtZeroHealthDiesAndScoresOnce()
        {
            LoadScene();
            EnemyShip enemy = gameplay.EnemyManager.SpawnEnemy(default(Enemy.Type));
            enemy.Health.ChangeHealth(1);
            enemy.transform.position = new Vector3(0, 0, 50);
            // One frame lets the enemy update at its new position before the handler is attached
            // and the hits land.
            Tick(1 / 60f);
            int destroyed = 0;
            enemy.OnShipDestroyedEvent += (ship, cause) => destroyed++;

            // A seed whose first roll skips the random trail explosion, which needs its own pool.
            UnityEngine.Random.InitState(2);
            // Two hits in a row must give one destruction event, 100 points (the default noted in
            // BuildScene) and no enemy left alive.
            enemy.OnReceiveDamage(1);
            enemy.OnReceiveDamage(1);

            Assert.Equal(1, destroyed);
            Assert.Equal(100, score.Score);
            Assert.Equal(0, gameplay.EnemyManager.AliveEnemiesCount);
        }

        [Fact]
        public void EnemyFollowsASplineInUnitsPerSecondRunningThePointEventsItPasses()
        {
            LoadScene();
            EnemyShip enemy = gameplay.EnemyManager.SpawnEnemy(default(Enemy.Type));
            var spline = new GameObject("Spline").AddComponent<Spline>();
            for (int i = 1; i <= 3; i++)
            {
                // The points sit at z = 10, 20 and 30, while the spline object stays at the
                // origin.
                Child(spline.gameObject, "Point" + i).transform.position = new Vector3(0, 0, 10 * i);
            }

            spline.transform.GetChild(0).gameObject.AddComponent<SpeedSplinePointEvent>().SetSpeedModifier(2);
            bool done = false;

            // 10 units at 10 per second up to the first point, then 20 more at double speed.
            enemy.EnemyShipMovement.MoveTo(spline, spline.CachedWorldPosition, 10, false, () => done = true);
            // Trace: 10 units at 10 per second take 1 s, then 20 units at 20 per second take
            // another 1 s, 2 s in all. So 1.9 s falls short, and 2.1 s passes the end and stops on
            // the last point.
            Tick(1.9f);
            Assert.False(done);
            Tick(0.2f);
            Assert.True(done);
            Assert.Equal(new Vector3(0, 0, 30), enemy.transform.position);
        }

        [Fact]
        public void AnEnemyWhoseDiveEndedOnScreenFliesItsNextPathOutAndBackWhole()
        {
            LoadScene();
            EnemyShip enemy = gameplay.EnemyManager.SpawnEnemy(default(Enemy.Type));
            enemy.transform.position = new Vector3(0, 0, 50);
            Tick(1 / 60f);
            // Builds a Spline whose children are the given points in order.
            Func<Vector3[], Spline> spline = points =>
            {
                var path = new GameObject("Path").AddComponent<Spline>();
                foreach (Vector3 point in points)
                {
                    Child(path.gameObject, "Point").transform.position = point;
                }
                return path;
            };

            // The dive path ends at z = 40, ahead of the enemy at z = 50; half a second later the
            // queue is replaced.
            enemy.ActionController.OverwriteCurrentActionQueue(new DiveAction(spline(new[] { new Vector3(0, 0, 40) }), 100));
            Tick(0.5f);
            // The next path goes out to z = -50 and back to z = 60. After 3 s the enemy must still
            // be active and sitting on the last point.
            enemy.ActionController.OverwriteCurrentActionQueue(new FollowSplineAction(spline(new[] { new Vector3(0, 0, -50), new Vector3(0, 0, 60) }), 100));
            Tick(3f);

            Assert.True(enemy.isActiveAndEnabled);
            Assert.Equal(new Vector3(0, 0, 60), enemy.transform.position);
        }

        [Fact]
        public void EnemyBalanceTakesTheSectorsTierOrTheHighestBelowIt()
        {
            EnemyBalance balance = ScriptableObject.CreateInstance<EnemyBalance>();
            balance.dataArray = new[] { Row(Enemy.Type.Bee, 0), Row(Enemy.Type.Butterfly, 2), Row(Enemy.Type.Bee, 3), Row(Enemy.Type.Bee, 6) };
            EnemyConfig config = ScriptableObject.CreateInstance<EnemyConfig>();
            // Sets the field of that name, here linking the balance table to the config.
            Wire.Set(config, "enemyBalanceFile", balance);

            // Bee at tier 5 has no exact row, so the highest Bee tier below it, 3 at index 2, is
            // taken. Tier 6 matches index 3 exactly. Tier 2 gets tier 0 at index 0, because the
            // Butterfly row at tier 2 is of another type.
            Assert.Same(balance.dataArray[2], config.GetEnemyBalanceData(Enemy.Type.Bee, 5));
            Assert.Same(balance.dataArray[3], config.GetEnemyBalanceData(Enemy.Type.Bee, 6));
            Assert.Same(balance.dataArray[0], config.GetEnemyBalanceData(Enemy.Type.Bee, 2));
        }

        /// <summary>
        /// Builds one balance row with only its type and tier set.
        /// </summary>
        private static EnemyBalanceData Row(Enemy.Type type, int tier)
        {
            var row = new EnemyBalanceData();
            Wire.Set(row, "enemyType", type);
            Wire.Set(row, "tier", tier);
            return row;
        }

        /// <summary>
        /// The order is engine reset, a new temporary folder for persistent data, an empty locator,
        /// then the scene load that runs BuildScene.
        /// </summary>
        private void LoadScene()
        {
            StandIn.Engine.Reset();
            StandIn.Engine.PersistentDataPath = Directory.CreateTempSubdirectory().FullName;
            ServiceLocator.Instance.RemoveAll();
            StandIn.Engine.RegisterScene("Ships", BuildScene);
            StandIn.Engine.LoadScene("Ships");
        }

        /// <summary>
        /// The services, configs and prefabs the player and one enemy type need.
        /// </summary>
        private void BuildScene()
        {
            ServiceLocator locator = ServiceLocator.Instance;
            var stateMachine = new GameStateMachine();
            stateMachine.Start();
            locator.RegisterInstance(stateMachine);
            // One Services object hosts the services that are components, while plain objects are
            // registered as they are.
            var services = new GameObject("Services");
            locator.RegisterInstance<IAudioService>(services.AddComponent<AudioManager>());
            locator.RegisterInstance(services.AddComponent<InputController>());
            locator.RegisterInstance<IPlayerSaveDataService>(new PlayerSaveDataPlayerPrefsService());
            var gameData = services.AddComponent<GameDataController>();
            Wire.Set(gameData, "gameData", new GameData());
            locator.RegisterInstance(gameData);

            // An Explosion prefab with a particle child, which the player ship and the enemy both
            // reference.
            GameObject explosionObject = Prefab("Explosion");
            Child(explosionObject, "Fire").AddComponent<ParticleSystem>();
            var explosion = explosionObject.AddComponent<Explosion>();
            Wire.Set(explosion, "explosionSounds", ScriptableObject.CreateInstance<AudioGroup>());

            GameObject ship = Prefab("Ship");
            var playerShip = ship.AddComponent<PlayerShip>();
            ship.AddComponent<PlayerShipCannon>();
            ship.AddComponent<ShipSwing>();
            Wire.Set(playerShip, "invulnerabilityVisuals", Child(ship, "Shield"));
            Wire.Set(playerShip, "playerShipRenderer", Child(ship, "Model").AddComponent<MeshRenderer>());
            Wire.Set(playerShip, "explosionPrefab", explosion);
            // Kept in a field so tests can add twin ships with AddShip.
            shipConfig = ScriptableObject.CreateInstance<PlayerShipConfig>();
            Wire.Set(shipConfig, "prefab", ship);
            var ships = ScriptableObject.CreateInstance<PlayerShipsConfig>();
            ships.PlayerShipConfigs.Add(shipConfig);
            var twins = ScriptableObject.CreateInstance<TwinShipSpawnConfig>();
            Wire.Set(twins, "secondsAfterDestroy", 1f);

            // The enemy prefab is listed under the default Enemy.Type, which is the type every
            // test here spawns.
            GameObject enemyObject = Prefab("Enemy");
            var enemy = enemyObject.AddComponent<EnemyShip>();
            enemyObject.AddComponent<EnemyMaterialControl>();
            GameObject enemyMesh = Child(enemyObject, "mainGeoGrp");
            enemyMesh.AddComponent<MeshRenderer>();
            enemyMesh.AddComponent<RendererVisibilityChecker>();
            enemyMesh.AddComponent<Animator>();
            Wire.Set(enemy, "explosionPrefab", explosion);
            Wire.Set(enemy, "diveSounds", ScriptableObject.CreateInstance<AudioGroup>());
            var enemies = ScriptableObject.CreateInstance<EnemyConfig>();
            enemies.EnemyConfigs.Add(new EnemyConfigEntry { EnemyShipPrefab = enemy, EnemyType = default(Enemy.Type) });
            var balance = ScriptableObject.CreateInstance<EnemyBalance>();
            balance.dataArray = new[] { new EnemyBalanceData() };
            Wire.Set(enemies, "enemyBalanceFile", balance);

            var config = ScriptableObject.CreateInstance<Config>();
            Wire.Set(config, "playerShipsConfig", ships);
            Wire.Set(config, "twinShipSpawnConfig", twins);
            Wire.Set(config, "enemyConfig", enemies);
            var warpSectors = ScriptableObject.CreateInstance<WarpSectorsConfig>();
            Wire.Set(warpSectors, "warpCapsulesRequiredToWarp", new int[1]);
            Wire.Set(config, "warpSectorsConfig", warpSectors);
            var configService = services.AddComponent<ConfigService>();
            Wire.Set(configService, "config", config);
            locator.RegisterInstance(configService);

            GameObject twinVisual = Prefab("TwinVisual");
            twinVisual.AddComponent<TwinShipVisual>();
            // The twin visual carries a 0.5 s FlyAwayFromPlayer clip, and the pool serves it for
            // any PlayerShipType.
            twinVisual.AddComponent<Animation>().AddClip(new AnimationClip { length = 0.5f }, "FlyAwayFromPlayer");
            SimplePool.RegisterPoolController<PlayerShipType>(new OnePrefabPool(twinVisual));

            GameObject beam = Prefab("Beam");
            GameObject beamMesh = Child(beam, "Mesh");
            beamMesh.AddComponent<MeshRenderer>();
            Wire.Set(beam.AddComponent<ElectricBeam>(), "meshFilters", new[] { beamMesh.AddComponent<MeshFilter>() });
            var playerObject = new GameObject("Player");
            playerObject.AddComponent<PlayerShipMaterialControl>();
            player = playerObject.AddComponent<Player>();
            Wire.Set(player, "electricBeamPrefab", beam.GetComponent<ElectricBeam>());
            gameplay = services.AddComponent<GameplayController>();
            Wire.Set(gameplay, "player", player);
            Wire.Set(gameplay, "sectorController", services.AddComponent<SectorController>());
            locator.RegisterInstance(gameplay);

            // Inactive, so it scores the default 100 per kill without its stage and milestone setup.
            var scoreObject = new GameObject("Score");
            scoreObject.SetActive(false);
            score = scoreObject.AddComponent<ScoreController>();
            locator.RegisterInstance(score);
            // Tagged MainCamera so lookups through Camera.main find it.
            new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        }

        /// <summary>
        /// Marked objects act as prefabs, and the locator prefab test shows they are not found as
        /// scene objects.
        /// </summary>
        private static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            StandIn.Engine.MarkPrefab(prefab);
            return prefab;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            // Passing false for worldPositionStays keeps the child's local transform, so the child
            // starts at the parent's origin.
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        private static void Tick(float seconds)
        {
            // Runs whole 1/60 s frames until the summed time reaches seconds, so a remainder
            // rounds up to one more frame and float drift can add one. For example, Tick(1/60f)
            // runs a single frame.
            for (float time = 0; time < seconds; time += 1 / 60f)
            {
                StandIn.Engine.Tick(1 / 60f);
            }
        }

        /// <summary>
        /// A pool that hands out the one prefab for every type and index, with Length fixed at 1.
        /// </summary>
        private class OnePrefabPool : IPoolController
        {
            private readonly GameObject prefab;

            public OnePrefabPool(GameObject prefab)
            {
                this.prefab = prefab;
            }

            public int Length
            {
                get { return 1; }
            }

            public GameObject GetPrefab<T>(T type) where T : struct, IConvertible
            {
                return prefab;
            }

            public GameObject GetPrefab(int index)
            {
                return prefab;
            }
        }
    }
}
