/*
 * Contract for a Facebook session: logging in with or without publish permissions, loading the
 * local user, friends and scores, clearing score data, submitting a highscore and logging out.
 * Events come in success and fail pairs for login, publish login, local user, friends, scores and
 * score submission, plus a logout event, and the Cached properties expose cached copies of the
 * local user, friends and leaderboard.
 */
namespace Pelsara.Implementation.Social
{
    using System.Collections.Generic;

    public interface IFacebookService
    {
        /// <summary>
        /// Events use delegate types nested in FacebookService: fail events take ErrorDelegate, and
        /// the friends and scores events take FacebookUsersDelegate.
        /// </summary>
        event FacebookService.VoidDelegate OnLoginSuccessEvent;
        event FacebookService.ErrorDelegate OnLoginFailEvent;
        event FacebookService.VoidDelegate OnLogoutEvent;
        event FacebookService.VoidDelegate OnLoginWithPublishPermissionsSuccessEvent;
        event FacebookService.ErrorDelegate OnLoginWithPublishPermissionsFailEvent;
        event FacebookService.FacebookUserDelegate OnLocalUserLoadedSuccessEvent;
        event FacebookService.ErrorDelegate OnLocalUserLoadFailEvent;
        event FacebookService.FacebookUsersDelegate OnFriendsLoadedSuccessEvent;
        event FacebookService.ErrorDelegate OnFriendsLoadFailEvent;
        event FacebookService.FacebookUsersDelegate OnScoresLoadedSuccessEvent;
        event FacebookService.ErrorDelegate OnScoresLoadFailEvent;
        event FacebookService.VoidDelegate OnScoreSubmitSuccessEvent;
        event FacebookService.ErrorDelegate OnScoreSubmitFailEvent;

        FacebookUser CachedLocalUser { get; }
        List<FacebookUser> CachedFriends { get; }
        List<FacebookUser> CachedLeaderboard { get; }

        void Login();
        void LoginWithPublishPermissions();
        void LoadFriends();
        void ClearScoreData();
        void SubmitHighscore(long score);
        void Logout();
        bool IsLoggedIn();
        bool HasPublishPermissions();
        void LoadMyInfo();
        void LoadScores();
    }
}
