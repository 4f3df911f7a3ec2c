using UnityEngine;

namespace Pelsara.Galaga.Extensions
{
    /// <summary>
    /// Helpers for placing UI over the 3D scene.
    /// </summary>
    public static class RectTransformExtensions
    {
        /// <summary>
        /// The anchored position, relative to the centre of this canvas rect, at which a UI element
        /// anchored to the centre covers the world position as the camera sees it.
        /// </summary>
        public static Vector2 ConvertToUIPosition(this RectTransform canvasRect, Camera camera, Vector3 worldPosition)
        {
            Vector3 viewport = camera.WorldToViewportPoint(worldPosition);
            Vector2 size = canvasRect.sizeDelta;
            return new Vector2((viewport.x - 0.5f) * size.x, (viewport.y - 0.5f) * size.y);
        }
    }
}
