/*
 * Root configuration asset. It gathers references to the game's sub-config assets (enemies, stage
 * time, player ships, abilities, twin ship spawn, score milestones, missions, warp sectors,
 * products, gacha items and the free reward chest) along with several integer economy values. Each
 * one is exposed through a read-only property. The asset does no validation or lookup of its own:
 * callers reach nested data through these properties, so an unassigned reference shows up as null
 * only when a caller accesses it.
 */
using UnityEngine;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Data.Missions;
using Pelsara.Galaga.Data.Product;
using Pelsara.Galaga.Warping;

namespace Pelsara.Galaga.Data
{
    [CreateAssetMenu(fileName = "Config", menuName = "ScriptableObject/Galaga/Config/Config")]
    public class Config : ScriptableObject
    {
        #region Serialized Fields
        [SerializeField]
        private EnemyConfig enemyConfig;
        [SerializeField]
        private StageTimeConfig stageTimeConfig;
        [SerializeField]
        private PlayerShipsConfig playerShipsConfig;
        [SerializeField]
        private AbilitiesConfig abilitiesConfig;
        [SerializeField]
        private TwinShipSpawnConfig twinShipSpawnConfig;
        [SerializeField]
        private ScoreMilestoneConfig scoreMilestoneConfig;
        [SerializeField]
        private MissionsConfig missionsConfig;
        [SerializeField]
        private WarpSectorsConfig warpSectorsConfig;
        /// <summary>
        /// The integer amounts from here down to limitedOfferTimeInHours have no range checks. Zero
        /// or negative values set on the asset reach callers unchanged.
        /// </summary>
        [SerializeField]
        private int welcomePackCoinAmount;
        [SerializeField]
        private int facebookLoginCoinAmount;
        [SerializeField]
        private int facebookLoginWarpCapsuleAmount;
        /// <summary>
        /// Serialized under the spelling watchAddCoinAmount but read through WatchAdCoinAmount.
        /// Renaming this field without FormerlySerializedAs would lose the value stored in existing
        /// assets.
        /// </summary>
        [SerializeField]
        private int watchAddCoinAmount;
        [SerializeField]
        private int continueCost;
        /// <summary>
        /// Kept as a whole number of hours. The property returns it as is, with no conversion to
        /// other time units.
        /// </summary>
        [SerializeField]
        private int limitedOfferTimeInHours;
        /// <summary>
        /// Serialized data loaded into the asset replaces these explicit null initializers.
        /// </summary>
        [SerializeField]
        private ProductsConfig productsConfig = null;
        [SerializeField]
		private GachaItemsConfig gachaItemsConfig = null;
        [SerializeField]
        private FreeRewardChestConfig freeRewardChestConfig;

        #endregion

        public EnemyConfig EnemyConfig
        {
            get { return enemyConfig; }
        }

        public StageTimeConfig StageTimeConfig
        {
            get { return stageTimeConfig; }
        }

        public PlayerShipsConfig PlayerShipsConfig
        {
            get { return playerShipsConfig; }
        }

        public AbilitiesConfig AbilitiesConfig
        {
            get { return abilitiesConfig; }
        }

        public TwinShipSpawnConfig TwinShipSpawnConfig
        {
            get { return twinShipSpawnConfig; }
        }

        public ScoreMilestoneConfig ScoreMilestoneConfig
        {
            get { return scoreMilestoneConfig; }
        }

        public MissionsConfig MissionsConfig
        {
            get { return missionsConfig; }
        }

        public WarpSectorsConfig WarpSectorsConfig
        {
            get { return warpSectorsConfig; }
        }

        public int WelcomePackCoinAmount
        {
            get { return welcomePackCoinAmount; }
        }

        public int FacebookLoginCoinAmount
        {
            get { return facebookLoginCoinAmount; }
        }

        public int FacebookLoginWarpCapsuleAmount
        {
            get { return facebookLoginWarpCapsuleAmount; }
        }

        public int WatchAdCoinAmount
        {
            get { return watchAddCoinAmount; }
        }

        public int ContinueCost
        {
            get { return continueCost; }
        }

        public int LimitedOfferTimeInHours
        {
            get { return limitedOfferTimeInHours; }
        }

        public ProductsConfig ProductsConfig
        {
            get { return productsConfig; }
        }

        public GachaItemsConfig GachaItemsConfig
        {
            get { return gachaItemsConfig; }
        }

        public FreeRewardChestConfig FreeRewardChestConfig
        {
            get { return freeRewardChestConfig; }
        }
    }
}
