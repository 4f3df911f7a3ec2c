using UnityEngine;

namespace Pelsara.Galaga.UI
{
    public class UIHelper
    {
        /// <summary>
        /// Maps a point seen by Camera.main onto the same viewport point of the canvas camera, then
        /// scales it along the camera ray. depth is the world-space z it scales against, so it
        /// assumes the canvas camera sits near z 0 facing +z.
        /// </summary>
        public static Vector3 WorldPositionToUIPosition(Vector3 worldPosition, Canvas canvas, float depth = 100)
        {
            Vector3 pos = Camera.main.WorldToViewportPoint(worldPosition);
            Vector3 WorldObject_ScreenPosition = canvas.worldCamera.ViewportToWorldPoint(pos);
            var pos1 = canvas.worldCamera.transform.InverseTransformPoint(WorldObject_ScreenPosition);
            var f = depth / WorldObject_ScreenPosition.z;
            pos1 *= f;
            WorldObject_ScreenPosition = canvas.worldCamera.transform.TransformPoint(pos1);
            return WorldObject_ScreenPosition;
        }
    }
}
