/*
 * Halts an enemy's current movement tween for pauseTime seconds, then resumes it.
 */
using DG.Tweening;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using System.Collections;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Splines
{
    public class PauseSplinePointEvent : BaseSplinePointEvent
    {
        [SerializeField] private float pauseTime;

        public override bool CanExecute(EnemyShip enemyShip)
        {
            // Depends only on pauseTime, not on the shared use count; Activate does not consume a
            // use either.
            return pauseTime > 0;
        }

        public override void Activate(EnemyShip enemyShip)
        {
            Routine.Start(PauseRoutine(enemyShip, pauseTime));
        }

        private IEnumerator PauseRoutine(EnemyShip enemyShip, float time)
        {
            enemyShip.EnemyShipMovement.CurrentTween.Pause();
            yield return Routine.WaitForSeconds(time);
            // TogglePause resumes the tween because it was paused above.
            enemyShip.EnemyShipMovement.CurrentTween.TogglePause();
        }
    }
}
