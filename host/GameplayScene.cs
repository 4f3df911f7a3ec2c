using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Gameplay;
using Pelsara.Galaga;
using Pelsara.Galaga.Audio;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Boss;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.Gameplay.Friends;
using Pelsara.Galaga.Gameplay.GridSystem;
using Pelsara.Galaga.Gameplay.Input;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.Gameplay.Sector;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Gameplay.Splines;
using Pelsara.Galaga.Gameplay.Stage;
using Pelsara.Galaga.Gameplay.Triggers;
using Pelsara.Galaga.Pooling;
using UnityEngine;
using UnityEngine.UI;
using static Host.Prefabs;
using Space = Pelsara.Galaga.Gameplay.Miscellaneous.Space;
using BossComponent = Pelsara.Galaga.Gameplay.Boss.Boss;
using Grid = Pelsara.Galaga.Gameplay.GridSystem.Grid;

namespace Host
{
    /// <summary>
    /// What Unity's Main scene held for play, under one "Gameplay" root: the camera (looking straight down on the
    /// x/z play plane, screen up along +z) with its clips and effects, the background, the input relay, the field
    /// volume around the camera's view, and GameplayController with its children: sectors, stage flow and the stage
    /// generator, the player, hyperspace, the named grids and splines, pickups and the boss.
    /// </summary>
    public static class GameplayScene
    {
        /// <summary>
        /// The rig's height above the play plane; the view size below and the field volume's depth
        /// are both derived from it.
        /// </summary>
        private const float CameraHeight = 240f;
        /// <summary>
        /// The player's z, 100 down the screen; hyperspace is placed at the same z.
        /// </summary>
        private const float PlayerZ = -100f;

