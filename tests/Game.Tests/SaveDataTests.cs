/*
 * Checks that PlayerSaveDataPlayerPrefsService persists a profile across service instances: one
 * service changes and saves it, a new one loads it from the same folder. FreshProfile resets the
 * engine, picks a new temporary folder and registers a three-sector config, so each test starts
 * without a saved profile. OnNewPlayerDataCreatedEvent tells a loaded profile from a newly created
 * one.
 */
using Host;
using System.IO;
using System.Reflection;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Warping;
using Pelsara.Implementation.InAppPurchases;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class SaveDataTests
    {
        /// <summary>A fresh profile folder and the config a new profile reads.</summary>
        private static void FreshProfile()
        {
            StandIn.Engine.Reset();
            StandIn.Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            ServiceLocator.Instance.RemoveAll();
            var config = Wire.Set(ScriptableObject.CreateInstance<Config>(), "warpSectorsConfig", Wire.Set(ScriptableObject.CreateInstance<WarpSectorsConfig>(), "warpCapsulesRequiredToWarp", new[] { 0, 2, 5 }));
            ServiceLocator.Instance.RegisterInstance(Wire.Set(new GameObject().AddComponent<ConfigService>(), "config", config));
        }

        [Fact]
        public void ProfileSavedByOneServiceIsReadBackWholeByANewOne()
        {
            FreshProfile();
            var saving = new PlayerSaveDataPlayerPrefsService();
            // The edits span currencies, the purchase dictionary and a nested upgrade slot, so a
            // partial save would show in one of the asserts below.
            PlayerSaveData saved = saving.GetPlayerSaveData();
            saved.Coins.AddAmount(1234);
            saved.WarpCapsules.AddAmount(7);
            saved.InAppPurchases[Products.NonConsumables.coin_doubler] = true;
            saved.GetShipUpgradeData(PlayerShipType.Starblade).UpgradeSlots[2].Level = 3;
            saving.Save();

            var loading = new PlayerSaveDataPlayerPrefsService();
            bool createdNew = false;
            // Subscribed before the first GetPlayerSaveData, since that call decides whether a
            // profile is loaded or created.
            loading.OnNewPlayerDataCreatedEvent += () => createdNew = true;
            PlayerSaveData loaded = loading.GetPlayerSaveData();

            Assert.False(createdNew);
            Assert.Equal(1234, loaded.Coins.Amount);
            Assert.Equal(7, loaded.WarpCapsules.Amount);
            Assert.True(loaded.InAppPurchases[Products.NonConsumables.coin_doubler]);
            Assert.Equal(3, loaded.GetShipUpgradeData(PlayerShipType.Starblade).UpgradeSlots[2].Level);
        }

        [Fact]
        public void ProfileOfAnOlderVersionIsReplacedAsNewPlayerData()
        {
            FreshProfile();
            var saving = new PlayerSaveDataPlayerPrefsService();
            // Wire.Set returns the profile it was given, so the coins go to the same profile that
            // was stamped with the older version before it is saved.
            Wire.Set(saving.GetPlayerSaveData(), "versionNumber", "0.0.0.15").Coins.AddAmount(1234);
            saving.Save();

            var loading = new PlayerSaveDataPlayerPrefsService();
            bool createdNew = false;
            loading.OnNewPlayerDataCreatedEvent += () => createdNew = true;

            // The older profile is dropped: its 1234 coins are gone and the new-data event fires.
            Assert.Equal(0, loading.GetPlayerSaveData().Coins.Amount);
            Assert.True(createdNew);
        }
    }
}
