using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Splines;
using System;
using System.Collections;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Stage
{
    /// <summary>
    /// Spawns the enemies of one wave event, one every interval in the event's order, each on its
    /// own copy of the event's path, and reports when the last one is out.
    /// </summary>
    [Serializable]
    public class EnemySpawner
    {
        public delegate void AllEnemiesSpawnedDelegate(EnemySpawner enemySpawner);
        public event AllEnemiesSpawnedDelegate OnAllEnemiesSpawnedEvent;

        private Data.WaveEventConfig waveEventConfig;
        private EnemyGroup enemyGroup;
        private Spline spline;
        private Vector3[] path;
        private Routine spawnRoutine;

        private ServiceReference<GameplayController> gameplayService;

        /// <summary>
        /// The group is built and the spline placed here; spawning begins with the routine on the
        /// next frame, so the caller can subscribe before anything is reported.
        /// </summary>
        public EnemySpawner(Data.WaveEventConfig waveEventConfig)
        {
            this.waveEventConfig = waveEventConfig;
            if (waveEventConfig == null)
            {
                return;
            }

            enemyGroup = new EnemyGroup(waveEventConfig.EnemyRotation);

            // The spline is shared and placed anew by every request, so its points are copied now.
            Vector3 position = gameplayService.Reference.FieldController.GetScreenPosition(waveEventConfig.PathInitialPosition);
            spline = gameplayService.Reference.SplineController.GetSpline(position, waveEventConfig.StartRotationInEuler, waveEventConfig.Spline);
            if (spline == null)
            {
                Debug.LogError("Wave event " + waveEventConfig.Key + " has no spline " + waveEventConfig.Spline);
                return;
            }
            path = (Vector3[])spline.CachedWorldPosition.Clone();

            if (IsValid())
            {
                spawnRoutine = Routine.Start(SpawnEnumerator());
            }
        }

        public EnemyGroup EnemyGroup
        {
            get { return enemyGroup; }
        }

        /// <summary>
        /// False without a spline or without enemies; such a spawner spawns nothing.
        /// </summary>
        public bool IsValid()
        {
            return spline != null && path.Length > 0 && enemyGroup.TotalEnemiesInThisGroup > 0;
        }

        private IEnumerator SpawnEnumerator()
        {
            Enemy.Type[] enemyTypes = waveEventConfig.EnemyRotation;
            float timer = 0f;
            int index = 0;
            while (true)
            {
                // Each enemy is due at index * interval; how late this frame is goes to its path.
                while (index < enemyTypes.Length && timer >= index * waveEventConfig.Interval)
                {
                    SpawnEnemy(enemyTypes[index], timer - index * waveEventConfig.Interval);
                    index++;
                }

                if (index == enemyTypes.Length) { break; }

                yield return null;
                timer += Time.deltaTime;
            }

            if (OnAllEnemiesSpawnedEvent != null)
            {
                OnAllEnemiesSpawnedEvent(this);
            }
        }

        private void SpawnEnemy(Enemy.Type type, float spawnTimeDifference)
        {
            EnemyShip enemyShip = gameplayService.Reference.EnemyManager.SpawnEnemy(type);
            enemyShip.Initialize(waveEventConfig, spline, (Vector3[])path.Clone(), path[0], spawnTimeDifference);
            enemyGroup.AddEnemy(enemyShip);
            // Initialize only queues the actions; they start here.
            enemyShip.ActionController.CheckNextAction();
        }

        /// <summary>
        /// Spawns nothing more; the spawner never reports after this.
        /// </summary>
        public void Stop()
        {
            if (spawnRoutine != null) { spawnRoutine.Stop(); }
            OnAllEnemiesSpawnedEvent = null;
        }
    }
}
