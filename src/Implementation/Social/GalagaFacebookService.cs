/*
 * Each public call first checks SDK state (initialized, signed in, or holding the publish
 * permission) and either raises its fail event at once through Dispatch or hands a request to the
 * SDK with a private callback. That callback tests the result with Succeeded, reads the parsed
 * JSON through GetValue, GetString and GetData, builds FacebookUser objects with CreateUser, swaps
 * them into a cache field and raises the matching success event. cachedLocalUser is shared by
 * several flows: loading scores, submitting a score and clearing score data all write its Score.
 * Its score is only kept in step by score loads when LoadMyInfo has filled it first.
 */
namespace Pelsara.Implementation.Social
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Facebook.Unity;
    using UnityEngine;

    /// <summary>
    /// IFacebookService over the Facebook SDK. The SDK is started on construction. Every call
    /// answers through its success or fail event; calls that need a signed-in user (or, to post
    /// scores, the publish permission) fail at once without one. The cached user, friends and
    /// leaderboard keep the last loaded values until logout.
    /// </summary>
    public class GalagaFacebookService : IFacebookService
    {
        /// <summary>
        /// HasPublishPermissions looks for this permission on the current token, and
        /// LoginWithPublishPermissions asks for it alone.
        /// </summary>
        private const string PUBLISH_PERMISSION = "publish_actions";
        /// <summary>
        /// OnMyInfoLoaded reads these fields: location comes back as a nested object with a name,
        /// and GetBirthYear parses birthday.
        /// </summary>
        private const string MY_INFO_QUERY = "/me?fields=id,name,gender,location,birthday";
        private const string FRIENDS_QUERY = "/me/friends?fields=id,name";
        /// <summary>
        /// Each returned entry holds a score and a nested user object, and OnScoresLoaded needs
        /// both.
        /// </summary>
        private const string SCORES_QUERY = "/app/scores?fields=score,user";
        /// <summary>
        /// The same path takes a POST carrying a score form field to submit, and a DELETE to clear.
        /// </summary>
        private const string MY_SCORES_QUERY = "/me/scores";
        /// <summary>
        /// CreateUser fills {0} with the user's id, so every user gets a picture URL without a
        /// further request.
        /// </summary>
        private const string PICTURE_URL_FORMAT = "https://graph.facebook.com/{0}/picture?type=square";
        private const string NOT_INITIALIZED_ERROR = "Facebook SDK not initialized";
        private const string NOT_LOGGED_IN_ERROR = "Not logged in to Facebook";
        private const string NO_PUBLISH_PERMISSION_ERROR = "No permission to publish scores";

        /// <summary>
        /// Login asks for these; LoginWithPublishPermissions asks only for PUBLISH_PERMISSIONS.
        /// </summary>
        private static readonly string[] READ_PERMISSIONS = { "public_profile", "user_friends", "user_birthday", "user_location" };
        private static readonly string[] PUBLISH_PERMISSIONS = { PUBLISH_PERMISSION };

        #region Events
        public event FacebookService.VoidDelegate OnLoginSuccessEvent;
        public event FacebookService.ErrorDelegate OnLoginFailEvent;
        public event FacebookService.VoidDelegate OnLogoutEvent;
        public event FacebookService.VoidDelegate OnLoginWithPublishPermissionsSuccessEvent;
        public event FacebookService.ErrorDelegate OnLoginWithPublishPermissionsFailEvent;
        public event FacebookService.FacebookUserDelegate OnLocalUserLoadedSuccessEvent;
        public event FacebookService.ErrorDelegate OnLocalUserLoadFailEvent;
        public event FacebookService.FacebookUsersDelegate OnFriendsLoadedSuccessEvent;
        public event FacebookService.ErrorDelegate OnFriendsLoadFailEvent;
        public event FacebookService.FacebookUsersDelegate OnScoresLoadedSuccessEvent;
        public event FacebookService.ErrorDelegate OnScoresLoadFailEvent;
        public event FacebookService.VoidDelegate OnScoreSubmitSuccessEvent;
        public event FacebookService.ErrorDelegate OnScoreSubmitFailEvent;
        #endregion

        /// <summary>
        /// OnScoresLoaded, OnScoreSubmitted and OnScoreDataCleared write its Score, but only while
        /// it is not null.
        /// </summary>
        private FacebookUser cachedLocalUser;
        /// <summary>
        /// A friends load builds a new list and swaps it in, so a list handed to an earlier handler
        /// is not refilled.
        /// </summary>
        private List<FacebookUser> cachedFriends = new List<FacebookUser>();
        /// <summary>
        /// Loads swap in a new list, but OnScoreDataCleared removes from the current one in place.
        /// </summary>
        private List<FacebookUser> cachedLeaderboard = new List<FacebookUser>();

        public GalagaFacebookService()
        {
            // Init runs only when the SDK is not yet initialized; until OnInitComplete, Login and
            // LoginWithPublishPermissions fail with NOT_INITIALIZED_ERROR.
            if (!FB.IsInitialized)
            {
                FB.Init(OnInitComplete);
            }
        }

        /// <summary>
        /// Null until LoadMyInfo succeeds, and again after logout.
        /// </summary>
        public FacebookUser CachedLocalUser
        {
            get { return cachedLocalUser; }
        }

        public List<FacebookUser> CachedFriends
        {
            get { return cachedFriends; }
        }

        /// <summary>
        /// The app's scores of the user and friends, highest first.
        /// </summary>
        public List<FacebookUser> CachedLeaderboard
        {
            get { return cachedLeaderboard; }
        }

        public bool IsLoggedIn()
        {
            // The && stops at IsInitialized, so no login state is read before init finishes.
            return FB.IsInitialized && FB.IsLoggedIn;
        }

        public bool HasPublishPermissions()
        {
            // The token is checked for null before its Permissions are read.
            return IsLoggedIn() && AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.Permissions.Contains(PUBLISH_PERMISSION);
        }

        public void Login()
        {
            if (!FB.IsInitialized)
            {
                Dispatch(OnLoginFailEvent, NOT_INITIALIZED_ERROR);
                return;
            }

            // The outcome arrives later in OnLoginResult, which raises the success or fail event.
            FB.LogInWithReadPermissions(READ_PERMISSIONS, OnLoginResult);
        }

        /// <summary>
        /// Also signs in a signed-out user.
        /// </summary>
        public void LoginWithPublishPermissions()
        {
            if (!FB.IsInitialized)
            {
                Dispatch(OnLoginWithPublishPermissionsFailEvent, NOT_INITIALIZED_ERROR);
                return;
            }

            FB.LogInWithPublishPermissions(PUBLISH_PERMISSIONS, OnLoginWithPublishPermissionsResult);
        }

        public void Logout()
        {
            if (FB.IsInitialized)
            {
                // The caches are cleared and OnLogoutEvent is raised even when the SDK never
                // initialized.
                FB.LogOut();
            }

            cachedLocalUser = null;
            // Empty lists rather than null, so CachedFriends and CachedLeaderboard never return
            // null.
            cachedFriends = new List<FacebookUser>();
            cachedLeaderboard = new List<FacebookUser>();
            Dispatch(OnLogoutEvent);
        }

        public void LoadMyInfo()
        {
            if (!IsLoggedIn())
            {
                Dispatch(OnLocalUserLoadFailEvent, NOT_LOGGED_IN_ERROR);
                return;
            }

            FB.API(MY_INFO_QUERY, HttpMethod.GET, OnMyInfoLoaded);
        }

        public void LoadFriends()
        {
            if (!IsLoggedIn())
            {
                Dispatch(OnFriendsLoadFailEvent, NOT_LOGGED_IN_ERROR);
                return;
            }

            FB.API(FRIENDS_QUERY, HttpMethod.GET, OnFriendsLoaded);
        }

        public void LoadScores()
        {
            if (!IsLoggedIn())
            {
                Dispatch(OnScoresLoadFailEvent, NOT_LOGGED_IN_ERROR);
                return;
            }

            FB.API(SCORES_QUERY, HttpMethod.GET, OnScoresLoaded);
        }

        /// <summary>
        /// Facebook keeps the last score posted, not the best one; callers post only new bests.
        /// </summary>
        public void SubmitHighscore(long score)
        {
            if (!HasPublishPermissions())
            {
                Dispatch(OnScoreSubmitFailEvent, NO_PUBLISH_PERMISSION_ERROR);
                return;
            }

            Dictionary<string, string> formData = new Dictionary<string, string>();
            // Invariant culture keeps the digits free of local separators, e.g. 12345 is sent as
            // "12345".
            formData["score"] = score.ToString(CultureInfo.InvariantCulture);
            // The lambda keeps score so that OnScoreSubmitted can store the posted value on the
            // cached user.
            FB.API(MY_SCORES_QUERY, HttpMethod.POST, result => OnScoreSubmitted(result, score), formData);
        }

        /// <summary>
        /// Deletes the user's score on Facebook (a debug cheat). No event reports the outcome; a
        /// failure is logged.
        /// </summary>
        public void ClearScoreData()
        {
            if (!HasPublishPermissions())
            {
                Debug.LogWarning(NO_PUBLISH_PERMISSION_ERROR);
                return;
            }

            FB.API(MY_SCORES_QUERY, HttpMethod.DELETE, OnScoreDataCleared);
        }

        #region SDK callbacks
        private void OnInitComplete()
        {
            // A failed init is only logged and raises no event, so later calls report
            // NOT_INITIALIZED_ERROR.
            if (!FB.IsInitialized)
            {
                Debug.LogError(NOT_INITIALIZED_ERROR);
            }
        }

        private void OnLoginResult(ILoginResult result)
        {
            // Success is judged by the SDK's login state, not by the result; a cancelled dialog
            // leaves it signed out, and GetError then gives "Cancelled".
            if (!FB.IsLoggedIn)
            {
                Dispatch(OnLoginFailEvent, GetError(result));
                return;
            }

            Dispatch(OnLoginSuccessEvent);
        }

        private void OnLoginWithPublishPermissionsResult(ILoginResult result)
        {
            // A login that succeeds while the publish permission is declined still counts as a
            // failure here.
            if (!HasPublishPermissions())
            {
                Dispatch(OnLoginWithPublishPermissionsFailEvent, GetError(result));
                return;
            }

            Dispatch(OnLoginWithPublishPermissionsSuccessEvent);
        }

        /// <summary>
        /// A score already known for the same user is kept, since the profile does not carry it.
        /// </summary>
        private void OnMyInfoLoaded(IGraphResult result)
        {
            if (!Succeeded(result))
            {
                Dispatch(OnLocalUserLoadFailEvent, GetError(result));
                return;
            }

            IDictionary<string, object> data = result.ResultDictionary;
            FacebookUser user = CreateUser(data);
            user.Gender = GetString(data, "gender");
            IDictionary<string, object> location = GetValue(data, "location") as IDictionary<string, object>;
            user.Location = location != null ? GetString(location, "name") : string.Empty;
            user.BirthYear = GetBirthYear(GetString(data, "birthday"));

            // Equals compares ids and returns false for a null cache, so a score loaded earlier
            // for the same id outlives a profile reload.
            if (user.Equals(cachedLocalUser))
            {
                user.Score = cachedLocalUser.Score;
            }

            cachedLocalUser = user;
            Dispatch(OnLocalUserLoadedSuccessEvent, cachedLocalUser);
        }

        private void OnFriendsLoaded(IGraphResult result)
        {
            if (!Succeeded(result))
            {
                Dispatch(OnFriendsLoadFailEvent, GetError(result));
                return;
            }

            List<FacebookUser> friends = new List<FacebookUser>();
            // GetData yields only the dictionary entries under "data"; a result without them gives
            // an empty friends list, which still counts as success.
            foreach (IDictionary<string, object> entry in GetData(result))
            {
                friends.Add(CreateUser(entry));
            }

            cachedFriends = friends;
            Dispatch(OnFriendsLoadedSuccessEvent, cachedFriends);
        }

        /// <summary>
        /// The local user's entry also updates the cached local user's score.
        /// </summary>
        private void OnScoresLoaded(IGraphResult result)
        {
            if (!Succeeded(result))
            {
                Dispatch(OnScoresLoadFailEvent, GetError(result));
                return;
            }

            List<FacebookUser> leaderboard = new List<FacebookUser>();
            foreach (IDictionary<string, object> entry in GetData(result))
            {
                IDictionary<string, object> userData = GetValue(entry, "user") as IDictionary<string, object>;
                // Entries with no user object are skipped rather than failing the whole load.
                if (userData == null)
                {
                    continue;
                }

                FacebookUser user = CreateUser(userData);
                // A missing score counts as 0; Convert accepts whichever numeric or string type
                // the parsed JSON holds.
                user.Score = Convert.ToInt64(GetValue(entry, "score") ?? 0L, CultureInfo.InvariantCulture);
                leaderboard.Add(user);

                // The local user's score is only synced when LoadMyInfo has already filled
                // cachedLocalUser.
                if (user.Equals(cachedLocalUser))
                {
                    cachedLocalUser.Score = user.Score;
                }
            }

            // Swapping the operands sorts highest first, e.g. scores 50, 200, 120 become 200, 120,
            // 50; List.Sort is not stable, so tied scores may come in any order.
            leaderboard.Sort(delegate (FacebookUser first, FacebookUser second)
            {
                return second.Score.CompareTo(first.Score);
            });

            cachedLeaderboard = leaderboard;
            Dispatch(OnScoresLoadedSuccessEvent, cachedLeaderboard);
        }

        private void OnScoreSubmitted(IGraphResult result, long score)
        {
            if (!Succeeded(result))
            {
                Dispatch(OnScoreSubmitFailEvent, GetError(result));
                return;
            }

            if (cachedLocalUser != null)
            {
                cachedLocalUser.Score = score;
            }

            Dispatch(OnScoreSubmitSuccessEvent);
        }

        private void OnScoreDataCleared(IGraphResult result)
        {
            if (!Succeeded(result))
            {
                Debug.LogWarning(GetError(result));
                return;
            }

            if (cachedLocalUser != null)
            {
                cachedLocalUser.Score = 0;
                // Remove matches by Equals, so the leaderboard's own entry with the same id goes,
                // though it is a different object.
                cachedLeaderboard.Remove(cachedLocalUser);
            }
        }
        #endregion

        #region Helpers
        private static FacebookUser CreateUser(IDictionary<string, object> data)
        {
            string id = GetString(data, "id");
            return new FacebookUser()
            {
                Id = id,
                Name = GetString(data, "name"),
                PictureUrl = string.Format(PICTURE_URL_FORMAT, id)
            };
        }

        /// <summary>
        /// The birthday comes as MM/DD/YYYY, MM/DD or YYYY; only a four-digit last part is a year.
        /// </summary>
        private static int GetBirthYear(string birthday)
        {
            // Takes the text after the last slash, or the whole string when there is none:
            // "03/14/1990" gives "1990", "03/14" gives "14", and "1990" stays "1990".
            string year = birthday.Substring(birthday.LastIndexOf('/') + 1);
            int birthYear;
            // NumberStyles.None rejects signs and spaces; "14" fails the length test and an empty
            // birthday gives 0.
            return year.Length == 4 && int.TryParse(year, NumberStyles.None, CultureInfo.InvariantCulture, out birthYear) ? birthYear : 0;
        }

        private static IEnumerable<IDictionary<string, object>> GetData(IResult result)
        {
            IEnumerable<object> data = GetValue(result.ResultDictionary, "data") as IEnumerable<object>;
            // OfType drops any entry that is not a JSON object instead of throwing.
            return data != null ? data.OfType<IDictionary<string, object>>() : Enumerable.Empty<IDictionary<string, object>>();
        }

        private static object GetValue(IDictionary<string, object> data, string key)
        {
            object value;
            // A null dictionary gives null, so nested lookups such as a missing location chain
            // without checks.
            return data != null && data.TryGetValue(key, out value) ? value : null;
        }

        private static string GetString(IDictionary<string, object> data, string key)
        {
            object value = GetValue(data, key);
            return value != null ? value.ToString() : string.Empty;
        }

        private static bool Succeeded(IResult result)
        {
            // A result with no parsed dictionary counts as a failure, and GetError then reports
            // "Empty result".
            return result != null && string.IsNullOrEmpty(result.Error) && !result.Cancelled && result.ResultDictionary != null;
        }

        private static string GetError(IResult result)
        {
            if (result == null)
            {
                return "No result";
            }

            if (!string.IsNullOrEmpty(result.Error))
            {
                return result.Error;
            }

            return result.Cancelled ? "Cancelled" : "Empty result";
        }

        private static void Dispatch(FacebookService.VoidDelegate handler)
        {
            if (handler != null)
            {
                handler();
            }
        }

        private static void Dispatch(FacebookService.ErrorDelegate handler, string error)
        {
            // Each failure is logged even when no handler is subscribed.
            Debug.LogWarning(error);
            if (handler != null)
            {
                handler(error);
            }
        }

        private static void Dispatch(FacebookService.FacebookUserDelegate handler, FacebookUser user)
        {
            if (handler != null)
            {
                handler(user);
            }
        }

        private static void Dispatch(FacebookService.FacebookUsersDelegate handler, List<FacebookUser> users)
        {
            if (handler != null)
            {
                handler(users);
            }
        }
        #endregion
    }
}
