/*
 * Assembles the Main scene into a MainContext. Prefabs are made first, then the config is loaded,
 * and then the services, gameplay objects, pools and UI are built in turn, each builder reading
 * what the earlier ones stored on the context. After every builder has run, a ServiceReporter on
 * the services object is handed the controllers the context now holds. Only then are the three
 * scene roots passed to Blank.Fill.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Time;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Galaga.Metagame.Missions;
using Pelsara.Implementation.Achievements;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The "Main" scene as Unity's scene held it: the services object with ServiceReporter, the gameplay objects
    /// and camera, the pools and prefabs, and the UI. References that carry meaning are set by hand; every other
    /// serialized reference gets a blank placeholder.
    /// </summary>
    public static class MainScene
    {
        public static void Build(Assets assets)
        {
            var scene = new MainContext(assets);
            Prefabs.Register(scene);
            // Config must be loaded before BuildServices, which hands it to ConfigService, and
            // before Prefabs.Build, which reads the player ship configs for the twin ships.
            scene.Config = assets.Load<Config>("Config.json");
            BuildServices(scene);
            GameplayScene.Build(scene);
            // Prefabs.Build puts its Pools object under scene.Gameplay, so it has to follow
            // GameplayScene.Build.
            Prefabs.Build(scene);
            UIScene.Build(scene);

            // The reporter is wired only after all builders have run, since it reads controllers
            // from every part of the context.
            var reporter = scene.Services.AddComponent<ServiceReporter>();
            Wire.Set(reporter, "timeScaleController", scene.TimeScaleController);
            Wire.Set(reporter, "inputController", scene.InputController);
            Wire.Set(reporter, "fieldController", scene.FieldController);
            Wire.Set(reporter, "cameraController", scene.CameraController);
            Wire.Set(reporter, "configService", scene.ConfigService);
            Wire.Set(reporter, "audioManager", scene.AudioManager);
            Wire.Set(reporter, "gameDataController", scene.GameDataController);
            Wire.Set(reporter, "gameplayController", scene.GameplayController);
            Wire.Set(reporter, "backgroundController", scene.BackgroundController);
            Wire.Set(reporter, "messageDisplayController", scene.MessageDisplayController);
            Wire.Set(reporter, "localizationService", scene.LocalizationService);
            Wire.Set(reporter, "achievementsController", scene.AchievementsController);
            Wire.Set(reporter, "scoreController", scene.ScoreController);
            Wire.Set(reporter, "missionService", scene.MissionService);

            // Filling comes last, so the references set by hand above are already in place on
            // these roots.
            foreach (GameObject root in new[] { scene.Services, scene.Gameplay, scene.Canvas })
            {
                Blank.Fill(root);
            }
        }

        private static void BuildServices(MainContext scene)
        {
            GameObject services = scene.Services = new GameObject("Services");
            scene.TimeScaleController = services.AddComponent<TimeScaleController>();
            // Each Wire.Set result is stored in a typed context field, so a component can be
            // added, wired and kept in one expression.
            scene.ConfigService = Wire.Set(services.AddComponent<ConfigService>(), "config", scene.Config);
            scene.AudioManager = services.AddComponent<AudioManager>();
            scene.GameDataController = services.AddComponent<GameDataController>();
            // The localization CSV is read whole from the assets folder and wrapped in a
            // TextAsset; if the file is absent, File.ReadAllText throws and the build stops here.
            scene.LocalizationService = Wire.Set(services.AddComponent<LocalizationService>(), "localizationFile",
                new TextAsset(File.ReadAllText(Path.Combine(Assets.Folder, "Localization.csv"))));
            // FriendsInteractionController is added before AchievementsController because the
            // achievements controller is wired with it.
            scene.FriendsInteractionController = services.AddComponent<Pelsara.Galaga.Gameplay.Friends.FriendsInteractionController>();
            scene.AchievementsController = Wire.Set(Wire.Set(services.AddComponent<AchievementsController>(), "achievementsBalance",
                scene.Assets.Load<AchievementsBalance>("AchievementsBalance.json")), "friendsInteractionController", scene.FriendsInteractionController);
            scene.ScoreController = Wire.Set(services.AddComponent<ScoreController>(), "enemyBalance", scene.Assets.Load<EnemyBalance>("EnemyBalance.json"));
            scene.MissionService = services.AddComponent<MissionService>();
        }
    }
}
