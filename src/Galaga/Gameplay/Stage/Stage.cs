/*
 * Runs one stage's waves in order. Each wave is built from the next entry of the stage config and
 * starts as soon as it is created. Its completion callback schedules the following wave 0.2
 * seconds later through a routine. Once the index passes the last wave, the owner's completion
 * callback runs and the current wave is cleared. Stop halts both the pending delay and the running
 * wave.
 */
using Pelsara.Framework.Routines;
using System;
using System.Linq;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Stage
{
    [Serializable]
    public class Stage
    {
        private Data.StageConfig stageData;
        private Action stageComplete;
        private Wave currentWave;
        private Routine waitRoutine;

        /// <summary>
        /// Starts at -1 so the first StartNextWave lands on index 0; with no waves, StartWaves
        /// calls stageComplete at once.
        /// </summary>
        private int waveIndex = -1;

        public Stage(Data.StageConfig stageData, Action stageComplete)
        {
            this.stageData = stageData;
            this.stageComplete = stageComplete;
        }

        public enum Type { Clear, Grid, Boss };

        public Wave CurrentWave { get { return currentWave; } }
        public Data.StageConfig StageData { get { return stageData; } }

        public void StartWaves()
        {
            StartNextWave();
        }

        private void StartNextWave()
        {
            waveIndex++;
            if (waveIndex == stageData.Waves.Count)
            {
                stageComplete();
                currentWave = null;
            }
            else
            {
                currentWave = new Wave(stageData.Waves[waveIndex], WaveDone);
            }
        }

        private void WaveDone()
        {
            if (waitRoutine != null) { waitRoutine.Stop(); }
            waitRoutine = Routine.WaitForSeconds(0.2f, StartNextWave);
        }

        public void Stop()
        {
            if (waitRoutine != null) { waitRoutine.Stop(); }
            if (currentWave != null) { currentWave.Stop(); }
        }

        public void EndCurrentWaveEvents()
        {
            if (currentWave != null) { currentWave.EndCurrentStartedWaveTimeEvents(); }
        }
    }

}
