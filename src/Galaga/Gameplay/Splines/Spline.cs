using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Splines
{
    /// <summary>
    /// A path through this object's children, in sibling order. The children may carry
    /// BaseSplinePointEvent components that act on the ships reaching them. The world positions
    /// of the points are cached each time the spline is placed.
    /// </summary>
    public class Spline : MonoBehaviour
    {
        private Vector3[] cachedWorldPosition;

        /// <summary>
        /// World positions of the points as of the last placement; shared, so copy before changing.
        /// </summary>
        public Vector3[] CachedWorldPosition
        {
            get
            {
                if (cachedWorldPosition == null) { UpdateCachedWorldPosition(); }
                return cachedWorldPosition;
            }
        }

        /// <summary>
        /// World position of the first point, or of the spline itself when it has no points.
        /// </summary>
        public Vector3 GetInitialPosition()
        {
            return CachedWorldPosition.Length > 0 ? CachedWorldPosition[0] : transform.position;
        }

        /// <summary>
        /// The point events on the point at the index; none past the last point.
        /// </summary>
        public BaseSplinePointEvent[] GetPointEvents(int pointIndex)
        {
            if (pointIndex < 0 || pointIndex >= transform.childCount)
            {
                return new BaseSplinePointEvent[0];
            }
            return transform.GetChild(pointIndex).GetComponents<BaseSplinePointEvent>();
        }

        /// <summary>
        /// Moves and turns the spline, then caches its points' new world positions.
        /// </summary>
        public void Place(Vector3 position, Vector3 eulerRotation)
        {
            transform.position = position;
            transform.rotation = Quaternion.Euler(eulerRotation);
            UpdateCachedWorldPosition();
        }

        private void UpdateCachedWorldPosition()
        {
            cachedWorldPosition = new Vector3[transform.childCount];
            for (int i = 0; i < cachedWorldPosition.Length; i++)
            {
                cachedWorldPosition[i] = transform.GetChild(i).position;
            }
        }
    }
}
