/*
 * Adds game-specific gating to the Chartboost interstitial and picks app credentials by bundle
 * identifier. An ad gets through only when the player has a saved score above 5000, has played at
 * least five games, has run down a persisted countdown and owns none of five listed purchases. The
 * countdown lives in PlayerPrefs: every eligibility check decrements it, each show rerolls it, and
 * ResetAdShowTime drops it below zero so the next check passes that gate.
 */
namespace Pelsara.Implementation.Ads
{
    using ChartboostSDK;
    using Framework.Core.ServiceLocator;
    using Galaga;
    using Galaga.Gameplay.PlayerData;
    using Galaga.Gameplay.Score;
    using Galaga.UI;
    using InAppPurchases;
    using static Pelsara.Implementation.InAppPurchases.Products;
    using UnityEngine;
    using Achievements;

    public class GalagaChartboostAdProvider : ChartboostAdProvider
    {
        private ServiceReference<IPlayerSaveDataService> playerSaveDataService;
        private ServiceReference<Galaga.StateMachine.Game.GameStateMachine> gameStateMachineService;
        private ServiceReference<UIManager> uiManagerService;
        private ServiceReference<ScoreController> scoreControllerService;
        private ServiceReference<InAppPurchaseController> inAppPurchaseController;

        private ServiceReference<AchievementsController> achievementsController;

        /// <summary>
        /// Fetched once in the constructor and kept; CanDisplayInterstitial reads this field rather
        /// than fetching the data again.
        /// </summary>
        private PlayerSaveData userData;

        private const string PELSARA_BUNDLE_ID = "com.valvovo.galagawars";
        private const string INTERSTITIAL_PLAYER_PREFS_KEY = "CHARTBOOST_INTERSTITIAL_COUNT";
        private const int MINIMUM_SCORE_FOR_SHOWING_INTERSTITIAL = 5000;
        private const int MINIMUM_CHANCE_OF_INTERSTITIAL = 3;
        private const int MAXIMUM_CHANCE_OF_INTERSTITIAL = 6;

        private const string APP_ID = "YOUR_CHARTBOOST_APP_ID";
        private const string APP_SIGNATURE = "YOUR_CHARTBOOST_APP_SIGNATURE";

        private const string PELSARA_APP_ID = "YOUR_CHARTBOOST_STUDIO_APP_ID";
        private const string PELSARA_APP_SIGNATURE = "YOUR_CHARTBOOST_STUDIO_APP_SIGNATURE";

        /// <summary>
        /// Unity's integer Random.Range excludes its upper bound, so a fresh countdown is 3, 4 or
        /// 5. While the key is absent, each read returns a new random default without storing it,
        /// and the first decrement stores that default minus one.
        /// </summary>
        private int interstitialCount
        {
            get { return PlayerPrefs.GetInt(INTERSTITIAL_PLAYER_PREFS_KEY, Random.Range(MINIMUM_CHANCE_OF_INTERSTITIAL, MAXIMUM_CHANCE_OF_INTERSTITIAL)); }
            set { PlayerPrefs.SetInt(INTERSTITIAL_PLAYER_PREFS_KEY, value); }
        }

        public GalagaChartboostAdProvider()
        {
            this.userData = this.playerSaveDataService.Reference.GetPlayerSaveData();
            this.Initialize();
        }

        public override void Initialize()
        {
            if (string.Equals(Application.bundleIdentifier, PELSARA_BUNDLE_ID))
            {
                Chartboost.CreateWithAppId(PELSARA_APP_ID, PELSARA_APP_SIGNATURE);
            }
            else
            {
                Chartboost.CreateWithAppId(APP_ID, APP_SIGNATURE);
            }

            // Base Initialize then caches an ad, enables auto-caching and hooks the close
            // callback.
            base.Initialize();
        }

        public void OnTransiteToSettingsScreen()
        {
            if (this.CanDisplayInterstitial())
            {
                this.ShowInterstitial();
            }
        }

        public override void ShowInterstitial()
        {
            base.ShowInterstitial();
            // Rerolls after each show. With 4, the next three checks fail and the fourth brings
            // the count to 0 and passes this gate.
            this.interstitialCount = Random.Range(MINIMUM_CHANCE_OF_INTERSTITIAL, MAXIMUM_CHANCE_OF_INTERSTITIAL);
        }

        public override void ResetAdShowTime()
        {
            this.interstitialCount = -1;
        }

        public override bool CanDisplayInterstitial()
        {
            // The decrement comes before every other gate, so checks that fail on score, games
            // played or purchases still advance the countdown.
            this.interstitialCount--;

            if (this.userData == null)
            {
                return false;
            }

            if (this.userData.PlayerUserData == null)
            {
                return false;
            }

            // A score of exactly 5000 still fails, because it must exceed the threshold.
            if (this.userData.PlayerUserData.Score <= MINIMUM_SCORE_FOR_SHOWING_INTERSTITIAL)
            {
                return false;
            }

            if (this.achievementsController.Reference.AchievementData.GamesPlayed < 5)
            {
                return false;
            }

            if (this.interstitialCount > 0)
            {
                return false;
            }

            if (
                    this.inAppPurchaseController.Reference.HasInAppPurchase(NonConsumables.coin_doubler) ||
                    this.inAppPurchaseController.Reference.HasInAppPurchase(NonConsumables.extra_ship_01) ||
                    this.inAppPurchaseController.Reference.HasInAppPurchase(NonConsumables.extra_ship_02) ||
                    this.inAppPurchaseController.Reference.HasInAppPurchase(NonConsumables.extra_ship_03) ||
                    this.inAppPurchaseController.Reference.HasInAppPurchase(NonConsumables.starter_pack)
                )
            {
                return false;
            }

            // Once every gate above has passed, the result depends only on a cached ad being
            // available.
            return base.CanDisplayInterstitial();
        }
    }
}