        /// <summary>
        /// Order matters: the camera comes first because the view size reads it, and the field and
        /// player are stored on the scene before GameplayController is wired with them.
        /// </summary>
        public static void Build(MainContext scene)
        {
            Transform root = (scene.Gameplay = new GameObject("Gameplay")).transform;
            BuildCamera(scene, root);

            // The view at the play plane: about 156 x 277 units around the origin.
            float halfHeight = Mathf.Tan(scene.Camera.fieldOfView * 0.5f * Mathf.Deg2Rad) * CameraHeight;
            float halfWidth = halfHeight * scene.Camera.aspect;

            // 500 below the rig's origin, behind everything the camera sees.
            GameObject background = Obj("Background", root, new Vector3(0f, -500f, 0f));
            // One background per sector, Sector1 to Sector3, matching the three sectors in
            // Sectors().
            GameObject[] sectorBackgrounds = Enumerable.Range(1, 3).Select(i => Obj("Sector" + i, background.transform)).ToArray();
            foreach (GameObject sectorBackground in sectorBackgrounds)
            {
                sectorBackground.AddComponent<MeshRenderer>();
                sectorBackground.AddComponent<Space>();
                // Only Sector1 starts active.
                sectorBackground.SetActive(sectorBackground == sectorBackgrounds[0]);
            }

            scene.BackgroundController = Add<BackgroundController>(background, ("sectorBackgrounds", sectorBackgrounds));
            scene.InputController = Obj("Input", root).AddComponent<InputController>();
            Add<StageAudio>(Obj("StageAudio", root), ("menuMusic", Sound(AudioOption.Looping)), ("gameMusic", Sound(AudioOption.Looping)), ("stageTransitionAudio", Sound()));
            Obj("DebugConsole", root).AddComponent<DebugConsoleCommands>();

            // The field moves with the camera rig as it follows the ship: 20 units beyond the view on each side,
            // from 60 above the play plane to 450 below it, for the hyperspace coins that rise through it (the rig's
            // local z points down, its local y up the screen).
            GameObject field = Obj("Field", scene.CameraController.transform, new Vector3(0f, 0f, CameraHeight + 195f), VolumeLayer);
            var box = field.AddComponent<BoxCollider>();
            box.isTrigger = true;
            // Example at 156 x 277: 196 x 317, the view plus 20 on each side.
            box.size = new Vector3(2f * halfWidth + 40f, 2f * halfHeight + 40f, 510f);
            field.AddComponent<TriggerVolume>();
            scene.FieldController = Add<FieldController>(field, ("gameCamera", scene.Camera));

            Transform gameplay = Obj("GameplayController", root).transform;
            GameObject flow = Obj("StageFlow", gameplay);
            // StagesGenerator sits on the same object as the StageFlow added when
            // GameplayController is wired.
            Add<StagesGenerator>(flow, ("stagesBalance", scene.Assets.Load<StagesBalance>("StagesBalance.json")),
                ("wavesBalance", scene.Assets.Load<WavesBalance>("WavesBalance.json")), ("waveEventsBalance", scene.Assets.Load<WaveEventBalance>("WaveEventBalance.json")));

            GameObject player = Obj("Player", gameplay, new Vector3(0f, 0f, PlayerZ));
            scene.Player = Add<Player>(player, ("electricBeamPrefab", scene.Prefabs["ElectricBeam"].GetComponent<ElectricBeam>()));
            Add<PlayerAbilityController>(player, ("abilitySlots", new[] { new AbilitySlot(), new AbilitySlot(), new AbilitySlot() }),
                ("activateAbilityEffect", scene.Prefabs["ActivateAbilityEffect"]));
            player.AddComponent<PlayerShipMovement>();
            // The highlight fades from 1 to 0 over 0.3.
            Add<PlayerShipMaterialControl>(player, ("highlightCurve", Fade()));

            // Made with its non-public constructor: the HS_Coins spline, 12 coins.
            var coins = Wire.Set(Wire.Set((CoinSplineEntryConfig)System.Activator.CreateInstance(typeof(CoinSplineEntryConfig), true), "coinSpline", "HS_Coins"), "amountOfCoinsSpawned", 12);
            GameObject pickUps = Obj("PickUpController", gameplay);
            GameObject friend = Obj("FriendImage", gameplay);
            GameObject holder = Obj("Holder", friend.transform);
            holder.AddComponent<RectTransform>();
            // The nested Add calls run as arguments, so every child exists before
            // GameplayController's fields are set.
            scene.GameplayController = Add<GameplayController>(gameplay.gameObject,
                ("sectorController", Add<SectorController>(Obj("SectorController", gameplay), ("sectorData", Sectors()),
                    ("stageClearer", Obj("StageClearer", gameplay).AddComponent<StageClearer>()))),
                ("stageFlow", flow.AddComponent<StageFlow>()),
                ("player", scene.Player),
                ("displayRandomFriendImage", Add<DisplayRandomFriendImage>(friend, ("holder", holder), ("rawImage", Obj("Picture", holder.transform).AddComponent<RawImage>()))),
                ("hyperSpace", Add<Hyperspace>(Obj("Hyperspace", gameplay, new Vector3(0f, -400f, PlayerZ)), ("coinSplineEntries", new List<CoinSplineEntryConfig> { coins, coins }))),
                ("gridController", BuildGrids(scene, gameplay)),
                ("splineController", BuildSplines(gameplay)),
                ("fieldController", scene.FieldController),
                ("pickUpController", Add<PickUpController>(pickUps, ("pickupsProgressionBalance", scene.Assets.Load<PickupsProgressionBalance>("PickupsProgressionBalance.json")),
                    ("pickups", scene.Prefabs.Where(p => p.Key.StartsWith("PickUp_")).Select(p => p.Value.GetComponent<PickUp>()).ToList()))),
                ("bossPlayController", BuildBoss(scene, gameplay)));
        }

        /// <summary>
        /// The camera rig: CameraController with the clips its code plays, the camera itself (tagged MainCamera)
        /// on a child at the rig's origin, where CameraEffects shakes it and brings it back.
        /// </summary>
        private static void BuildCamera(MainContext scene, Transform root)
        {
            GameObject rig = Obj("CameraRig", root, new Vector3(0f, CameraHeight, 0f));
            // Turning 90° about x points the camera's forward down -y and its up along +z, so
            // screen up is world +z.
            rig.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            GameObject camera = Obj("Main Camera", rig.transform);
            camera.tag = "MainCamera";
            scene.Camera = camera.AddComponent<Camera>();
            // The first clip is named by CameraController's menu-state constant.
            Clips(rig, (CameraController.MENU_STATE, 1f), ("Intro", 2f), ("GameplayPosition", 0.5f), ("StageTransitionIn", 1f),
                ("StageTransitionPosition", 0.5f), ("StageTransitionOut", 1f));
            var animations = Add<AnimationGroup>(rig, ("animations", new List<PlayAnimation> { rig.AddComponent<PlayAnimation>() }));
            // defaultPosition is read after placement: (0, 240, 0) while the root is at the
            // origin.
            scene.CameraController = Add<CameraController>(rig, ("animations", animations), ("defaultPosition", rig.transform.position),
                ("cameraEffects", camera.AddComponent<CameraEffects>()));
        }

