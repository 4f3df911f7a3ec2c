/*
 * Decides when a wave is over and awards its bonus. The wave must have started all its time
 * events, every spawner must have finished spawning, and every enemy group must be empty. Spawners
 * and groups are tracked in lists filled by AddEnemySpawner and emptied by their events. Each
 * removal, plus AllWaveEventsDone and Clear, rechecks the condition. Meeting it adds the bonus
 * score, then runs the callback.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.Score;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Stage
{
    [Serializable]
    public class WaveEndCondition
    {
        private Data.WaveConfig waveData;
        private Action waveEndFunction;

        List<EnemySpawner> activeEnemySpawners = new List<EnemySpawner>();
        List<EnemyGroup> enemyGroups = new List<EnemyGroup>();

        bool allWaveEventsDone;
        /// <summary>
        /// Starts true and turns false for good once any group reports it was not wholly cleared by
        /// the player.
        /// </summary>
        bool playerKilledAllEnemiesInWave = true;

        Vector3 lastEnemyKilledPosition;

        int waveScore;

        int totalEnemies;
        ServiceReference<ScoreController> scoreController;

        public WaveEndCondition(Data.WaveConfig waveData, Action waveEndFunction)
        {
            this.waveData = waveData;
            this.waveEndFunction = waveEndFunction;
        }

        public void AddEnemySpawner(EnemySpawner enemySpawner)
        {
            activeEnemySpawners.Add(enemySpawner);
            enemySpawner.OnAllEnemiesSpawnedEvent += OnAllEnemiesSpawned;

            EnemyGroup enemyGroup = enemySpawner.EnemyGroup;
            enemyGroups.Add(enemyGroup);
            enemyGroup.OnAllEnemiesRemovedEvent += OnAllEnemiesRemoved;

            // Group scores and enemy counts are summed as spawners are added, whatever happens to
            // the enemies later.
            waveScore += enemyGroup.GroupScore;
            totalEnemies += enemyGroup.TotalEnemiesInThisGroup;
        }

        private void OnAllEnemiesSpawned(EnemySpawner enemySpawner)
        {
            activeEnemySpawners.Remove(enemySpawner);
            enemySpawner.OnAllEnemiesSpawnedEvent -= OnAllEnemiesSpawned;

            CheckWaveEndCondition();
        }

        private void OnAllEnemiesRemoved(EnemyGroup enemyGroup, bool playerKilledAllEnemies, Vector3 lastEnemyKilledPosition)
        {
            this.lastEnemyKilledPosition = lastEnemyKilledPosition;

            enemyGroups.Remove(enemyGroup);
            enemyGroup.OnAllEnemiesRemovedEvent -= OnAllEnemiesRemoved;

            playerKilledAllEnemiesInWave = playerKilledAllEnemiesInWave ? playerKilledAllEnemies : false;

            CheckWaveEndCondition();
        }


        public void AllWaveEventsDone()
        {
            allWaveEventsDone = true;

            CheckWaveEndCondition();
        }

        private void CheckWaveEndCondition()
        {
            // The flag check comes first, so removals before the last event starts never end the
            // wave early.
            if (allWaveEventsDone && activeEnemySpawners.Count == 0 && enemyGroups.Count == 0) { ConditionMet(); }
        }

        private void ConditionMet()
        {
            CheckAndAddWaveScore();

            if (waveEndFunction != null) { waveEndFunction(); }
        }

        private void CheckAndAddWaveScore()
        {
            // The bonus is half the summed group score with integer division: groups worth 150 and
            // 151 sum to 301, and 150 is added at the last kill position. A wave with a single
            // enemy gets no bonus.
            if (playerKilledAllEnemiesInWave && totalEnemies > 1)
            {
                scoreController.Reference.AddWaveScore(waveScore / 2, lastEnemyKilledPosition);
            }
        }

        public void Stop()
        {
            waveEndFunction = null;

            ClearEnemySpawnersAndGroups();
        }

        public void Clear()
        {
            ClearEnemySpawnersAndGroups();

            // Unlike Stop, the callback is kept, so clearing after all events have started ends
            // the wave at once.
            CheckWaveEndCondition();
        }

        void ClearEnemySpawnersAndGroups()
        {
            for (int i = 0; i < activeEnemySpawners.Count; i++)
            {
                var enemySpawner = activeEnemySpawners[i];
                // Unsubscribing before each Stop keeps any event raised by Stop from reaching the
                // handlers, which would remove entries from the list being walked by index.
                enemySpawner.OnAllEnemiesSpawnedEvent -= OnAllEnemiesSpawned;
                enemySpawner.Stop();
            }
            activeEnemySpawners.Clear();

            for (int i = 0; i < enemyGroups.Count; i++)
            {
                var enemyGroup = enemyGroups[i];
                enemyGroup.OnAllEnemiesRemovedEvent -= OnAllEnemiesRemoved;
                enemyGroup.Stop();
            }
            enemyGroups.Clear();
        }
    }
}
