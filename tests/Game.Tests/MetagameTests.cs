/*
 * Checks the metagame built on the player profile: warp sectors opened with capsules, a daily kill
 * mission, random mission choice and the starter pack purchase. The constructor resets
 * StandIn.Engine, points saves at a new temporary folder and registers a ConfigService and a
 * PlayerSaveDataPlayerPrefsService in the ServiceLocator, so each test starts with no saved
 * profile and a known config. Tests read the profile through SaveData, where the reload flag makes
 * a new service instance read back what was persisted rather than asking the registered one.
 */
using Host;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Data.Missions;
using Pelsara.Galaga.Data.Product;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Metagame.Missions;
using Pelsara.Galaga.Warping;
using Pelsara.Implementation.InAppPurchases;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The Engine collection makes xUnit run these tests one at a time with the other classes in
    /// it, since StandIn.Engine and the ServiceLocator are shared static state.
    /// </summary>
    [Collection("Engine")]
    public class MetagameTests
    {
        /// <summary>
        /// Shared by the product config and the purchase test, so the list handed to the purchase
        /// callback can be compared with exactly what the starter pack was configured to grant.
        /// </summary>
        private static readonly GachaItemType[] StarterPackItems = { GachaItemType.WelcomePackCoins, GachaItemType.ExtraShip2 };

        public MetagameTests()
        {
            StandIn.Engine.Reset();
            StandIn.Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Clears services registered by an earlier test, so GetService finds only the ones
            // registered below.
            ServiceLocator.Instance.RemoveAll();

            var killMission = Wire.Set(ScriptableObject.CreateInstance<KillMissionConfig>(), "missionID", "kill");
            // The mission counts Butterfly kills and is complete at 2.
            Wire.Set(killMission, "missionDataConfig", Wire.Set(Wire.Set(new KillMissionDataConfig(), "enemyType", Enemy.Type.Butterfly), "amountToKill", 2));
            var products = new List<ProductConfig>
            {
                Wire.Set(Wire.Set(new ProductConfig(), "productID", Products.NonConsumables.coin_doubler), "gachaItems", new List<GachaItemType> { GachaItemType.CoinDoubler }),
                Wire.Set(Wire.Set(new ProductConfig(), "productID", Products.NonConsumables.starter_pack), "gachaItems", StarterPackItems.ToList()),
            };
            var config = ScriptableObject.CreateInstance<Config>();
            // Three sectors needing 0, 2 and 6 capsules; the new-profile test expects one saved
            // sector per value.
            Wire.Set(config, "warpSectorsConfig", Wire.Set(ScriptableObject.CreateInstance<WarpSectorsConfig>(), "warpCapsulesRequiredToWarp", new[] { 0, 2, 6 }));
            Wire.Set(config, "missionsConfig", Wire.Set(ScriptableObject.CreateInstance<MissionsConfig>(), "missionConfigs", new List<GenericMissionConfig> { killMission }));
            Wire.Set(config, "productsConfig", Wire.Set(ScriptableObject.CreateInstance<ProductsConfig>(), "productConfigs", products));
            // The starter pack test expects exactly this amount in a new profile's coins.
            Wire.Set(config, "welcomePackCoinAmount", 500);
            var configService = new GameObject().AddComponent<ConfigService>();
            Wire.Set(configService, "config", config);
            ServiceLocator.Instance.RegisterInstance(configService);
            // A new profile's sectors come from the config registered above, as the first test
            // checks, so the config service is registered first.
            ServiceLocator.Instance.RegisterInstance<IPlayerSaveDataService>(new PlayerSaveDataPlayerPrefsService());
        }

        private static PlayerSaveData SaveData(bool reload = false)
        {
            var service = reload ? new PlayerSaveDataPlayerPrefsService() : ServiceLocator.Instance.GetService<IPlayerSaveDataService>();
            return service.GetPlayerSaveData();
        }

        [Fact]
        public void NewProfileHasOneWarpSectorPerConfiguredSectorWithTheFirstOpen()
        {
            // Sector 0 needs no capsules and starts Open while the rest start Locked; the reloaded
            // count shows the sectors were also saved.
            Assert.Equal(new[] { WarpSector.State.Open, WarpSector.State.Locked, WarpSector.State.Locked }, SaveData().WarpSectorsData.Select(s => s.State));
            Assert.Equal(3, SaveData(reload: true).WarpSectorsData.Count);
        }

        [Fact]
        public void OpeningASectorNeedsItBuyableAndItsCapsulesThenSpendsThemAndSaves()
        {
            var warpSectorService = new WarpSectorService();
            // 7 capsules: opening sector 1 costs 2, leaving 5, which is below sector 2's 6.
            SaveData().WarpCapsules.AddAmount(7);

            warpSectorService.UnlockSectorsUpTo(1);
            // Only sectors up to 1 are unlocked, so sector 2 cannot be opened yet even with
            // capsules to spare.
            Assert.False(warpSectorService.OpenWarpSector(2));
            Assert.True(warpSectorService.OpenWarpSector(1));
            Assert.True(warpSectorService.CanWarpToSector(1));

            warpSectorService.UnlockSectorsUpTo(2);
            // Sector 2 is now buyable but 5 < 6 capsules, so the open fails and it stays Buyable.
            Assert.False(warpSectorService.OpenWarpSector(2));
            Assert.Equal(WarpSector.State.Buyable, warpSectorService.GetWarpSector(2).SectorState);
            Assert.Equal(6, warpSectorService.GetWarpSector(2).WarpCapsulesRequiredToWarp);

            var reloaded = SaveData(reload: true);
            // Only the successful open spent capsules: 7 - 2 = 5 on disk, with sectors 0 and 1
            // Open.
            Assert.Equal(5, reloaded.WarpCapsules.Amount);
            Assert.Equal(new[] { WarpSector.State.Open, WarpSector.State.Open, WarpSector.State.Buyable }, reloaded.WarpSectorsData.Select(s => s.State));
        }

        [Fact]
        public void MissionServiceAssignsAKillMissionThatCompletesOnceOnKillsOfItsEnemyType()
        {
            var gameplayObject = new GameObject();
            gameplayObject.SetActive(false);
            var gameplayController = gameplayObject.AddComponent<GameplayController>();
            ServiceLocator.Instance.RegisterInstance(gameplayController);
            var missionService = new GameObject().AddComponent<MissionService>();
            // Creating the MissionService assigns the only configured mission and saves its ID at
            // once, as the reload shows.
            var mission = missionService.GetCurrentMission();
            Assert.Equal("kill", mission.GetID());
            Assert.Equal("kill", SaveData(reload: true).MissionData.MissionID);

            int completions = 0;
            mission.OnObjectiveCompletedEvent += m => completions++;
            // The private event field on the EnemyManager is read by reflection, and invoking its
            // delegate directly simulates kills; if nothing has subscribed the field is null and
            // the ?. skips the call.
            var destroyedEvent = typeof(EnemyManager).GetField("EnemyDestroyedByPlayerEvent", BindingFlags.Instance | BindingFlags.NonPublic);
            // One Bee, which must not count, then three Butterflies: the third comes after the
            // goal of 2 is met and must neither raise progress past 2 nor fire completion again.
            foreach (var type in new[] { Enemy.Type.Bee, Enemy.Type.Butterfly, Enemy.Type.Butterfly, Enemy.Type.Butterfly })
            {
                var enemyObject = new GameObject();
                enemyObject.SetActive(false);
                var enemyShip = Wire.Set(enemyObject.AddComponent<EnemyShip>(), "type", type);
                ((Delegate)destroyedEvent.GetValue(gameplayController.EnemyManager))?.DynamicInvoke(enemyShip);
            }

            Assert.True(mission.IsCompleted());
            Assert.Equal(2, mission.GetProgressAmount());
            Assert.Equal(1, completions);
        }

        [Fact]
        public void RandomMissionAvoidsTheExcludedOne()
        {
            var missions = new List<GenericMissionConfig>
            {
                Wire.Set(ScriptableObject.CreateInstance<KillMissionConfig>(), "missionID", "a"),
                Wire.Set(ScriptableObject.CreateInstance<RescueFriendMissionConfig>(), "missionID", "b"),
            };
            var missionsConfig = Wire.Set(ScriptableObject.CreateInstance<MissionsConfig>(), "missionConfigs", missions);

            // With "a" excluded only "b" is left, so all 20 draws must return "b"; repeating the
            // draw makes a choice that ignored the exclusion very unlikely to pass.
            Assert.All(Enumerable.Range(0, 20), i => Assert.Equal("b", missionsConfig.GetRandomMissionID("a", 60)));
            // "b" was created as a RescueFriendMissionConfig, so its mission type comes from the
            // config class, not from the ID.
            Assert.Equal(Mission.Type.RescueFriend, missionsConfig.GetMissionConfig("b").GetMissionType());
        }

        [Fact]
        public void StarterPackGrantsCoinsAndShipAndHandsOnItsGachaItems()
        {
            List<GachaItemType> shown = null;
            var inAppPurchaseController = new InAppPurchaseIosAndroidController();
            // The callback only records the gacha items the purchase hands on.
            inAppPurchaseController.MakeLocalPurchase(Products.NonConsumables.starter_pack, items => shown = items);

            Assert.Equal(StarterPackItems, shown);
            var reloaded = SaveData(reload: true);
            // 500 comes from welcomePackCoinAmount through the WelcomePackCoins item; ExtraShip2
            // marks extra_ship_02 as owned, and the pack itself is recorded as bought too.
            Assert.Equal(500, reloaded.Coins.Amount);
            Assert.True(reloaded.InAppPurchases[Products.NonConsumables.extra_ship_02]);
            Assert.True(reloaded.InAppPurchases[Products.NonConsumables.starter_pack]);
        }
    }
}
