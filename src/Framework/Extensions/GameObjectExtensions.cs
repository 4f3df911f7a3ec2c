using UnityEngine;

namespace Pelsara.Framework.Extensions
{
    /// <summary>
    /// Layer helpers for GameObjects.
    /// </summary>
    public static class GameObjectExtensions
    {
        /// <summary>
        /// True when the object's layer is one of the layers in the mask.
        /// </summary>
        public static bool IsInLayerMask(this GameObject gameObject, LayerMask layerMask)
        {
            return (layerMask.value & (1 << gameObject.layer)) != 0;
        }

        /// <summary>
        /// Puts the object and all of its children, inactive ones included, on the given layer.
        /// </summary>
        public static void SetLayerRecursive(this GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
            {
                child.gameObject.SetLayerRecursive(layer);
            }
        }
    }
}
