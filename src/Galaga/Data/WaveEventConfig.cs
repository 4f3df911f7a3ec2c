using Pelsara.Galaga.Gameplay.Ship.Enemy;
using UnityEngine;

namespace Pelsara.Galaga.Data
{
    /// <summary>
    /// One group of enemies entering the field: the spline they follow from a named start position,
    /// its rotation, the enemy types in spawn order and the seconds between two spawns.
    /// </summary>
    public class WaveEventConfig
    {
        /// <summary>
        /// FullSpline ships fly the whole spline and leave; Grid ships take a grid slot at its end.
        /// </summary>
        public enum Type
        {
            FullSpline,
            Grid
        }

        private Type waveEventType;
        private string key;
        private string spline;
        private float interval;
        private Vector3 startRotationInEuler;
        private Vector2 pathInitialPosition;
        private string pathInitialPositionName;
        private Enemy.Type[] enemyRotation = new Enemy.Type[0];

        public Type WaveEventType
        {
            get { return waveEventType; }
        }

        public string Key
        {
            get { return key; }
        }

        /// <summary>
        /// Name of the spline in the SplineController.
        /// </summary>
        public string Spline
        {
            get { return spline; }
        }

        public float Interval
        {
            get { return interval; }
        }

        public Vector3 StartRotationInEuler
        {
            get { return startRotationInEuler; }
        }

        /// <summary>
        /// Viewport position (0 to 1 on each axis) the spline is placed at.
        /// </summary>
        public Vector2 PathInitialPosition
        {
            get { return pathInitialPosition; }
        }

        public Enemy.Type[] EnemyRotation
        {
            get { return enemyRotation; }
        }

        public void SetWaveEventType(Type type)
        {
            waveEventType = type;
        }

        public void SetKey(string targetKey)
        {
            key = targetKey;
        }

        public void SetSpline(string splineName)
        {
            spline = splineName;
        }

        public void SetInterval(float targetInterval)
        {
            interval = targetInterval;
        }

        public void SetStartRotation(Vector3 eulerRotation)
        {
            startRotationInEuler = eulerRotation;
        }

        public void SetInitialPosition(Vector2 viewportPosition, string positionName)
        {
            pathInitialPosition = viewportPosition;
            pathInitialPositionName = positionName;
        }

        public void SetEnemyRotation(Enemy.Type[] enemyTypes)
        {
            enemyRotation = enemyTypes;
        }
    }
}
