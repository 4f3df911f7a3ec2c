/*
 * Holds a shoot point as a position and a rotation, which Cannon reads relative to its own
 * transform.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Damage
{
    public struct CannonShootPoint
    {
        public Vector3 position;
        public Quaternion rotation;

        public CannonShootPoint(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
    }

}
