// Stand-in for Unity's UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform: a local platform whose static
// calls are recorded on the active local platform.

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform : LocalSocialPlatform
    {
        private static bool completionBanner;

        static GameCenterPlatform()
        {
            StandIn.Engine.Resetting += () => { completionBanner = false; };
        }

        // Not Unity's: the last value passed to ShowDefaultAchievementCompletionBanner.
        public static bool DefaultAchievementCompletionBanner { get { return completionBanner; } }

        public static void ShowDefaultAchievementCompletionBanner(bool value) { completionBanner = value; }

        public static void ShowLeaderboardUI(string leaderboardID, TimeScope timeScope)
        {
            (Social.Active as LocalSocialPlatform)?.RecordShown("leaderboard " + leaderboardID + " " + timeScope);
        }
    }
}
