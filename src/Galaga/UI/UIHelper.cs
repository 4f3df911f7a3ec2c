/*
 * Maps a world point seen by the main camera to a point in front of a canvas's world camera at the
 * same viewport position. It does this by scaling the point in that camera's local space by depth
 * divided by the point's world z.
 */
using UnityEngine;

namespace Pelsara.Galaga.UI
{
    public class UIHelper
    {
        public static Vector3 WorldPositionToUIPosition(Vector3 worldPosition, Canvas canvas, float depth = 100)
        {
            Vector3 viewportPosition = Camera.main.WorldToViewportPoint(worldPosition);
            Vector3 uiPosition = canvas.worldCamera.ViewportToWorldPoint(viewportPosition);
            var cameraLocalPosition = canvas.worldCamera.transform.InverseTransformPoint(uiPosition);
            var depthScale = depth / uiPosition.z;
            cameraLocalPosition *= depthScale;
            uiPosition = canvas.worldCamera.transform.TransformPoint(cameraLocalPosition);
            return uiPosition;
        }
    }
}
