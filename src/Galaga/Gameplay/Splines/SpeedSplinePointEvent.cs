/*
 * Changes the playback speed of an enemy's current movement tween when it reaches the point.
 */
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Splines
{
    public class SpeedSplinePointEvent : BaseSplinePointEvent
    {
        private float speedModifier;

        public override bool CanExecute(EnemyShip enemyShip)
        {
            return true;
        }

        public override void Activate(EnemyShip enemyShip)
        {
            if (speedModifier <= 0)
            {
                return;
            }

            var tween = enemyShip.EnemyShipMovement.CurrentTween;
            // DOTween's timeScale multiplies the tween's speed, so 1.5 plays it 50% faster; this
            // event does not consume a use.
            tween.timeScale = speedModifier;
        }

        public void SetSpeedModifier(float targetSpeedModifier)
        {
            speedModifier = targetSpeedModifier;
        }

        public override void Restart()
        {
            base.Restart();
            // Zero disables the event until SetSpeedModifier gives a positive value.
            speedModifier = 0;
        }
    }
}