        private static List<SectorData> Sectors()
        {
            return new List<SectorData>
            {
                new SectorData { SectorName = "Sector 1", GameplayEvents = new List<GameplayEvent> { GameplayEvent.Stage, GameplayEvent.Stage, GameplayEvent.Hyperspace } },
                new SectorData { SectorName = "Sector 2", GameplayEvents = new List<GameplayEvent> { GameplayEvent.Stage, GameplayEvent.Stage, GameplayEvent.Boss } },
                new SectorData
                {
                    SectorName = "Sector 3", OneGridStageEach = 2,
                    GameplayEvents = new List<GameplayEvent> { GameplayEvent.Stage, GameplayEvent.Hyperspace, GameplayEvent.Stage, GameplayEvent.Boss },
                },
            };
        }

        /// <summary>The grids the GridProgressionBalance names, with rows of slots in the upper field, 20 units apart.</summary>
        private static GridController BuildGrids(MainContext scene, Transform gameplay)
        {
            GameObject grids = Obj("GridController", gameplay);
            foreach ((string name, int wide) in new[] { ("Grid_Small", 4), ("Grid_Large", 8) })
            {
                GameObject grid = Obj(name, grids.transform);
                var slots = new List<GridSlot>();
                Enemy.Type[] rows = { Enemy.Type.Commander, Enemy.Type.Butterfly, Enemy.Type.Bee };
                for (int row = 0; row < rows.Length; row++)
                {
                    // The Commander row always has 4 slots: Grid_Small holds 4+4+4 = 12,
                    // Grid_Large 4+8+8 = 20.
                    int count = row == 0 ? 4 : wide;
                    for (int column = 0; column < count; column++)
                    {
                        // Columns centred on x = 0: 8 slots span -70 to 70, 4 span -30 to 30; rows
                        // at z 100, 80 and 60.
                        var position = new Vector3((column - (count - 1) * 0.5f) * 20f, 0f, 100f - row * 20f);
                        // Index and name come from the running count across all rows, so Slot0 to
                        // SlotN match their indices.
                        slots.Add(Add<GridSlot>(Obj("Slot" + slots.Count, grid.transform, position), ("enemiesType", (int)rows[row]), ("index", slots.Count)));
                    }
                }

                grid.AddComponent<Animation>();
                Add<Grid>(grid, ("slots", slots.ToArray()));
            }

            return Add<GridController>(grids, ("gridProgressionBalance", scene.Assets.Load<GridProgressionBalance>("GridProgressionBalance.json")),
                ("transformationBalance", scene.Assets.Load<TransformationBalance>("TransformationBalance.json")));
        }

