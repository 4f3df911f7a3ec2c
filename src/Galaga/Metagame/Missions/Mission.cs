/*
 * Base for timed missions whose progress lives in a shared MissionData. Subclasses store their
 * config and then call ChildInitialized, which subscribes them to game events unless the goal is
 * already met. Their handlers add to progress and call CheckForCompletion, which unsubscribes and
 * raises OnObjectiveCompletedEvent once. Reset opens a fresh day-long window and saves.
 */
using Pelsara.Galaga.Data;
using Pelsara.Framework.Localization.UI;
using System;
using UnityEngine;
using Pelsara.Galaga.Data.Missions;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.PlayerData;
using System.Runtime.CompilerServices;

namespace Pelsara.Galaga.Metagame.Missions
{
    public abstract class Mission
    {
        public delegate void ObjectiveCompletedDelegate(Mission mission);

        private readonly ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceReference<IPlayerSaveDataService>();

        public enum Type
        {
            Kill,
            Collect,
            RescueFriend
        }
        
        public event ObjectiveCompletedDelegate OnObjectiveCompletedEvent;

        protected readonly MissionData missionData;
        private readonly GenericMissionConfig missionConfig;

        /// <summary>
        /// Per instance and not saved, so it stops the completed event from firing twice in one
        /// run.
        /// </summary>
        private bool hasBeenCompleted = false;

        public Mission(MissionData missionData, GenericMissionConfig missionConfig)
        {
            this.missionData = missionData;
            this.missionConfig = missionConfig;

            // Writes the config's ID into the save data, so a later load can rebuild this mission
            // by that ID.
            missionData.MissionID = GetID();
        }

        protected abstract void StartTrackingProgress();
        protected abstract void StopTrackingProgress();
        public abstract int GetGoalAmount();

        protected void DispatchOnObjectiveCompletedEvent()
        {
            if (OnObjectiveCompletedEvent != null)
            {
                OnObjectiveCompletedEvent(this);
            }
        }

        protected void ChildInitialized()
        {
            if (!IsCompleted())
            {
                StartTrackingProgress();
            }
        }

        public void Reset()
        {
            missionData.Claimed = false;
            missionData.Progress = 0;
            missionData.StartTime = DateTime.Now.Date.Ticks;
            // StartTime is today's local midnight. The end is one second after the next midnight,
            // so a reset at 15:00 ends at 00:00:01 the next day.
            missionData.EndTime = DateTime.Now.Date.AddDays(1).AddSeconds(1).Ticks;
            playerSaveDataService.Reference.Save();
        }

        protected void CheckForCompletion()
        {
            if (hasBeenCompleted)
            {
                return;
            }

            if (!IsCompleted())
            {
                return;
            }

            // Tracking stops before the event is raised, so later game events no longer change
            // progress.
            StopTrackingProgress();
            hasBeenCompleted = true;
            DispatchOnObjectiveCompletedEvent();
        }

        public virtual void CleanUp()
        {
            StopTrackingProgress();
            missionData.Progress = 0;
        }

        public bool IsCompleted()
        {
            return GetProgressAmount() >= GetGoalAmount();
        }

        public bool IsClaimed()
        {
            return missionData.Claimed;
        }

        public float GetProgressFraction()
        {
            // Capped at 1 because progress can pass the goal; 7 of 5 gives 1.
            return Mathf.Min((float) GetProgressAmount() / (float) GetGoalAmount(), 1f);
        }

        public int GetProgressAmount()
        {
            return missionData.Progress;
        }

        public TimeSpan GetTimeRemaining()
        {
            // This reduces to EndTime minus now; for a window ending at 00:00:01, a check at 18:00
            // leaves about six hours. Negative results are clamped to zero.
            var timeInTicksRemaining = missionData.EndTime - missionData.StartTime - (DateTime.Now.Ticks - missionData.StartTime);
            timeInTicksRemaining = Math.Max(0, timeInTicksRemaining);

            return new TimeSpan(timeInTicksRemaining);
        }

        public string GetID()
        {
            return missionConfig.MissionID;
        }

        private string GetGoalAmountAsString()
        {
            return GetGoalAmount().ToString();
        }

        public GameObject GetVisualPrefab()
        {
            return missionConfig.VisualPrefab;
        }

        public void Claim()
        {
            missionData.Claimed = true;
        }

        /// <summary>
        /// Sets progress to the goal and runs the normal completion path, so the completed event
        /// fires as it would in play.
        /// </summary>
        public void CheatComplete()
        {
            missionData.Progress = GetGoalAmount();
            CheckForCompletion();
        }

        public LocalizationKey GetLocalizationKey()
        {
            return new LocalizationKey(missionConfig.LocalizationKey, GetGoalAmountAsString);
        }
    }
}
