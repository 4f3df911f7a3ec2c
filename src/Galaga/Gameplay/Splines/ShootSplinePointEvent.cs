/*
 * Fires the enemy's cannon when a ShootChance roll succeeds, and spends one use only when it
 * fires.
 */
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Splines
{
    public class ShootSplinePointEvent : BaseSplinePointEvent
    {
        public override void Activate(EnemyShip enemyShip)
        {
            if (Random.value > enemyShip.ShootChance)
            {
                return;
            }

            enemyShip.Cannon.Shoot();
            base.Used();
        }
    }
}