        /// <summary>
        /// The splines the wave events name (points in the x/z plane, relative to the start position they are
        /// placed at), the named start positions, the hyperspace coin line and the dive of every enemy type.
        /// </summary>
        private static SplineController BuildSplines(Transform gameplay)
        {
            GameObject splines = Obj("SplineController", gameplay);
            // Flat x, z pairs; every array needs an even length, since the loop reads i + 1.
            var paths = new Dictionary<string, float[]>
            {
                { "FS_LeftSwoop", new[] { 0f, 0f, -10f, -80f, -20f, -180f, 10f, -230f, 50f, -200f, 60f, -130f, 140f, -100f } },
                { "FS_Straight", new[] { 0f, 0f, 0f, -100f, 0f, -200f, 0f, -380f } },
                { "FS_Friend", new[] { 0f, 90f, 40f, 80f, 80f, 90f, 140f, 100f } },
                { "GS_LeftLoop", new[] { 0f, 0f, 0f, -100f, -20f, -180f, 10f, -220f, 40f, -180f, 30f, -110f } },
                { "GS_Side", new[] { 0f, 0f, 60f, 10f, 110f, 40f, 110f, 80f, 80f, 100f } },
                { "HS_Coins", new[] { -50f, 0f, -25f, 10f, 0f, 0f, 25f, -10f, 50f, 0f } },
                { "Dive", new[] { 0f, 0f, 15f, -40f, 30f, -110f, 15f, -190f, -10f, -330f } },
            };
            // Mirrored by negating every x (even index): (-10, -80) becomes (10, -80).
            paths["FS_RightSwoop"] = paths["FS_LeftSwoop"].Select((v, i) => i % 2 == 0 ? -v : v).ToArray();
            paths["GS_RightLoop"] = paths["GS_LeftLoop"].Select((v, i) => i % 2 == 0 ? -v : v).ToArray();
            foreach (KeyValuePair<string, float[]> path in paths)
            {
                GameObject spline = Obj(path.Key, splines.transform);
                spline.AddComponent<Spline>();
                for (int i = 0; i < path.Value.Length; i += 2)
                {
                    // Points Point0, Point1 and so on, on the plane at y = 0.
                    Obj("Point" + i / 2, spline.transform, new Vector3(path.Value[i], 0f, path.Value[i + 1]));
                }
            }

            // Viewport fractions: the Top positions at 1.1 lie past the top edge, Left and Right
            // at -0.1 and 1.1 past the sides.
            var positions = new[] { ("TopLeft", 0.3f, 1.1f), ("TopCenter", 0.5f, 1.1f), ("TopRight", 0.7f, 1.1f), ("Left", -0.1f, 0.5f), ("Right", 1.1f, 0.5f) }
                .Select(p => new SplineController.SplinePosition { Name = p.Item1, ViewportPosition = new Vector2(p.Item2, p.Item3) }).ToList();
            var dive = new[] { new EnemySplineSettings { Name = "Dive", mirroredOnRight = true } };
            // Every Enemy.Type gets the one Dive spline; all configs share the same settings
            // array.
            EnemySplineConfig[] dives = System.Enum.GetValues(typeof(Enemy.Type)).Cast<Enemy.Type>().Select(t => new EnemySplineConfig { type = t, splines = dive }).ToArray();
            return Add<SplineController>(splines, ("positions", positions), ("enemySplines", dives));
        }

        /// <summary>
        /// The boss in the upper field, hidden until introduced: three hit parts on the ENEMY layer and a burst
        /// cannon under each (keys Cannon_Left, Cannon_Center, Cannon_Right), and a tractor beam below it.
        /// </summary>
        private static BossPlayController BuildBoss(MainContext scene, Transform gameplay)
        {
            GameObject controller = Obj("BossPlayController", gameplay);
            // At z 118, above the grids' top row at 100.
            GameObject boss = Obj("Boss", controller.transform, new Vector3(0f, 0f, 118f));
            boss.AddComponent<Animator>();
            foreach ((string side, float x) in new[] { ("Left", -35f), ("Center", 0f), ("Right", 35f) })
            {
                // On the ENEMY layer, which player bullets' volumes look at.
                GameObject part = Obj("HitPart_" + side, boss.transform, new Vector3(x, 0f, 0f), Layers.ENEMY);
                Sphere(part, 8f);
                part.AddComponent<PointInFieldTriggerable>();
                Add<BossHitPart>(part, ("destroyAnimationTrigger", "Destroyed"));
                // Each cannon sits 10 below its hit part.
                GameObject cannon = Obj("Cannon_" + side, boss.transform, new Vector3(x, 0f, -10f));
                cannon.AddComponent<Cannon>();
                Add<BurstCannon>(cannon, ("key", cannon.name), ("bulletType", GameplayPoolType.BossBullet));
            }

            // 60 below the boss's centre.
            GameObject tractorBeam = Obj("TractorBeam", boss.transform, new Vector3(0f, 0f, -60f));
            tractorBeam.SetActive(false);
            var bossComponent = Add<BossComponent>(boss, ("tractorBeam", tractorBeam));
            boss.SetActive(false);
            return Add<BossPlayController>(controller, ("boss", bossComponent), ("bossBalance", scene.Assets.Load<BossBalance>("BossBalance.json")),
                ("burstSequenceBalance", scene.Assets.Load<BurstSequenceBalance>("BurstSequenceBalance.json")),
                ("burstBalance", scene.Assets.Load<BurstBalance>("BurstBalance.json")));
        }
    }
}
