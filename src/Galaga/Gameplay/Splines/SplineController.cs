using Pelsara.Galaga.Gameplay.Ship.Enemy;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Pelsara.Galaga.Gameplay.Splines
{
    /// <summary>
    /// Holds the splines (its Spline children, found by name), the named start positions of the
    /// wave events and the dive splines of each enemy type. A spline handed out is placed where it
    /// was asked for, so it is shared: callers copy its points.
    /// </summary>
    public class SplineController : MonoBehaviour
    {
        /// <summary>
        /// A start position by name, in viewport coordinates (0 to 1 on each axis).
        /// </summary>
        [Serializable]
        public class SplinePosition
        {
            public string Name;
            public Vector2 ViewportPosition;
        }

        #region Serialized Fields
        [SerializeField]
        private List<SplinePosition> positions = new List<SplinePosition>();
        [SerializeField]
        private EnemySplineConfig[] enemySplines = new EnemySplineConfig[0];
        #endregion

        private Dictionary<string, Spline> splinesByName;

        /// <summary>
        /// Places the named spline at the world position with the rotation and returns it; null,
        /// after an error, when there is no such spline.
        /// </summary>
        public Spline GetSpline(Vector3 position, Vector3 eulerRotation, string splineName)
        {
            if (splinesByName == null)
            {
                splinesByName = new Dictionary<string, Spline>();
                foreach (Spline child in GetComponentsInChildren<Spline>(true))
                {
                    splinesByName[child.name] = child;
                }
            }

            Spline spline;
            if (splineName == null || !splinesByName.TryGetValue(splineName.Trim(), out spline))
            {
                Debug.LogError("Can't find spline " + splineName);
                return null;
            }

            spline.Place(position, eulerRotation);
            return spline;
        }

        /// <summary>
        /// A dive spline for the enemy type, picked at random among the type's splines and placed at
        /// the position; it is mirrored (turned 180 degrees about z) when its settings ask for that
        /// on the side of the field the position is on. Null when the type has no dive spline.
        /// </summary>
        public Spline GetSpline(Vector3 position, Enemy.Type enemyType)
        {
            for (int i = 0; i < enemySplines.Length; i++)
            {
                EnemySplineConfig config = enemySplines[i];
                if (config.type != enemyType || config.splines == null || config.splines.Length == 0)
                {
                    continue;
                }

                EnemySplineSettings settings = config.splines[Random.Range(0, config.splines.Length)];
                bool mirrored = position.x < 0 ? settings.mirroredOnLeft : settings.mirroredOnRight;
                return GetSpline(position, mirrored ? new Vector3(0, 0, -180) : Vector3.zero, settings.Name);
            }

            return null;
        }

        /// <summary>
        /// The viewport position with that name; the bottom left corner, after an error, when none
        /// has it.
        /// </summary>
        public Vector2 GetPositionByName(string positionName)
        {
            string cleanName = positionName == null ? string.Empty : positionName.Trim();
            SplinePosition position = positions.Find(p => p.Name == cleanName);
            if (position == null)
            {
                Debug.LogError("Can't find spline position " + positionName);
                return Vector2.zero;
            }
            return position.ViewportPosition;
        }
    }
}
