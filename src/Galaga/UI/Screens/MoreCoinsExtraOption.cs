using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Implementation.Achievements;
using Pelsara.Implementation.Ads;

namespace Pelsara.Galaga.UI.Screens
{
    /// <summary>
    /// Game over option that plays a rewarded video for bonus coins; offered only while a video is
    /// ready, and used once per showing.
    /// </summary>
    public class MoreCoinsExtraOption : ExtraOption
    {
        private readonly ServiceReference<RewardedVideoAdProvider> rewardedVideoService = new ServiceReference<RewardedVideoAdProvider>();
        private readonly ServiceReference<AchievementsController> achievementsService = new ServiceReference<AchievementsController>();
        private readonly ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceReference<IPlayerSaveDataService>();
        private readonly ServiceReference<ConfigService> configService = new ServiceReference<ConfigService>();

        /// <summary>
        /// ExtraOptionsGameOver shows the first option that answers true, so a true answer is
        /// counted as the bonus video being offered.
        /// </summary>
        public override bool CanBeDisplayed
        {
            get
            {
                if (!rewardedVideoService.Reference.CanDisplayRewardedVideo())
                {
                    return false;
                }
                achievementsService.Reference.OnBonusCoinsRewardVideoDisplayed();
                return true;
            }
        }

        protected override void OnClickOnButton()
        {
            base.OnClickOnButton();
            gameObject.SetActive(false);
            rewardedVideoService.Reference.ShowRewardedVideo(OnRewardedVideoClosed);
        }

        /// <summary>
        /// The coins are granted and saved before the reveal, so closing the game during the reveal
        /// loses nothing.
        /// </summary>
        private void OnRewardedVideoClosed(bool earnedReward)
        {
            if (!earnedReward)
            {
                return;
            }

            int coins = configService.Reference.Config.WatchAdCoinAmount;
            achievementsService.Reference.OnBonusCoinsAdWatched();
            playerSaveDataService.Reference.GetPlayerSaveData().Coins.AddAmount(coins);
            playerSaveDataService.Reference.Save();

            configService.Reference.Config.GachaItemsConfig.GetGachaConfig(GachaItemType.GameoverAdCoins).ForceQuantityTo(coins);
            GachaScreen.Show(GachaItemType.GameoverAdCoins, null);
        }
    }
}
