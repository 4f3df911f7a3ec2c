using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Stage
{
    /// <summary>
    /// The ships of one wave event. It knows its size and score before the first ship spawns, and
    /// reports once every ship of it has been destroyed or has left the field; when the player shot
    /// them all, it pays the group score as a bonus.
    /// </summary>
    public class EnemyGroup
    {
        public delegate void AllEnemiesRemovedDelegate(EnemyGroup enemyGroup, bool playerKilledAllEnemies, Vector3 lastEnemyKilledPosition);
        public event AllEnemiesRemovedDelegate OnAllEnemiesRemovedEvent;

        private List<EnemyShip> enemyShips = new List<EnemyShip>();
        private int totalEnemiesInThisGroup;
        private int groupScore;
        private int removedEnemies;
        private bool playerKilledAllEnemies = true;
        private Vector3 lastEnemyKilledPosition;

        private ServiceReference<ScoreController> scoreController;

        /// <summary>
        /// The group score is the sum of the current sector's ship scores of the given types.
        /// </summary>
        public EnemyGroup(Enemy.Type[] enemyTypes)
        {
            totalEnemiesInThisGroup = enemyTypes.Length;
            for (int i = 0; i < enemyTypes.Length; i++)
            {
                groupScore += scoreController.Reference.GetShipScore(enemyTypes[i]);
            }
        }

        public int GroupScore
        {
            get { return groupScore; }
        }

        public int TotalEnemiesInThisGroup
        {
            get { return totalEnemiesInThisGroup; }
        }

        public void AddEnemy(EnemyShip enemyShip)
        {
            enemyShips.Add(enemyShip);
            enemyShip.OnShipDestroyedEvent += OnShipDestroyed;
        }

        /// <summary>
        /// A ship that leaves the field instead of being shot loses the group its bonus.
        /// </summary>
        private void OnShipDestroyed(EnemyShip enemyShip, Enemy.RemoveCause removeCause)
        {
            enemyShip.OnShipDestroyedEvent -= OnShipDestroyed;
            enemyShips.Remove(enemyShip);
            removedEnemies++;

            if (removeCause == Enemy.RemoveCause.Destroyed)
            {
                lastEnemyKilledPosition = enemyShip.transform.position;
            }
            else
            {
                playerKilledAllEnemies = false;
            }

            if (removedEnemies == totalEnemiesInThisGroup)
            {
                AllEnemiesRemoved();
            }
        }

        private void AllEnemiesRemoved()
        {
            if (playerKilledAllEnemies)
            {
                scoreController.Reference.AddGroupScore(groupScore, lastEnemyKilledPosition);
            }

            if (OnAllEnemiesRemovedEvent != null)
            {
                OnAllEnemiesRemovedEvent(this, playerKilledAllEnemies, lastEnemyKilledPosition);
            }
        }

        /// <summary>
        /// Stops following the ships; the group never reports after this.
        /// </summary>
        public void Stop()
        {
            for (int i = 0; i < enemyShips.Count; i++)
            {
                enemyShips[i].OnShipDestroyedEvent -= OnShipDestroyed;
            }
            enemyShips.Clear();
            OnAllEnemiesRemovedEvent = null;
        }
    }
}
