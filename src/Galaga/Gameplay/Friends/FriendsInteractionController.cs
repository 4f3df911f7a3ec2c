/*
 * Tracks which Facebook friend the player will pass next during a run and raises
 * OnFriendScoreBeatenEvent when the score goes above it. On each game start, if logged in, it asks
 * for the scores and polls until a load succeeds. It then builds the list of friends ranked above
 * the local user, nearest first. Each score change compares the current score with that next
 * friend; once passed, the event fires and the target moves on to the next friend still ahead.
 * FriendBeatenDisplay listens for the event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Galaga.UI.InGame;
using Pelsara.Implementation.Social;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Friends
{
    public class FriendsInteractionController : MonoBehaviour
    {
        #region Events
        public delegate void FriendBeatenDelegate(FacebookUser beatenUserData);
        public event FriendBeatenDelegate OnFriendScoreBeatenEvent;
        #endregion
        #region References
        private ServiceReference<IFacebookService> facebookService;
        private ServiceReference<StageEventBusService> stageBusService;
        private ServiceReference<ScoreController> scoreService;
        private ServiceReference<MessageDisplayController> messageService;
        private ServiceReference<ILocalizationService> localizationService;
        #endregion
        private Routine updateFriendsDataRoutine;
        /// <summary>
        /// Friends ranked above the local user, ordered from the closest score upwards.
        /// </summary>
        private List<FacebookUser> friendsToBeat;
        /// <summary>
        /// Set by the load success event and cleared by the coroutine just before it asks for new
        /// scores.
        /// </summary>
        private bool scoresLoaded;
        private FacebookUser nextFriendToBeat;
        private int currentPlayerScore;

        private void Awake()
        {
            this.stageBusService.Reference.OnGameStartEvent += this.OnGameStart;
            this.scoreService.Reference.OnScoreChangedEvent += this.OnScoreChanged;
            this.facebookService.Reference.OnScoresLoadedSuccessEvent += this.OnScoresLoadedSuccess;
        }

        private void OnDestroy()
        {
            this.stageBusService.CachedReference.OnGameStartEvent -= this.OnGameStart;
            this.scoreService.CachedReference.OnScoreChangedEvent -= this.OnScoreChanged;
            this.facebookService.CachedReference.OnScoresLoadedSuccessEvent -= this.OnScoresLoadedSuccess;
        }

        private void OnScoreChanged(int score)
        {
            this.currentPlayerScore = score;
            this.CheckIfBeatFriend();
        }

        private void CheckIfBeatFriend()
        {
            if (this.nextFriendToBeat == null)
            {
                return;
            }

            // Strictly greater: matching a friend's score does not count as beating them.
            if (currentPlayerScore > this.nextFriendToBeat.Score)
            {
                this.FriendBeaten();
                // Only the friend being targeted is reported; with friends at 100, 200 and 300, a
                // jump from 0 to 250 fires for 100 only, and the next target becomes 300.
                this.GetNextFriendToBeat();
            }
        }

        private void FriendBeaten()
        {
            this.DispatchFriendBeatenEvent(this.nextFriendToBeat);
        }

        private void DispatchFriendBeatenEvent(FacebookUser userData)
        {
            if (OnFriendScoreBeatenEvent != null)
            {
                OnFriendScoreBeatenEvent(userData);
            }
        }

        private void OnScoresLoadedSuccess(List<FacebookUser> facebookUsers)
        {
            // The list passed in is not used; UpdateLeaderboard reads the service's
            // CachedLeaderboard instead.
            this.scoresLoaded = true;
        }

        private void OnGameStart()
        {
            // The last run's target is dropped, so it can't be reported as beaten in this one.
            this.nextFriendToBeat = null;

            if (!facebookService.Reference.IsLoggedIn())
            {
                return;
            }

            // Only reset when logged in, since the comparison only runs after a leaderboard loads.
            this.currentPlayerScore = 0;

            // Stop any previous execution of the coroutine if we have it.
            if (updateFriendsDataRoutine != null)
            {
                updateFriendsDataRoutine.Stop();
            }

            this.updateFriendsDataRoutine = Routine.Start(this.UpdateFacebookDataCoroutine(), this);
        }

        /// <summary>
        /// Clears the flag first and asks for the scores, then polls every 0.1 seconds until a score
        /// load reports success after the game started.
        /// </summary>
        private IEnumerator UpdateFacebookDataCoroutine()
        {
            this.scoresLoaded = false;
            this.facebookService.Reference.LoadScores();
            do
            {
                // Keeps polling until a load succeeds; a later game start stops this routine
                // through updateFriendsDataRoutine.
                yield return new WaitForSeconds(.1f);
            }
            while (!this.scoresLoaded);

            this.UpdateLeaderboard();
        }

        private void UpdateLeaderboard()
        {
            List<FacebookUser> filteredLeaderboard = new List<FacebookUser>();
            for (int index = 0; index < facebookService.Reference.CachedLeaderboard.Count; index++)
            {
                FacebookUser user = facebookService.Reference.CachedLeaderboard[index];
                // Entries with no positive score are left out, which also leaves out a local user
                // whose score is 0.
                if (user.Score <= 0)
                {
                    continue;
                }
                
                filteredLeaderboard.Add(user);
            }

            // Highest score first.
            filteredLeaderboard.Sort(delegate (FacebookUser first, FacebookUser second)
            {
                return second.Score.CompareTo(first.Score);
            });

            this.friendsToBeat = new List<FacebookUser>();

            // IndexOf returns -1 if the local user isn't in the list; the loop below then starts
            // at -2, adds nobody, and no friend gets targeted.
            int localUserIndex = filteredLeaderboard.IndexOf(facebookService.Reference.CachedLocalUser);

            if (localUserIndex == 0)
            {
                // Local user is the first one, nothing to do.
                return;
            }

            // Walks from the entry just above the local user to the top: for [A 500, B 300, local
            // 200, C 100] the index is 2 and the list becomes [B, A].
            for (int i = localUserIndex - 1; i >= 0; i--)
            {
                friendsToBeat.Add(filteredLeaderboard[i]);
            }

            this.GetNextFriendToBeat();
        }

        private void GetNextFriendToBeat()
        {
            for (int i = 0; i < friendsToBeat.Count; i++)
            {
                FacebookUser user = friendsToBeat[i];

                // Skips friends already passed, as the score may have changed before the
                // leaderboard loaded.
                if (user.Score > currentPlayerScore)
                {
                    this.nextFriendToBeat = user;
                    Debug.LogFormat("Next friend to be beat is {0} with score of {1}", this.nextFriendToBeat.Name,
                        this.nextFriendToBeat.Score);
                    return;
                }
            }

            // With nobody left ahead, CheckIfBeatFriend returns at once from here on.
            this.nextFriendToBeat = null;
        }
    }
}
