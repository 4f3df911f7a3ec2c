/*
 * Keeps one current mission alive across sessions. Awake rebuilds the saved mission by ID, or
 * picks a new one when none is saved or an unfinished one has expired, then starts a timer for the
 * time left. When the timer ends, an unfinished or claimed mission is replaced, while a completed
 * but unclaimed one stays. Replacing cleans up the old mission, resets and saves the new one,
 * restarts the timer and raises OnNewMissionEvent.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Pelsara.Galaga.Metagame.Missions
{
    public class MissionService : MonoBehaviour
    {
        public delegate void NewMissionDelegate(Mission mission);

        public event NewMissionDelegate OnNewMissionEvent;

        private readonly ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceReference<IPlayerSaveDataService>();
        private readonly ServiceReference<ConfigService> configService = new ServiceReference<ConfigService>();

        private MissionFactory missionFactory = new MissionFactory();

        private Mission mission;
        private Routine missionEndRoutine;

        private void Awake()
        {
            var playerSaveData = playerSaveDataService.Reference.GetPlayerSaveData();

            var missionID = playerSaveData.MissionData.MissionID;

            if (string.IsNullOrEmpty(missionID))
            {
                AssignNewMission();
            }
            else
            {
                mission = missionFactory.GetMission(missionID);

                // A completed mission is kept even when its window has passed; only an unfinished,
                // expired one is replaced.
                if (!mission.IsCompleted())
                {
                    var timeRemaining = mission.GetTimeRemaining();
                    if (timeRemaining.TotalSeconds <= 0)
                    {
                        AssignNewMission();
                    }
                }
            }
            // After AssignNewMission this restarts the timer that method already started;
            // StartMissionEndRoutine stops the earlier one first.
            StartMissionEndRoutine((int)mission.GetTimeRemaining().TotalSeconds);
        }

        private void AssignNewMission()
        {
            string previousMissionID = string.Empty;
            if (mission != null)
            {
                previousMissionID = mission.GetID();
                mission.CleanUp();
            }
            var missionsConfig = configService.Reference.Config.MissionsConfig;
            // The previous ID is passed in, and it is empty on the first assignment.
            var randomMissionID = missionsConfig.GetRandomMissionID(previousMissionID, 10);

            mission = missionFactory.GetMission(randomMissionID);
            // Reset zeroes progress and opens a new window in the shared saved record.
            mission.Reset();
            playerSaveDataService.Reference.Save();
            StartMissionEndRoutine((int)mission.GetTimeRemaining().TotalSeconds);
            DispatchOnNewMissionEvent();
        }

        private void StartMissionEndRoutine(int seconds)
        {
            if (missionEndRoutine != null)
            {
                missionEndRoutine.Stop();
            }
            // The delay is whole seconds cut from a TimeSpan, so it can be up to a second short.
            // It is 0 once the window has passed.
            missionEndRoutine = Routine.WaitForSeconds(seconds, true, MissionTimeOver);
        }

        private void MissionTimeOver()
        {
            // A completed but unclaimed mission is left in place. ClaimMission restarts the timer,
            // with 0 seconds if time is already up, so the claimed mission is then replaced.
            if (!mission.IsCompleted())
            {
                AssignNewMission();
            }
            else if (mission.IsClaimed())
            {
                AssignNewMission();
            }
        }
        private void DispatchOnNewMissionEvent()
        {
            if (OnNewMissionEvent != null)
            {
                OnNewMissionEvent(mission);
            }
        }

        public Mission GetCurrentMission()
        {
            return mission;
        }

        public void ClaimMission()
        {
            if (!mission.IsCompleted())
            {
                Debug.LogError("Cannot claim a mission that is not completed");
                return;
            }
            mission.Claim();
            StartMissionEndRoutine((int) mission.GetTimeRemaining().TotalSeconds);
        }
    }
}
