/*
 * Fills the service locator with the scene's controllers and with newly created game, save,
 * notification and platform services, and removes them again under the same keys. Scene objects
 * assigned in the inspector are registered as given, while types passed to Register are handed to
 * the locator by type. Once the services are in place, Start launches the game state machine with
 * its initialization transition.
 */
using System.Security.Cryptography;
using System.Collections.Generic;

using UnityEngine;

using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.UI.InGame;
using Pelsara.Implementation.Achievements;
using Pelsara.Galaga.Gameplay.Input;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Localization;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Metagame.Currency;
using Pelsara.Galaga.Metagame.Missions;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.FreeRewardChest;
using Pelsara.Galaga.Notifications;
using Pelsara.Galaga.Warping;
using Pelsara.Framework.Time;
using Pelsara.Implementation.Ads;
using Pelsara.Implementation.GameAnalytic;
using Pelsara.Implementation.Social;
using Pelsara.Implementation.InAppPurchases;
using Pelsara.Implementation.GameActivities;
using Pelsara.Implementation.UserAcquisition.AppFlyerSDK;
using Pelsara.SharePlugin;

namespace Pelsara.Galaga.Gameplay
{
    public class ServiceReporter : BaseServiceReporter
    {
        /// <summary>
        /// Scene components assigned in the inspector and registered as they are.
        /// </summary>
        [SerializeField]
        private TimeScaleController timeScaleController;
        [SerializeField]
        private InputController inputController;
        [SerializeField]
        private FieldController fieldController;
        [SerializeField]
        private CameraController cameraController;
        [SerializeField]
        private ConfigService configService;
        [SerializeField]
        private AudioManager audioManager;
        [SerializeField]
        private GameDataController gameDataController;
        [SerializeField]
        private GameplayController gameplayController;
        [SerializeField]
        private BackgroundController backgroundController;
        [SerializeField]
        private MessageDisplayController messageDisplayController;
        [SerializeField]
        private LocalizationService localizationService;
        [SerializeField]
        private AchievementsController achievementsController;
        [SerializeField]
        private ScoreController scoreController;
        [SerializeField]
        private MissionService missionService;
        
        /// <summary>
        /// Some services are registered under an interface or base type, such as
        /// ITimeScaleController, IAudioService and ILocalizationService. Callers must ask for that
        /// key rather than the concrete class, and RemoveServices removes them by the same key.
        /// </summary>
        protected override void RegisterServices(ServiceLocator locator)
        {
            ServiceLocator.Instance.Register<ApplicationServices, ApplicationServices>();
            ServiceLocator.Instance.RegisterInstance(configService);
            ServiceLocator.Instance.RegisterInstance<ITimeScaleController>(timeScaleController);
            ServiceLocator.Instance.RegisterInstance(inputController);
            ServiceLocator.Instance.RegisterInstance(fieldController);
            ServiceLocator.Instance.RegisterInstance(cameraController);
            ServiceLocator.Instance.RegisterInstance<IAudioService>(audioManager);
            ServiceLocator.Instance.RegisterInstance(gameDataController);
            ServiceLocator.Instance.RegisterInstance(gameplayController);
            ServiceLocator.Instance.RegisterInstance(messageDisplayController);
            ServiceLocator.Instance.RegisterInstance(backgroundController);
            ServiceLocator.Instance.RegisterInstance(achievementsController);
            ServiceLocator.Instance.RegisterInstance(scoreController);
            ServiceLocator.Instance.RegisterInstance(missionService);
            ServiceLocator.Instance.RegisterInstance<ILocalizationService>(localizationService);
            // The state machine registered here is the one Start later fetches and runs.
            ServiceLocator.Instance.RegisterInstance(new GameStateMachine());
            ServiceLocator.Instance.RegisterInstance<IFacebookService>(new GalagaFacebookService());
            ServiceLocator.Instance.RegisterInstance<IPlayerSaveDataService>(new PlayerSaveDataPlayerPrefsService());
            ServiceLocator.Instance.RegisterInstance<NotificationController>(new GalagaNotificationController());
            // These types are given to the locator by type, unlike the ready-made objects passed
            // to RegisterInstance above.
            ServiceLocator.Instance.Register<InGameCoinsController, InGameCoinsController>();
            ServiceLocator.Instance.Register<InGameWarpCapsulesController, InGameWarpCapsulesController>();
            ServiceLocator.Instance.Register<StageEventBusService, StageEventBusService>();
            // AbilityUpgradeFactory reads config and save data in its constructor, so it needs
            // ConfigService and IPlayerSaveDataService in the locator when it is built; both are
            // registered above.
            ServiceLocator.Instance.Register<AbilityUpgradeFactory, AbilityUpgradeFactory>();
            ServiceLocator.Instance.Register<FreeRewardChestService, FreeRewardChestService>();
            ServiceLocator.Instance.Register<WarpSectorService, WarpSectorService>();

            // Platform providers are added after all the core services above.
            RegisterPlatformSpecificServices();
        }

