/*
 * Sends an enemy into a dive along a spline chosen for its position and type.
 */
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Ship.Enemy.Actions;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Splines
{
    public class DiveSplinePointEvent : BaseSplinePointEvent
    {
        public override void Activate(EnemyShip enemyShip)
        {
            // Random.value lies between 0 and 1, so a DiveChance of 0.3 dives on about 30% of
            // rolls; a failed roll keeps the use.
            if (Random.value > enemyShip.DiveChance)
            {
                return;
            }

            var spline = gameplayService.Reference.SplineController.GetSpline(enemyShip.transform.position, enemyShip.Type);
            enemyShip.ActionController.OverwriteCurrentActionQueue(new DiveAction(spline, enemyShip.DiveSpeed));
            base.Activate(enemyShip);
        }
    }
}
