/*
 * Kinds of item a gacha grant can hold; the first block counts up implicitly from ExtraShip1 at 0
 * to MissionReward at 11.
 */
namespace Pelsara.Galaga.Data.Gacha
{
    public enum GachaItemType
    {
        ExtraShip1,
        ExtraShip2,
        ExtraShip3,
        CoinDoubler,
        NoAdds,
        WelcomePackBackgrounds,
        FacebookBackground,
        FacebookCoins,
        WelcomePackCoins,
        GameoverAdCoins,
        FacebookWarpCapsules,
        MissionReward,

        /// <summary>
        /// Explicit 20 makes the next two members 21 and 22, so no member has a value from 12 to
        /// 19.
        /// </summary>
        FreeChestReward = 20,
        FreeChestRewardHighscoreBonus,
        FreeChestRewardWarpCapsules,
    }
}
