/*
 * Settings asset for the free reward chest: an interval in hours, a high-score-to-coin ratio,
 * minimum and maximum coin rewards, and an upper bound for a random warp capsule draw.
 */
using UnityEngine;

namespace Pelsara.Galaga.Data
{
    [CreateAssetMenu(fileName = "FreeRewardChestConfig", menuName = "ScriptableObject/Galaga/Config/FreeRewardChestConfig")]
    public class FreeRewardChestConfig : ScriptableObject
    {
        #region Serialized Fields
        [SerializeField]
        private int everyXHours = 6;
        [SerializeField]
        private float highScoreToCoinRatio = 0.001f;
        [SerializeField]
        private int minimumHighscoreCoinReward = 10;
        [SerializeField]
        private int minimumCoinReward = 50;
        [SerializeField]
        private int maximumCoinReward = 100;
        /// <summary>
        /// Exposed only as the inclusive upper bound of GetRandomWarpCapsulesReward, not as a
        /// property.
        /// </summary>
        [SerializeField]
        private int randomWarpCapulesReward = 6;
        #endregion


        public int EveryXHours
        {
            get { return everyXHours; }
        }

        public float HighScoreToCoinRatio
        {
            get { return highScoreToCoinRatio; }

        }

        public int MinimumHighscoreCoinReward
        {
            get { return minimumHighscoreCoinReward; }
        }

        public int MinimumCoinReward
        {
            get { return minimumCoinReward; }
        }

        public int MaximumCoinReward
        {
            get { return maximumCoinReward; }
        }

        #region Methods
        public int GetRandomWarpCapsulesReward()
        {
            // The integer Random.Range excludes its upper bound, and the +1 makes the configured
            // value reachable. With the default 6, the result is between 2 and 6.
            return Random.Range(2, randomWarpCapulesReward + 1);
        }
        #endregion
    }
}
