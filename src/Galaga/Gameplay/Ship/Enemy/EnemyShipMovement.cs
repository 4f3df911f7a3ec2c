using System;
using DG.Tweening;
using Pelsara.Galaga.Gameplay.Splines;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Enemy
{
    /// <summary>
    /// Moves an enemy along a path at a steady speed in units per second, turned the way it flies.
    /// Along a spline it also runs the point events of each point the ship passes.
    /// </summary>
    public class EnemyShipMovement : BaseShipMovement
    {
        /// <summary>
        /// How far ahead on the path, as a fraction of its length, the ship looks.
        /// </summary>
        private const float LOOK_AHEAD = 0.01f;

        private Tween currentTween;
        private EnemyShip enemyShip;

        /// <summary>
        /// The last movement started; it stays set after it ends or is stopped.
        /// </summary>
        public Tween CurrentTween
        {
            get { return currentTween; }
        }

        private void Awake()
        {
            enemyShip = GetComponent<EnemyShip>();
        }

        /// <summary>
        /// A pooled ship that is put away stops moving, so its path cannot finish while it waits.
        /// </summary>
        private void OnDisable()
        {
            StopCurrentMovement();
        }

        /// <summary>
        /// Stops the current movement where it is, without its completion callback.
        /// </summary>
        public void StopCurrentMovement()
        {
            currentTween.Kill();
        }

        /// <summary>
        /// Follows the path from the ship's current position. With local set the points are in the
        /// parent's space.
        /// </summary>
        public void MoveTo(Vector3[] path, float speed, bool local, PathType pathType, Action onComplete)
        {
            StopCurrentMovement();
            Tweener tween = local ? transform.DOLocalPath(path, speed, pathType) : transform.DOPath(path, speed, pathType);
            currentTween = tween.SetSpeedBased().SetEase(Ease.Linear).SetLookAt(LOOK_AHEAD).OnComplete(() =>
            {
                if (onComplete != null)
                    onComplete();
            });
        }

        /// <summary>
        /// Follows the spline's path (a copy of its points), running the events of point i when
        /// path[i] is passed.
        /// </summary>
        public void MoveTo(Spline spline, Vector3[] path, float speed, bool local, Action onComplete)
        {
            MoveTo(path, speed, local, PathType.CatmullRom, onComplete);
            // Waypoint 0 is where the ship started; waypoint i + 1 is path[i].
            currentTween.OnWaypointChange(waypoint =>
            {
                foreach (BaseSplinePointEvent pointEvent in spline.GetPointEvents(waypoint - 1))
                {
                    if (pointEvent.CanExecute(enemyShip))
                        pointEvent.Activate(enemyShip);
                }
            });
        }

        /// <summary>
        /// Jumps the current movement the given seconds ahead, as if it had started that much
        /// earlier.
        /// </summary>
        public void AddTime(float seconds)
        {
            currentTween.Goto(currentTween.Elapsed() + seconds, true);
        }
    }
}
