/*
 * Serializable pairing of an enemy ship root object with its renderers.
 */
namespace Pelsara.Galaga.Gameplay.Effect
{
    using UnityEngine;

    [System.Serializable]
    public struct EnemyShipMaterial
    {
        public GameObject root;
        public Renderer[] Renderers;
    }
}
