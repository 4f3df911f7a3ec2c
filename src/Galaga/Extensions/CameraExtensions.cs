using UnityEngine;

namespace Pelsara.Galaga.Extensions
{
    /// <summary>
    /// Visibility helpers for cameras.
    /// </summary>
    public static class CameraExtensions
    {
        /// <summary>
        /// True when the point is in front of the camera and inside its view, shrunk on each side
        /// by margin (a fraction of the view: 0.05 keeps the outer 5% out).
        /// </summary>
        public static bool IsOnViewSight(this Camera camera, Vector3 worldPosition, Vector2 margin = default(Vector2))
        {
            Vector3 viewport = camera.WorldToViewportPoint(worldPosition);
            return viewport.z > 0f &&
                viewport.x >= margin.x && viewport.x <= 1f - margin.x &&
                viewport.y >= margin.y && viewport.y <= 1f - margin.y;
        }
    }
}
