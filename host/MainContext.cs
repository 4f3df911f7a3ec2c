using Pelsara.Framework.Audio;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Time;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Input;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Galaga.Metagame.Missions;
using Pelsara.Galaga.UI;
using Pelsara.Galaga.UI.InGame;
using Pelsara.Implementation.Achievements;
using UnityEngine;

namespace Host
{
    /// <summary>What the parts of the Main scene builder share: the asset data and the objects that link parts.</summary>
    public class MainContext
    {
        public MainContext(Assets assets)
        {
            Assets = assets;
        }

        public Assets Assets { get; }
        public Config Config;

        // Services part (MainScene).
        public GameObject Services;
        public TimeScaleController TimeScaleController;
        public ConfigService ConfigService;
        public AudioManager AudioManager;
        public GameDataController GameDataController;
        public LocalizationService LocalizationService;
        public AchievementsController AchievementsController;
        public ScoreController ScoreController;
        public MissionService MissionService;

        // Gameplay part (GameplayScene): the field, the camera and the objects under GameplayController.
        public GameObject Gameplay;
        public Camera Camera;
        public CameraController CameraController;
        public InputController InputController;
        public FieldController FieldController;
        public GameplayController GameplayController;
        public BackgroundController BackgroundController;
        public Pelsara.Galaga.Gameplay.Ship.Player.Player Player;

        // UI part (UIScene).
        public GameObject Canvas;
        public GalagaUIManager UIManager;
        public MessageDisplayController MessageDisplayController;

        // Gameplay part (Prefabs): every prefab by name, made by Prefabs.Register before the asset data is loaded.
        public System.Collections.Generic.Dictionary<string, GameObject> Prefabs;

        // Services part (MainScene), shared with the UI part: the Facebook friends tracker that the achievements count
        // and the HUD's friend-beaten display shows.
        public Pelsara.Galaga.Gameplay.Friends.FriendsInteractionController FriendsInteractionController;
    }
}
