/*
 * Plays one wave, starting as soon as it is constructed. A per-frame routine starts the wave's
 * time events in order, each after its own delay counted from the previous one. It creates an
 * enemy spawner for each event and hands valid spawners to a WaveEndCondition, which calls the
 * completion callback once everything has spawned and been removed. Alongside the schedule, the
 * routine shows border warnings for events whose paths start with z below 10, pushing every event
 * back when the first warning falls within WARNING_DELAY of the wave start.
 */
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.UI.InGame;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Stage
{
    [Serializable]
    public class Wave
    {
        private const float WARNING_DELAY = 0.5f;

        private Data.WaveConfig waveData;
        private WaveEndCondition waveEndCondition;

        Routine updateRoutine;

        Framework.Core.ServiceLocator.ServiceReference<GameplayController> gameplayService;
        Framework.Core.ServiceLocator.ServiceReference<MessageDisplayController> messageService;

        /// <summary>
        /// Holds the last event GetNextWarning examined, exposed through WaveTimeEvent; it is not
        /// necessarily the event most recently started.
        /// </summary>
        WaveTimeEventConfig waveTimeEvent;

        public Wave(Data.WaveConfig waveData, Action waveComplete)
        {
            this.waveData = waveData;
            waveEndCondition = new WaveEndCondition(waveData, waveComplete);
            Start();
        }

        public Data.WaveTimeEventConfig WaveTimeEvent { get { return waveTimeEvent; } }

        public Data.WaveConfig WaveData { get { return waveData; } }

        private void Start()
        {
            if (updateRoutine != null) { updateRoutine.Stop(); }
            updateRoutine = Routine.Start(UpdateEnumerator());
        }

        IEnumerator UpdateEnumerator()
        {
            int waveTimeEventIndex = 0;
            float timer = 0;
            // Index 0 is read without a check, so the wave config needs at least one time event.
            Data.WaveTimeEventConfig nextWaveTimeEvent = waveData.WaveTimeEvents[waveTimeEventIndex];
            // nextEventTime is cumulative: each event's Time is added when that event becomes
            // next, so delays 1 and 2 start events at 1 and 3 seconds.
            float nextEventTime = nextWaveTimeEvent.Time;

            int warningIndex;
            float nextWarningTime;
            Vector3 warningLocation;
            bool warningLeft = GetNextWarning(0, out warningIndex, out nextWarningTime, out warningLocation);

            // Example: a first warning due at 0 is under WARNING_DELAY, so every event is pushed
            // back by 0.5 seconds and the first one starts half a second after its warning.
            if (warningLeft && nextWarningTime < WARNING_DELAY)
            {
                nextEventTime += WARNING_DELAY - nextWarningTime;
            }

            while (true)
            {
                if (timer >= nextEventTime)
                {
                    // At most one event starts per frame, so events due in the same frame start on
                    // consecutive frames.
                    StartWaveTimeEvent(nextWaveTimeEvent);

                    waveTimeEventIndex++;
                    if (waveTimeEventIndex == waveData.WaveTimeEvents.Count)
                    {
                        // A warning due with the last event is shown before the loop ends.
                        if (warningLeft) { SendWaveWarning(warningLocation); }
                        break;
                    }
                    nextWaveTimeEvent = waveData.WaveTimeEvents[waveTimeEventIndex];
                    nextEventTime += nextWaveTimeEvent.Time;
                }

                // Warning times are the events' start times from the wave start, before the shift.
                if (warningLeft && timer >= nextWarningTime)
                {
                    SendWaveWarning(warningLocation);
                    // Searching resumes after the event just warned about, and only one warning is
                    // sent per frame.
                    warningLeft = GetNextWarning(warningIndex, out warningIndex, out nextWarningTime, out warningLocation); 
                }

                yield return null;
                // The timer advances after the yield, so the first pass runs with timer 0 and a
                // zero-delay event starts immediately.
                timer += Time.deltaTime;
            }
            waveEndCondition.AllWaveEventsDone();
        }

        private void StartWaveTimeEvent(Data.WaveTimeEventConfig waveTimeEventData)
        {
            EnemySpawner enemySpawner = new EnemySpawner(waveTimeEventData.WaveEventConfig);
            // Invalid spawners are dropped here and so never hold the wave open.
            if(enemySpawner.IsValid())
            {
                waveEndCondition.AddEnemySpawner(enemySpawner);
            }
        }

        public void Stop()
        {
            if (updateRoutine != null) { updateRoutine.Stop(); }

            // The end condition's Stop drops the completion callback, so a stopped wave never
            // reports done to its Stage.
            waveEndCondition.Stop();
        }

        /// <summary>
        /// Finds the first event from index whose path starts with z below 10 and reports its start
        /// time (its delay summed with those before it), start position and the index to search from
        /// next.
        /// </summary>
        private bool GetNextWarning(int index, out int warningIndex, out float time, out Vector3 location)
        {
            location = Vector3.zero;
            time = 0f;
            warningIndex = 0;
            for (int i = index; i < waveData.WaveTimeEvents.Count; i++)
            {
                waveTimeEvent = waveData.WaveTimeEvents[i];
                Vector3 pos = gameplayService.Reference.FieldController.GetScreenPosition(waveTimeEvent.WaveEventConfig.PathInitialPosition);
                Splines.Spline spline = gameplayService.Reference.SplineController.GetSpline(
                    pos,
                    waveTimeEvent.WaveEventConfig.StartRotationInEuler,
                    waveTimeEvent.WaveEventConfig.Spline
                );

                Vector3 initialPos = spline.GetInitialPosition();
                if (initialPos.z < 10f)
                {
                    for (int j = 0; j <= i; j++) { time += waveData.WaveTimeEvents[j].Time; }
                    location = initialPos;
                    warningIndex = i + 1;
                    return true;
                }
            }
            return false;
        }

        private void SendWaveWarning(Vector3 location)
        {
            // Negative x warns on the left border; zero or positive x warns on the right.
            BorderWarningPosition warnPos = location.x < 0 ? BorderWarningPosition.Left : BorderWarningPosition.Right;
            messageService.Reference.ShowBorderWarning(warnPos);
        }

        public void EndCurrentStartedWaveTimeEvents()
        {
            // Stops the spawners and groups started so far and rechecks the end condition; the
            // routine keeps starting any later events.
            waveEndCondition.Clear();
        }
    }
}