        /// <summary>
        /// Needs the GameStateMachine from RegisterServices to be in the locator. The machine is
        /// started before the initialization transition is requested.
        /// </summary>
        void Start()
        {
            var gameStateMachine = ServiceLocator.Instance.GetService<GameStateMachine>();

            gameStateMachine.Start();
            
            gameStateMachine.DoTransition<InitializeGameTransition>();
        }

        /// <summary>
        /// Registers the mobile implementations of the attribution, rewarded video, in-app
        /// purchase, sharing and activity providers under their base types, then the analytics and
        /// interstitial ad objects.
        /// </summary>
        private void RegisterPlatformSpecificServices()
        {
            ServiceLocator.Instance.RegisterInstance<AppFlyerProvider>(new AppFlyerAndroid());
            ServiceLocator.Instance.RegisterInstance<RewardedVideoAdProvider>(new SupersonicRewardedVideoAdProvider());
            ServiceLocator.Instance.RegisterInstance<InAppPurchaseController>(new InAppPurchaseIosAndroidController());
            ServiceLocator.Instance.RegisterInstance<ISharePlugin>(new AndroidSharePlugin());
            ServiceLocator.Instance.RegisterInstance<GameActivitiesProvider>(new GooglePlayActivitiesProvider());
            // One analytics object is registered under three keys, the base type, the DeltaDna
            // type and its own type, so callers asking for any of them share one instance. It needs the
            // in-app purchases, and comes before the ad provider, whose constructor first loads the
            // save data, so that it hears of a new player.
            var deltaDnaGameAnalytic = new GalagaDeltaDnaGameAnalytic();
            ServiceLocator.Instance.RegisterInstance<GameAnalytic>(deltaDnaGameAnalytic);
            ServiceLocator.Instance.RegisterInstance<DeltaDnaGameAnalytic>(deltaDnaGameAnalytic);
            ServiceLocator.Instance.RegisterInstance(deltaDnaGameAnalytic);
            // The interstitial ad provider goes under both its base type and its own type, so both
            // keys share one instance; RemoveServices removes both.
            var galagaChartboostAdProvider = new GalagaChartboostAdProvider();
            ServiceLocator.Instance.RegisterInstance<InterstitialAdProvider>(galagaChartboostAdProvider);
            ServiceLocator.Instance.RegisterInstance(galagaChartboostAdProvider);
        }

        /// <summary>
        /// Each key used at registration is removed one by one. The analytics object and the ad
        /// provider were registered under several keys, so each of those keys appears here
        /// separately.
        /// </summary>
        protected override void RemoveServices(ServiceLocator locator)
        {
            ServiceLocator.Instance.Remove<ApplicationServices>();
            ServiceLocator.Instance.Remove<ConfigService>();
            ServiceLocator.Instance.Remove<ITimeScaleController>();
            ServiceLocator.Instance.Remove<InputController>();
            ServiceLocator.Instance.Remove<FieldController>();
            ServiceLocator.Instance.Remove<CameraController>();
            ServiceLocator.Instance.Remove<IAudioService>();
            ServiceLocator.Instance.Remove<GameDataController>();
            ServiceLocator.Instance.Remove<GameplayController>();
            ServiceLocator.Instance.Remove<MessageDisplayController>();
            ServiceLocator.Instance.Remove<BackgroundController>();
            ServiceLocator.Instance.Remove<RewardedVideoAdProvider>();
            ServiceLocator.Instance.Remove<NotificationController>();
            ServiceLocator.Instance.Remove<ILocalizationService>();
            ServiceLocator.Instance.Remove<IFacebookService>();
            ServiceLocator.Instance.Remove<IPlayerSaveDataService>();
            ServiceLocator.Instance.Remove<ScoreController>();
            ServiceLocator.Instance.Remove<InGameCoinsController>();
            ServiceLocator.Instance.Remove<InGameWarpCapsulesController>();
            ServiceLocator.Instance.Remove<StageEventBusService>();
            ServiceLocator.Instance.Remove<AbilityUpgradeFactory>();
            ServiceLocator.Instance.Remove<FreeRewardChestService>();
            ServiceLocator.Instance.Remove<WarpSectorService>();
            ServiceLocator.Instance.Remove<GameAnalytic>();
            ServiceLocator.Instance.Remove<DeltaDnaGameAnalytic>();
            ServiceLocator.Instance.Remove<GalagaDeltaDnaGameAnalytic>();
            ServiceLocator.Instance.Remove<GameActivitiesProvider>();
            ServiceLocator.Instance.Remove<InterstitialAdProvider>();
            ServiceLocator.Instance.Remove<GalagaChartboostAdProvider>();
            ServiceLocator.Instance.Remove<AchievementsController>();
            ServiceLocator.Instance.Remove<MissionService>();
            ServiceLocator.Instance.Remove<AppFlyerProvider>();
            ServiceLocator.Instance.Remove<InAppPurchaseController>();
            ServiceLocator.Instance.Remove<ISharePlugin>();
        }
    }
}
