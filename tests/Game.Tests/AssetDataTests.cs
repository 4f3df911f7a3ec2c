/*
 * Checks that the JSON and CSV data in the assets folder load through Assets and agree with the
 * game's enums and with each other. The constructor resets StandIn.Engine, points persistent data
 * at a fresh temporary folder and registers named prefabs (one per enemy type, player ship type
 * and gacha visual, plus two fixed names) and a blank clip and sprite, so that names in the
 * configs can resolve while they load. The first test loads every balance file, requires the
 * folder to hold exactly the expected JSON files, gathers the localization keys the configs name
 * and looks each one up in English and Dutch. The second test follows the tables'
 * cross-references: stages to waves to events, and boss rows to sequences to bursts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Pelsara.Framework.Localization;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Data.Missions;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Stage;
using Pelsara.Implementation.InAppPurchases;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The asset data under assets/, read through the host's loader, holds what the game looks up.</summary>
    [Collection("Engine")]
    public class AssetDataTests
    {
        /// <summary>
        /// Maps each top-level balance file to the type Assets.Load reads it into. The first test
        /// also uses these keys, together with the Config sub-files, as the exact list of JSON
        /// files the folder may hold.
        /// </summary>
        private static readonly Dictionary<string, Type> Files = new Dictionary<string, Type>
        {
            { "Config.json", typeof(Config) }, { "EnemyBalance.json", typeof(EnemyBalance) }, { "StagesBalance.json", typeof(StagesBalance) },
            { "WavesBalance.json", typeof(WavesBalance) }, { "WaveEventBalance.json", typeof(WaveEventBalance) },
            { "GridProgressionBalance.json", typeof(GridProgressionBalance) }, { "TransformationBalance.json", typeof(TransformationBalance) },
            { "BossBalance.json", typeof(BossBalance) }, { "BurstSequenceBalance.json", typeof(BurstSequenceBalance) },
            { "BurstBalance.json", typeof(BurstBalance) }, { "PickupsProgressionBalance.json", typeof(PickupsProgressionBalance) },
            { "AchievementsBalance.json", typeof(AchievementsBalance) },
        };

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own Assets
        /// with only the registrations made in the constructor.
        /// </summary>
        private readonly Assets assets = new Assets();

        /// <summary>
        /// Runs before every test in this class.
        /// </summary>
        public AssetDataTests()
        {
            // Clears what earlier tests left on StandIn.Engine; the shared "Engine" collection
            // makes xUnit run these test classes one after another rather than in parallel.
            StandIn.Engine.Reset();
            // A random folder name under the temp path means no saved data from another run or
            // test is found here.
            StandIn.Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Builds prefab names from the enum names with a prefix, so Enemy.Type.Bee becomes
            // "Enemy_Bee"; the two fixed names are added at the end.
            foreach (string name in Enum.GetNames(typeof(Enemy.Type)).Select(n => "Enemy_" + n)
                         .Concat(Enum.GetNames(typeof(Pelsara.Galaga.Gameplay.Ship.Player.PlayerShipType)).Select(n => "PlayerShip_" + n))
                         .Concat(Enum.GetNames(typeof(GachaVisual)).Select(n => "GachaVisual_" + n))
                         .Concat(new[] { "MissionVisual", "GachaOpenParticles" }))
            {
                var prefab = new GameObject(name);
                StandIn.Engine.MarkPrefab(prefab);
                // Names starting with "Enemy_" get an EnemyShip component and every other name
                // gets a ParticleController.
                prefab.AddComponent(name.StartsWith("Enemy_") ? typeof(EnemyShip) : typeof(ParticleController));
                assets.Register(name, prefab);
            }

            // The blank clip and sprite are registered under fixed names, next to the prefabs.
            assets.Register("BlankClip", Blank.Make(typeof(AudioClip), null, "BlankClip"));
            assets.Register("BlankSprite", Blank.Make(typeof(Sprite), null, "BlankSprite"));
        }

        [Fact]
        public void EveryFileLoadsAndEveryKeyItNamesIsLocalized()
        {
            // Each file listed in Files must load into its type as a non-null object.
            foreach (KeyValuePair<string, Type> file in Files)
            {
                Assert.NotNull(assets.Load(file.Key, file.Value));
            }

            Config config = assets.Load<Config>("Config.json");
            // Each sub-config name stands for a file named "<name>.json" in the assets folder.
            string[] subConfigs = { "EnemyConfig", "StageTimeConfig", "PlayerShipsConfig", "AbilitiesConfig", "TwinShipSpawnConfig",
                "ScoreMilestoneConfig", "MissionsConfig", "WarpSectorsConfig", "ProductsConfig", "GachaItemsConfig", "FreeRewardChestConfig", "GachaSound" };
            // Both lists are sorted, so order does not matter; a JSON file that is missing, or an
            // extra one such as a stray copy, makes the lists differ and the test fail.
            Assert.Equal(Files.Keys.Concat(subConfigs.Select(s => s + ".json")).OrderBy(f => f),
                Directory.GetFiles(Assets.Folder, "*.json").Select(Path.GetFileName).OrderBy(f => f));

            // Localization keys collected from the configs; all of them are checked against the
            // CSV at the end.
            var keys = new List<string>();
            foreach (PlayerShipConfig ship in config.PlayerShipsConfig.PlayerShipConfigs)
            {
                keys.Add(ship.Name);
                // Assert.All passes as long as GetAbilityConfig does not throw for each of the
                // ship's ability types and for its general upgrade ability; the returned config is
                // discarded.
                Assert.All(ship.AbilityTypes.Append(ship.GeneralUpgradeAbility), type => config.AbilitiesConfig.GetAbilityConfig(type));
            }

            // Every special ability (and the fire rate upgrade) has its config, with names and upgrade texts.
            foreach (AbilityType type in Enum.GetValues(typeof(AbilityType)).Cast<AbilityType>().Where(type => type >= AbilityType.SAMagnet))
            {
                // The filter compares enum values by number and keeps SAMagnet and everything
                // after it, so it depends on the order in which AbilityType declares its members.
                AbilityConfig ability = config.AbilitiesConfig.GetAbilityConfig(type);
                keys.AddRange(new[] { ability.AbilityName, ability.AbilityDescription, ability.ActivationText });
                // Upgrade levels run from 1 to GetSlotAmount(); a slot amount of 3 gives levels 1,
                // 2 and 3. Each upgrade text is upper-cased before the lookup, so the CSV must
                // hold that key in upper case.
                keys.AddRange(Enumerable.Range(1, ability.GetSlotAmount()).Select(level => ability.GetSlotConfig(level).UpgradeText.ToUpper()));
            }

            // Only these three mission ids are looked up; each must have a config that carries a
            // localization key.
            keys.AddRange(new[] { "KillBees", "CollectCoins", "RescueFriends" }.Select(id => config.MissionsConfig.GetMissionConfig(id).LocalizationKey));
            keys.AddRange(config.ScoreMilestoneConfig.GetSortedScoreMilestoneConfigEntries().Select(entry => entry.localizedKey));
            // Every GachaItemType value needs a config with a visual prefab and at least one
            // sound.
            foreach (GachaItemType type in Enum.GetValues(typeof(GachaItemType)))
            {
                GachaItemConfig gacha = config.GachaItemsConfig.GetGachaConfig(type);
                Assert.True(gacha.GachaVisualPrefab != null && gacha.GachaSounds.Length > 0, type + " needs a visual and a sound");
                keys.Add(gacha.NameKey);
                // An empty description key means the item has no description, so there is nothing
                // to look up.
                if (gacha.OptionalDescriptionKey.Length > 0)
                {
                    keys.Add(gacha.OptionalDescriptionKey);
                }
            }

            // The CSV is read straight from the assets folder instead of through Assets.
            var languages = new LanguageData(File.ReadAllText(Path.Combine(Assets.Folder, "Localization.csv")));
            // A key fails when either language returns null for it; an empty string still counts
            // as present here.
            Assert.DoesNotContain(keys, key => languages.GetString("english", key) == null || languages.GetString("dutch", key) == null);
        }

        [Fact]
        public void TheTablesNameOnlyWhatTheGameHas()
        {
            Config config = assets.Load<Config>("Config.json");
            // Every Enemy.Type needs a prefab and balance data for the argument 0.
            foreach (Enemy.Type type in Enum.GetValues(typeof(Enemy.Type)))
            {
                Assert.NotNull(config.EnemyConfig.GetEnemyConfig(type).EnemyShipPrefab);
                Assert.NotNull(config.EnemyConfig.GetEnemyBalanceData(type, 0));
            }

            // Every non-consumable product except Free must grant at least one gacha item.
            foreach (Products.NonConsumables product in Enum.GetValues(typeof(Products.NonConsumables)))
            {
                Assert.True(product == Products.NonConsumables.Free || config.ProductsConfig.GetProductConfig(product).GachaItems.Count > 0);
            }

            // The KillBees mission has to be configured as a kill mission.
            Assert.IsType<KillMissionConfig>(config.MissionsConfig.GetMissionConfig("KillBees"));

            // Stages name waves, waves name events, and grid events come only in grid stages.
            WavesBalanceData[] waves = assets.Load<WavesBalance>("WavesBalance.json").dataArray;
            WaveEventBalanceData[] events = assets.Load<WaveEventBalance>("WaveEventBalance.json").dataArray;
            // No stage row may be of the Boss type.
            foreach (StagesBalanceData stage in assets.Load<StagesBalance>("StagesBalance.json").dataArray)
            {
                Assert.NotEqual(Stage.Type.Boss, stage.TYPE);
                // Splits the Waves column on commas and trims each key, so "A, B" gives "A" and
                // "B"; Single throws unless exactly one wave row has that key.
                foreach (WavesBalanceData wave in stage.Waves.Split(',').Select(key => waves.Single(w => w.Key == key.Trim())))
                {
                    // The wave's own comma-separated list names events, and each must match
                    // exactly one event row.
                    foreach (WaveEventBalanceData waveEvent in wave.Waves.Split(',').Select(key => events.Single(e => e.Key == key.Trim())))
                    {
                        // An event that is not FullSpline may appear only in a Grid stage; the
                        // event's key is the failure message.
                        Assert.True(waveEvent.WAVETYPE == WaveEventConfig.Type.FullSpline || stage.TYPE == Stage.Type.Grid, waveEvent.Key);
                        // Each enemy name must parse to an Enemy.Type, or Enum.Parse throws and
                        // Assert.All fails.
                        Assert.All(waveEvent.Enemiestype.Split(','), name => Enum.Parse(typeof(Enemy.Type), name));
                    }
                }
            }

            PickupsProgressionBalanceData[] pickups = assets.Load<PickupsProgressionBalance>("PickupsProgressionBalance.json").dataArray;
            // Each of these four pickup types needs a row at tier 0.
            Assert.All(new[] { PickUpType.Coins, PickUpType.Ability, PickUpType.FireRate, PickUpType.WarpCapsule },
                type => Assert.Contains(pickups, row => row.PICKUPTYPE == type && row.Tier == 0));

            // Every boss row's sequences exist, are made of known bursts and each has a cannon.
            string[] bursts = assets.Load<BurstBalance>("BurstBalance.json").dataArray.Select(b => b.Key).ToArray();
            BurstSequenceBalanceData[] sequences = assets.Load<BurstSequenceBalance>("BurstSequenceBalance.json").dataArray;
            foreach (BossBalanceData boss in assets.Load<BossBalance>("BossBalance.json").dataArray)
            {
                // A boss row names its sequences in one comma-separated column and its cannon
                // points in another.
                string[] bossSequences = boss.Burstsequences.Split(',');
                // There must be at least as many cannon points as sequences; three sequences need
                // three or more points.
                Assert.True(boss.Cannonpoint.Split(',').Length >= bossSequences.Length);
                // Each sequence key must match exactly one sequence row, and every burst id in it
                // must be a known burst key. Unlike the stage check, nothing here is trimmed, so a
                // space after a comma fails the match.
                Assert.All(bossSequences, key => Assert.All(sequences.Single(s => s.Key == key).Burstsequence.Split(','), id => Assert.Contains(id, bursts)));
            }
        }
    }
}
