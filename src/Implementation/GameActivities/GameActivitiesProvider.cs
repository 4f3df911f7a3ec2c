/*
 * Wraps the platform leaderboard and achievement services behind one abstract API. One
 * implementation uses Unity's Social API with Game Center, one uses Google Play Games, and one
 * does nothing on unsupported platforms. The two real providers start authentication in their
 * constructors and store the result in isLoggedIn from the callback. Score and achievement reports
 * made before that flag is true are dropped without calling the caller's callback.
 */
using System;
using Prime31;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

namespace Pelsara.Implementation.GameActivities
{
    public abstract class GameActivitiesProvider
    {
        public abstract string LeaderboardID { get; }

        public abstract bool IsLoggedIn { get; }
        
        public abstract void Authenticate();

        public abstract void ShowLeaderboards();

        /// <summary>
        /// progress is passed through unchanged; the achievements controller supplies whole
        /// percentages.
        /// </summary>
        public abstract void ReportAchievementProgress(string achievementID, double progress, Action<bool> callback);

        public abstract void SubmitScore(long score, Action<bool> callback);

        public abstract void ShowAchievements();
    }

    public class GameCenterActivitiesProvider : GameActivitiesProvider
    {
        private bool isLoggedIn;
        
        /// <summary>
        /// Turns on the system banner shown when an achievement is completed, then starts
        /// authentication at once, so constructing a provider begins sign-in.
        /// </summary>
        public GameCenterActivitiesProvider()
        {
            GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
            Authenticate();
        }

        public override string LeaderboardID
        {
            get
            {
                return "score_leaderboard";
            }
        }

        public override bool IsLoggedIn
        {
            get { return isLoggedIn; }
        }

        public sealed override void Authenticate()
        {
            UnityEngine.Social.localUser.Authenticate(OnAuthentication);
        }

        public override void ShowLeaderboards()
        {
            GameCenterPlatform.ShowLeaderboardUI(LeaderboardID, TimeScope.AllTime);
        }

        /// <summary>
        /// Returns without calling callback when not logged in or when the ID is null or empty, so
        /// a caller waiting on the callback gets no answer in those cases.
        /// </summary>
        public override void ReportAchievementProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!isLoggedIn)
            {
                return;
            }
            if (String.IsNullOrEmpty(achievementID))
            {
                return;
            }
            UnityEngine.Social.ReportProgress(achievementID,
                progress,
                callback);
        }

        /// <summary>
        /// Authentication result callback. isLoggedIn stays false until it runs, and a failed
        /// authentication leaves it false.
        /// </summary>
        void OnAuthentication(bool valid)
        {
            isLoggedIn = valid;
        }

        /// <summary>
        /// The null default for callback applies only when the call is made through this type.
        /// Through the base type, the argument must be given.
        /// </summary>
        public override void SubmitScore(long score, Action<bool> callback = null)
        {
            if (!isLoggedIn)
            {
                return;
            }
            UnityEngine.Social.ReportScore(score, LeaderboardID, callback);
        }

        public override void ShowAchievements()
        {
            UnityEngine.Social.ShowAchievementsUI();
        }
    }

    public class GooglePlayActivitiesProvider : GameActivitiesProvider
    {
        private bool isLoggedIn;

        public GooglePlayActivitiesProvider()
        {
            // The Play Games platform is initialized here, before Authenticate uses
            // Instance.localUser.
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(GooglePlayGames.BasicApi.PlayGamesClientConfiguration.DefaultConfiguration);
            Authenticate();
        }

        public override string LeaderboardID
        {
            get
            {
                return "LEADERBOARD_ID_PLACEHOLDER";
            }
        }

        public override bool IsLoggedIn
        {
            get
            {
                return isLoggedIn;
            }
        }

        public override void Authenticate()
        {
            GooglePlayGames.PlayGamesPlatform.Instance.localUser.Authenticate(OnAuthentication);
        }

        void OnAuthentication(bool valid)
        {
            isLoggedIn = valid;
        }

        public override void ShowLeaderboards()
        {
            // Unlike the Game Center provider, this opens the leaderboard UI without passing
            // LeaderboardID.
            GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI();
        }

        public override void ReportAchievementProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!isLoggedIn)
            {
                return;
            }
            if (String.IsNullOrEmpty(achievementID))
            {
                return;
            }
            GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(achievementID,
                progress,
                callback);
        }

        public override void SubmitScore(long score, Action<bool> callback)
        {
            if (!isLoggedIn)
            {
                return;
            }
            GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(score, LeaderboardID, callback);
        }

        public override void ShowAchievements()
        {
            GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();
        }
    }

    /// <summary>
    /// Every member is a no-op or a constant. IsLoggedIn is always false, and
    /// ReportAchievementProgress and SubmitScore never call their callbacks.
    /// </summary>
    public class NonSupportedGameActivitiesProvider : GameActivitiesProvider
    {
        public override string LeaderboardID
        {
            get
            {
                return String.Empty;
            }
        }

        public override bool IsLoggedIn
        {
            get
            {
                return false;
            }
        }

        public override void Authenticate()
        {
            
        }

        public override void ShowLeaderboards()
        {
            
        }

        public override void ReportAchievementProgress(string achievementID, double progress, Action<bool> callback)
        {
            
        }

        public override void SubmitScore(long score, Action<bool> callback)
        {
            
        }

        public override void ShowAchievements()
        {
        }
    }
}
