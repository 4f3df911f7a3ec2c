/*
 * Base for actions that fire when an enemy reaches a spline point, limited by a count of remaining
 * uses.
 */
using Pelsara.Framework.Core;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Splines
{
    [System.Serializable]
    public abstract class BaseSplinePointEvent : MonoBehaviour
    {
        private int enemiesCount;
        protected ServiceReference<GameplayController> gameplayService = default(ServiceReference<GameplayController>);

        public virtual bool CanExecute(EnemyShip enemyShip)
        {
            // Restart sets the count to zero, so nothing runs until OverwriteMaxEnemiesThatCanUse
            // gives it a budget; a budget of 2 allows two activations.
            if (enemiesCount <= 0)
            {
                return false;
            }

            return true;
        }

        public virtual void Activate(EnemyShip enemyShip)
        {
            Used();
        }

        public void OverwriteMaxEnemiesThatCanUse(int targetEnemiesCount)
        {
            enemiesCount = targetEnemiesCount;
        }

        protected virtual void Used()
        {
            // Decrements with no floor; CanExecute treats any count at or below zero as exhausted.
            enemiesCount--;
        }

        public virtual void Restart()
        {
            enemiesCount = 0;
        }
    }
}
