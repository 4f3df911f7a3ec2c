/*
 * Tracks a timed free reward. The time since the last claim comes from ticks stored in the
 * player's save data, and the chest is ready once EveryXHours have passed or ForceReady was
 * called. Claim adds a highscore-based coin amount plus the random amount, and the rolled warp
 * capsules, to the save data and saves it. Reset rolls new amounts, clears the forced state and
 * restarts the timer from now.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Score;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.FreeRewardChest
{
    public class FreeRewardChest
    {
        private const int SECONDS_IN_HOUR = 3600;

        private ServiceReference<ConfigService> configService;
        private ServiceReference<IPlayerSaveDataService> playerSaveDataService;

        private FreeRewardChestConfig freeRewardChestConfig;
        private FreeRewardChestData freeRewardChestData;

        private int randomCoinsReward;
        private int warpCapsulesReward;
        /// <summary>
        /// Set by ForceReady; while true the chest counts as ready whatever the timer says, until
        /// Reset.
        /// </summary>
        private bool ready;

        /// <summary>
        /// Rolls the random coin and capsule amounts once per instance and again on Reset, so the shown and the
        /// claimed reward stay the same.
        /// </summary>
        public FreeRewardChest()
        {
            freeRewardChestConfig = configService.Reference.Config.FreeRewardChestConfig;
            freeRewardChestData = playerSaveDataService.Reference.GetPlayerSaveData().FreeRewardChestData;

            GenerateRandomCoinsAmount();
        }

        public int RandomCoinsReward
        {
            get { return randomCoinsReward; }
        }

        public bool IsReady()
        {
            // GetTimeRemaining returns exactly zero when ready, so the comparison can be exact.
            return GetTimeRemaining().TotalSeconds == 0;
        }

        public TimeSpan GetTimeRemaining()
        {
            // ObtainedTime holds DateTime ticks (100 ns each) from local time, so the difference
            // turns straight into a TimeSpan.
            long timeSinceLastClaimed = DateTime.Now.Ticks - freeRewardChestData.ObtainedTime;
            TimeSpan timeSpan = new TimeSpan(timeSinceLastClaimed);

            if (timeSpan.TotalHours >= freeRewardChestConfig.EveryXHours || ready)
            {
                return new TimeSpan(0);
            }
            else
            {
                // With EveryXHours 4 and 3 hours passed: 14400 - 10800 = 3600 seconds left.
                return TimeSpan.FromSeconds((freeRewardChestConfig.EveryXHours * SECONDS_IN_HOUR) - timeSpan.TotalSeconds);
            }
        }

        public int GetWarpCapsulesReward()
        {
            return warpCapsulesReward;
        }

        public int GetCurrentCoinRewardBasedOnHighscore()
        {
            ServiceReference<ScoreController> scoreController = new ServiceReference<ScoreController>();
            int playerHighscore = (int)scoreController.Reference.GetPersonalBest();
            // The random coin amount is also used as a percentage here: 30 gives 0.3.
            float randomCoinPercentage = randomCoinsReward * .01f;

            // Highscore 50000 with a ratio of 0.01 gives 500 coins; times 0.3 that floors to 150,
            // raised to MinimumHighscoreCoinReward if below it.
            int highscoreToCoinsGenerated = (int)Math.Floor(playerHighscore * freeRewardChestConfig.HighScoreToCoinRatio);

            int coinRewardBasedOnHighscore = (int)Math.Floor(highscoreToCoinsGenerated * randomCoinPercentage);
            return Math.Max(freeRewardChestConfig.MinimumHighscoreCoinReward, coinRewardBasedOnHighscore);
        }

        private void GenerateRandomCoinsAmount()
        {
            // Unity's integer Random.Range never returns its maximum, so MaximumCoinReward itself
            // is never rolled.
            randomCoinsReward = UnityEngine.Random.Range(freeRewardChestConfig.MinimumCoinReward, freeRewardChestConfig.MaximumCoinReward);
            warpCapsulesReward = freeRewardChestConfig.GetRandomWarpCapsulesReward();
        }

        public void Claim()
        {
            if (!IsReady())
            {
                Debug.LogError("Claim was called when chest was not ready!");
                return;
            }
            
            freeRewardChestData.RewardClaimed();
            // Coins added are the highscore-based amount plus the random amount, e.g. 150 + 30 =
            // 180.
            playerSaveDataService.Reference.GetPlayerSaveData().Coins.AddAmount(GetCurrentCoinRewardBasedOnHighscore() + randomCoinsReward);
            playerSaveDataService.Reference.GetPlayerSaveData().WarpCapsules.AddAmount(GetWarpCapsulesReward());
            playerSaveDataService.Reference.Save();
        }

        public void Reset()
        {
            GenerateRandomCoinsAmount();
            this.ready = false;
            // The timer restarts from now, and clearing ready ends any forced readiness.
            freeRewardChestData.ObtainedTime = DateTime.Now.Ticks;
        }

        public void ForceReady()
        {
            this.ready = true;
        }
    }
}
