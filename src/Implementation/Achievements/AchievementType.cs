/*
 * Achievement kinds, such as killing enemies or reaching a stage.
 */
namespace Pelsara.Implementation.Achievements
{
    public enum AchievementType
    {
        KillEnemy,
        PickUpPickup,
        ReachStage,
        BeatFriends,
        RescueFriends
    }
}
