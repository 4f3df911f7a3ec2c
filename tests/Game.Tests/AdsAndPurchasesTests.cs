using Host;
using System.IO;
using System.Reflection;
using ChartboostSDK;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Galaga;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.UI;
using Pelsara.Galaga.UI.Screens;
using Pelsara.Galaga.Warping;
using Pelsara.Implementation.Achievements;
using Pelsara.Implementation.Ads;
using Pelsara.Implementation.InAppPurchases;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Being in the Engine collection, xUnit runs these tests one at a time alongside the host
    /// tests. This matters because the engine and the service locator are shared globals that each
    /// constructor resets.
    /// </summary>
    [Collection("Engine")]
    public class AdsAndPurchasesTests
    {
        private readonly PlayerSaveData saveData;

        public AdsAndPurchasesTests()
        {
            StandIn.Engine.Reset();
            // Each test gets a new random folder, so nothing saved under the persistent data path
            // by one test is found by the next.
            StandIn.Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            ServiceLocator.Instance.RemoveAll();

            var config = ScriptableObject.CreateInstance<Config>();
            // Wire.Set returns the object it fills, so calls can nest. Here the warp sectors
            // config, with a one-element array {0}, is built and stored in config in one line.
            Wire.Set(config, "warpSectorsConfig", Wire.Set(ScriptableObject.CreateInstance<WarpSectorsConfig>(), "warpCapsulesRequiredToWarp", new[] { 0 }));
            ServiceLocator.Instance.RegisterInstance(Wire.Set(new GameObject().AddComponent<ConfigService>(), "config", config));
            ServiceLocator.Instance.RegisterInstance<IPlayerSaveDataService>(new PlayerSaveDataPlayerPrefsService());
            ServiceLocator.Instance.RegisterInstance<InAppPurchaseController>(new InAppPurchaseIosAndroidController());
            // The tests change this object's score and purchases and expect the providers to see
            // those changes, so it must be the instance the service hands out.
            saveData = ServiceLocator.Instance.GetService<IPlayerSaveDataService>().GetPlayerSaveData();
        }

        /// <summary>
        /// The object is parented without keeping its world position, so it takes the parent's
        /// space. The added component is returned.
        /// </summary>
        private static T Add<T>(string name, Transform parent) where T : Component
        {
            var gameObject = new GameObject(name);
            gameObject.transform.SetParent(parent, false);
            return gameObject.AddComponent<T>();
        }

        [Fact]
        public void InterstitialNeedsBestScoreGamesPlayedCountdownNoPurchaseAndACachedAd()
        {
            // Inactive, so Awake (which needs the gameplay scene) does not run; the data loads lazily.
            var achievementsObject = new GameObject("Achievements");
            achievementsObject.SetActive(false);
            var achievements = achievementsObject.AddComponent<AchievementsController>();
            ServiceLocator.Instance.RegisterInstance(achievements);
            // With four games started, a score of 5001 and the show time reset, no interstitial
            // may show yet. A fifth game makes the count enough.
            for (int i = 0; i < 4; i++)
            {
                achievements.AchievementData.NewGameplayStarted();
            }
            saveData.PlayerUserData.Score = 5001;
            var provider = new GalagaChartboostAdProvider();
            provider.ResetAdShowTime();

            Assert.False(provider.CanDisplayInterstitial());
            achievements.AchievementData.NewGameplayStarted();
            // 5000 fails while 5001 passes, so the best score must be above 5000.
            saveData.PlayerUserData.Score = 5000;
            Assert.False(provider.CanDisplayInterstitial());
            saveData.PlayerUserData.Score = 5001;
            // Each non-consumable purchase alone blocks the ad, and each is cleared again before
            // the next is tried.
            foreach (var product in new[] { Products.NonConsumables.coin_doubler, Products.NonConsumables.extra_ship_01, Products.NonConsumables.extra_ship_02, Products.NonConsumables.extra_ship_03, Products.NonConsumables.starter_pack })
            {
                saveData.InAppPurchases[product] = true;
                Assert.False(provider.CanDisplayInterstitial());
                saveData.InAppPurchases[product] = false;
            }

            // With every condition met, moving to the settings screen shows exactly one
            // interstitial.
            provider.OnTransiteToSettingsScreen();
            Assert.Single(Chartboost.ShownInterstitials);

            // After a show the countdown restarts at 3 to 5 checks, and the last of them is the first to pass.
            int countdown = PlayerPrefs.GetInt("CHARTBOOST_INTERSTITIAL_COUNT");
            Assert.InRange(countdown, 3, 5);
            // The count includes the passing call and is capped at 6. For example, a countdown of
            // 4 gives three failing calls and a passing fourth, so checks ends at 4.
            int checks = 1;
            while (!provider.CanDisplayInterstitial() && checks < 6)
            {
                checks++;
            }
            Assert.Equal(countdown, checks);

            // With auto-cache off, the shown ad leaves none cached.
            Chartboost.setAutoCacheAds(false);
            provider.ShowInterstitial();
            // The show time is reset again, so only the empty cache can block. Caching an ad by
            // hand makes the check pass.
            provider.ResetAdShowTime();
            Assert.False(provider.CanDisplayInterstitial());
            Chartboost.cacheInterstitial(CBLocation.Default);
            Assert.True(provider.CanDisplayInterstitial());
        }

        [Fact]
        public void UnpaidPurchaseShowsTheFailurePopupAndGrantsNothing()
        {
            CoinDoublerShopScreen shop = null;
            OverlayPopupScreen popup = null;
            // This callback builds the scene when LoadScene is called. shop and popup are captured
            // for the assertions that follow.
            StandIn.Engine.RegisterScene("UI", () =>
            {
                var localization = new GameObject("Localization").AddComponent<LocalizationService>();
                // A two-row CSV supplies the popup titles. The failure title is the text checked
                // below.
                Wire.Set(localization, "localizationFile", new TextAsset("key,english\nOverlayPopupTitleWait,Please wait\nOverlayPopupTitleBuyFailed,Purchase failed"));
                ServiceLocator.Instance.RegisterInstance<ILocalizationService>(localization);

                var root = new GameObject("UI").transform;
                Add<UIBaseScreen>("Menu", root);
                shop = Add<CoinDoublerShopScreen>("CoinDoublerShop", root);
                Wire.Set(shop, "menuButton", Add<Button>("MenuButton", shop.transform));
                var buyButton = Add<InAppPurchaseButton>("BuyButton", shop.transform);
                Wire.Set(buyButton, "button", buyButton.gameObject.AddComponent<Button>());
                Wire.Set(shop, "coinDoublerButton", buyButton);
                popup = Add<OverlayPopupScreen>("OverlayPopupScreen", root);
                Wire.Set(popup, "titleText", Add<Text>("Title", popup.transform));
                Wire.Set(popup, "descriptionText", Add<Text>("Description", popup.transform));
                Wire.Set(popup, "button", Add<Button>("Button", popup.transform));
                // UIManager is added to the root only after every screen and its children are in
                // place.
                root.gameObject.AddComponent<UIManager>();
            });
            StandIn.Engine.LoadScene("UI");
            // One tick of the engine runs before the button is pressed.
            StandIn.Engine.Tick(0.1f);

            // Passing true also finds the button if it is inactive. Invoking its click starts the
            // coin doubler purchase, which must fail here.
            shop.GetComponentInChildren<InAppPurchaseButton>(true).GetButton().onClick.Invoke();

            Assert.True(popup.gameObject.activeSelf);
            // The first Text under the popup is Title, because it was created before Description.
            Assert.Equal("Purchase failed", popup.GetComponentsInChildren<Text>()[0].text);
            popup.GetComponentInChildren<Button>().onClick.Invoke();
            Assert.False(popup.gameObject.activeSelf);
            Assert.False(ServiceLocator.Instance.GetService<InAppPurchaseController>().HasInAppPurchase(Products.NonConsumables.coin_doubler));
            // A new service reads the stored data back, so these checks cover what was saved and
            // not only what is in memory.
            var reloaded = new PlayerSaveDataPlayerPrefsService().GetPlayerSaveData();
            Assert.False(reloaded.InAppPurchases[Products.NonConsumables.coin_doubler]);
            Assert.Equal(0, reloaded.Coins.Amount);
        }

        [Fact]
        public void RewardedVideoIsOfferedOnceAnnouncedAndHandsTheRewardToTheCaller()
        {
            ServiceLocator.Instance.Register<ApplicationServices, ApplicationServices>();
            // A release build too turns on the client-side reward callback that the reward comes through.
            Debug.isDebugBuild = false;
            var provider = new SupersonicRewardedVideoAdProvider();
            // The flag is restored at once, so the rest of the test sees a debug build again.
            Debug.isDebugBuild = true;
            Assert.True(SupersonicConfig.Instance.ClientSideCallbacks);
            // No video is offered until one engine tick of 1/60 s has passed; after that, one is.
            Assert.False(provider.CanDisplayRewardedVideo());
            StandIn.Engine.Tick(1 / 60f);
            Assert.True(provider.CanDisplayRewardedVideo());

            bool? earned = null;
            provider.ShowRewardedVideo(reward => earned = reward);
            // The callback has already run with true by the time ShowRewardedVideo returns.
            Assert.True(earned);

            // Pausing the application must also pause the Supersonic agent.
            StandIn.Engine.ApplicationPause(true);
            Assert.True(Supersonic.Agent.IsPaused);
        }
    }
}
