/*
 * Steps through a configured list of sectors, each an ordered list of gameplay events, starting
 * each event on the gameplay service and moving on when that service reports completion.
 * StartSector sets the position and starts the first event. Every later step comes from the
 * GameplayEventCompleted callback passed to StartStage, StartBoss or StartHyperspace. That
 * callback moves to the next event, then to the next sector, and on the last sector restarts that
 * sector's events. The sector and eventIndexInSector fields form the cursor that these steps and
 * the public queries share.
 */
using System.Collections.Generic;
using UnityEngine;
using Pelsara.Framework.Core.ServiceLocator;
using System;

namespace Pelsara.Galaga.Gameplay.Sector
{
    public class SectorController : MonoBehaviour
    {
        /// <summary>
        /// Receives the zero-based sector index, not SectorNumber.
        /// </summary>
        public delegate void SectorChangeDelegate(int sector);
        public event SectorChangeDelegate OnSectorChangedEvent;

        public delegate void GameplayEventDelegate(GameplayEvent gameplayEvent);
        /// <summary>
        /// Raised only when advancing within a sector. Starting the first event of a sector,
        /// including on a repeat, raises nothing here.
        /// </summary>
        public event GameplayEventDelegate OnStartNextGameplayEvent;

        /// <summary>
        /// Needs at least one sector, each with at least one event, for the first-event lookups in
        /// StartSector, StartNextSector and RepeatCurrentSector.
        /// </summary>
        [SerializeField]
        private List<SectorData> sectorData;
        [SerializeField]
        private StageClearer stageClearer;

        private ServiceReference<GameplayController> gameplayController;
        private int sector;
        private int eventIndexInSector = 0;

        public int Sector
        {
            get
            { return this.sector; }
        }

        /// <summary>
        /// One-based form of Sector, so sector index 0 reads as 1.
        /// </summary>
        public int SectorNumber
        {
            get
            { return this.sector + 1; }
        }

        private SectorData CurrentSector
        {
            get
            { return sectorData[sector]; }
        }

        /// <summary>
        /// Jumps straight to the given zero-based sector with no range check. An index outside
        /// sectorData throws from the CurrentSector list lookup.
        /// </summary>
        public void StartSector(int sector)
        {
            this.sector = sector;
            this.eventIndexInSector = 0;
            GameplayEvent firstEvent = this.CurrentSector.GameplayEvents[this.eventIndexInSector];
            // The event starts before listeners hear of the sector change.
            StartGameplayEvent(firstEvent);

            DispatchSectorChanged();
        }

        private void StartGameplayEvent(GameplayEvent gameplayEvent)
        {
            switch (gameplayEvent)
            {
                case GameplayEvent.Stage:
                    gameplayController.Reference.StartStage(GameplayEventCompleted);
                    break;
                // Hyperspace takes two steps: the stage clearer runs first, and its callback
                // StageCleared then starts hyperspace on the gameplay service.
                case GameplayEvent.Hyperspace:
                    stageClearer.ClearStage(StageCleared);
                    break;
                case GameplayEvent.Boss:
                    gameplayController.Reference.StartBoss(GameplayEventCompleted);
                    break;
                // Any other value, such as None, logs an error and falls back to a stage, so the
                // sequence keeps advancing.
                default:
                    Debug.LogError(string.Format("GameplayEvent {0} not implemented, starting stage instead", gameplayEvent));
                    gameplayController.Reference.StartStage(GameplayEventCompleted);
                    break;
            }
        }

        private void StageCleared()
        {
            gameplayController.Reference.StartHyperspace(GameplayEventCompleted);
        }

        /// <summary>
        /// Completion callback handed to every event start, and the only place the cursor moves
        /// after StartSector. With two sectors of three events each, finishing event 2 of sector 0
        /// moves to sector 1 event 0. Finishing event 2 of sector 1 then restarts sector 1 at event
        /// 0.
        /// </summary>
        private void GameplayEventCompleted()
        {
            if (HasNextGameplayEvent())
            { StartNextGameplayEvent(); }
            else if (HasNextSector())
            { StartNextSector(); }
            else
            { RepeatCurrentSector(); }
        }

        private bool HasNextGameplayEvent()
        {
            return eventIndexInSector + 1 < CurrentSector.GameplayEvents.Count;
        }

        private void StartNextGameplayEvent()
        {
            this.eventIndexInSector++;
            GameplayEvent gameplayEvent = CurrentSector.GameplayEvents[eventIndexInSector];
            StartGameplayEvent(gameplayEvent);
            DispatchStartNextGameEvent(gameplayEvent);
        }

        private bool HasNextSector()
        {
            return sector + 1 < sectorData.Count;
        }

        private void StartNextSector()
        {
            this.sector = GetNextSector();
            this.eventIndexInSector = 0;
            GameplayEvent firstEvent = this.CurrentSector.GameplayEvents[this.eventIndexInSector];
            StartGameplayEvent(firstEvent);

            DispatchSectorChanged();
        }

        /// <summary>
        /// Clamps to the last index: it returns sector + 1 when that sector exists, otherwise the
        /// current sector.
        /// </summary>
        public int GetNextSector()
        {
            if (this.HasNextSector())
            {
                return sector + 1;
            }
            else
            {
                return sector;
            }
        }

        /// <summary>
        /// Replays the current sector from its first event without raising OnSectorChangedEvent.
        /// </summary>
        private void RepeatCurrentSector()
        {
            this.eventIndexInSector = 0;
            GameplayEvent firstEvent = this.CurrentSector.GameplayEvents[this.eventIndexInSector];
            StartGameplayEvent(firstEvent);
        }

        private void DispatchSectorChanged()
        {
            if (OnSectorChangedEvent != null)
            { OnSectorChangedEvent(this.sector); }
        }

        private void DispatchStartNextGameEvent(GameplayEvent gameplayEvent)
        {
            if (OnStartNextGameplayEvent != null)
            { OnStartNextGameplayEvent(gameplayEvent); }
        }

        /// <summary>
        /// Reads the current sector's OneGridStageEach setting, which defaults to 1.
        /// </summary>
        public int GetOneGridStageEach()
        {
            return CurrentSector.OneGridStageEach;
        }

        /// <summary>
        /// Looks forward or back within the current sector only. At index 2 of a three-event
        /// sector, steps 1 gives 3, which is out of range, so the result is None rather than the
        /// next sector's first event. A negative result, such as steps -1 at index 0, also gives
        /// None.
        /// </summary>
        public GameplayEvent GetGameplayEventRelativeToCurrent(int steps)
        {
            int eventIndex = this.eventIndexInSector + steps;
            List<GameplayEvent> gameplayEvents = this.sectorData[sector].GameplayEvents;

            if (eventIndex >= 0 && eventIndex < gameplayEvents.Count)
            {
                return gameplayEvents[eventIndex];
            }
            else
            {
                return GameplayEvent.None;
            }
        }
    }

    /// <summary>
    /// Inspector-editable description of one sector, whose GameplayEvents are played in list order.
    /// </summary>
    [Serializable]
    public class SectorData
    {
        public string SectorName;
        public List<GameplayEvent> GameplayEvents;
        public int OneGridStageEach = 1;
    }
}
