// Stand-in for Unity's local social platform (what UnityEngine.Social talks to off iOS): sign-in succeeds, scores and
// achievement progress are kept, and every "show" call is recorded; all of it readable by the host and tests.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
    public class LocalSocialPlatform : ISocialPlatform
    {
        private readonly LocalUser user = new LocalUser();
        private readonly List<IScore> scores = new List<IScore>();
        private readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        private readonly List<string> shownUI = new List<string>();

        public ILocalUser localUser { get { return user; } }

        // Not Unity's: every score reported, oldest first.
        public IReadOnlyList<IScore> Scores { get { return scores.ToArray(); } }

        // Not Unity's: the last progress reported per achievement id.
        public IReadOnlyDictionary<string, double> Progress { get { return new Dictionary<string, double>(progress); } }

        // Not Unity's: the UI shown, oldest first: "achievements", "leaderboard" or "leaderboard <id> <TimeScope>".
        public IReadOnlyList<string> ShownUI { get { return shownUI.ToArray(); } }

        /// <summary>
        /// Reports are kept and the callback gets true even before localUser has authenticated,
        /// whereas Unity's local platform refuses reports until sign-in.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            this.progress[achievementID] = progress;
            callback?.Invoke(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            scores.Add(new Score(board, score, user.id, DateTime.Now));
            callback?.Invoke(true);
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            callback?.Invoke(scores.Where(s => s.leaderboardID == leaderboardID).OrderByDescending(s => s.value).ToArray());
        }

        public void ShowAchievementsUI() { RecordShown("achievements"); }

        public void ShowLeaderboardUI() { RecordShown("leaderboard"); }

        internal void RecordShown(string what) { shownUI.Add(what); }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class UserProfile : IUserProfile
    {
        public UserProfile(string userName, string id, bool isFriend)
        {
            this.userName = userName;
            this.id = id;
            this.isFriend = isFriend;
        }

        public string userName { get; protected set; }
        public string id { get; protected set; }
        public bool isFriend { get; protected set; }

        public override string ToString() { return id + " - " + userName; }
    }

    public class LocalUser : UserProfile, ILocalUser
    {
        public LocalUser() : base("Local Player", "local-player", false) { }

        public bool authenticated { get; private set; }

        public IUserProfile[] friends { get { return new IUserProfile[0]; } }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback?.Invoke(true);
        }
    }

    public class Score : IScore
    {
        public Score(string leaderboardID, long value) : this(leaderboardID, value, "local-player", DateTime.Now) { }

        public Score(string leaderboardID, long value, string userID, DateTime date)
        {
            this.leaderboardID = leaderboardID;
            this.value = value;
            this.userID = userID;
            this.date = date;
        }

        public string leaderboardID { get; set; }
        public long value { get; set; }
        public DateTime date { get; private set; }
        public string userID { get; private set; }

        public void ReportScore(Action<bool> callback) { Social.ReportScore(value, leaderboardID, callback); }

        public override string ToString() { return "Score " + value + " on " + leaderboardID + " by " + userID; }
    }
}
