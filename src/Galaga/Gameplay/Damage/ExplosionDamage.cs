/*
 * A damage trigger spawned by explosions. Explode shakes the camera, runs every collider in a
 * sphere through the normal trigger handler, scales the visuals and removes itself after
 * visualsDuration seconds.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using System.Collections;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Damage
{
    public class ExplosionDamage : DamageTrigger
    {
        [SerializeField]
        private float visualsDuration = 4f;

        [SerializeField]
        private Transform visuals;

        [SerializeField]
        private LayerMask collisitoMask;

        private ServiceReference<CameraController> cameraController;

        public void Explode(float radius)
        {
            cameraController.Reference.Effects.Shake(.3f, Vector3.one * 2, 15, 40f);

            int convertedCollisionMask = collisitoMask.value;

            // When the mask holds all player layer bits and physics ignores player–enemy
            // collisions, players are taken out of the query, so the explosion follows that
            // setting.
            if ((convertedCollisionMask & Layers.PLAYER_MASK)== Layers.PLAYER_MASK &&
                Physics.GetIgnoreLayerCollision(Layers.PLAYER, Layers.ENEMY))
            {
                convertedCollisionMask &= ~Layers.PLAYER_MASK;
            }

            Collider[] collidersInRange = Physics.OverlapSphere(transform.position, radius, convertedCollisionMask);
            for (int i = 0; i < collidersInRange.Length; i++)
            {
                // Going through OnTriggerEnterEvent keeps the targets filter and CanHitTarget; the
                // null volume is unused there.
                OnTriggerEnterEvent(null, collidersInRange[i]);
            }

            Routine.Start(ExplosionEnumerator(), this);

            if(visuals != null)
            {
                // Visual scale is radius / 5, so a radius of 10 gives a scale of 2.
                visuals.localScale = Vector3.one * radius / 5;
            }
        }

        private IEnumerator ExplosionEnumerator()
        {
            yield return new WaitForSeconds(visualsDuration);
            Remove();
        }

    }
}
