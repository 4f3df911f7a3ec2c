/*
 * Makes an explosive bullet detonate on its own, based on its distance from the player ship. Each
 * spawn restarts a routine that compares the bullet's position with the player's every
 * checkInterval seconds. Ahead of the player the bullet explodes when closer than
 * explosingDistance; behind, it explodes when farther than behindPlayerExplosingDistance. Despawn
 * stops the routine.
 */
using System.Collections;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Pooling;
using UnityEngine;
using UnityEngine.Assertions;

namespace Pelsara.Galaga.Gameplay.Damage
{
    [RequireComponent(typeof(ExplosiveBullet))]
    public class AutoExplodeExplosiveBullet : MonoBehaviour, IOnDespawn, IOnSpawn
    {
        [SerializeField]
        private float checkInterval = 0.1f;

        [SerializeField]
        private float explosingDistance = 10.0f;

        [SerializeField]
        private float behindPlayerExplosingDistance = 20.0f;

        private ExplosiveBullet explosiveBullet;

        private ServiceReference<GameplayController> gameplayService = new ServiceReference<GameplayController>();

        private Routine checkDistanceRoutine;

        /// <summary>
        /// Cleared once the bullet detonates, which ends the check loop after its current wait.
        /// </summary>
        private bool active;

        public void OnDespawn()
        {
            if (checkDistanceRoutine != null)
            {
                checkDistanceRoutine.Stop();
            }
        }

        public void OnSpawn()
        {
            active = true;

            if (checkDistanceRoutine != null)
            {
                checkDistanceRoutine.Stop();
            }

            // Any routine left from a previous use is stopped first, so one pooled bullet never
            // runs two checks.
            checkDistanceRoutine = Routine.Start(CheckDistance());
        }

        private void Awake()
        {
            explosiveBullet = GetComponent<ExplosiveBullet>();
        }

        private IEnumerator CheckDistance()
        {
            while(active)
            {
                Vector3 playerPosition = gameplayService.Reference.Player.PlayerShipMovement.transform.position;

                // If we are in front of the player
                if (transform.position.z > playerPosition.z)
                {
                    float distance = Vector3.Distance(transform.position, playerPosition);
                    if (distance < explosingDistance)
                    {
                        active = false;
                       
                        explosiveBullet.OnDoDamage(null);
                    }
                }
                // If we are behind the player
                else
                {
                    float distance = Vector3.Distance(transform.position, playerPosition);
                    // With the default 20, a bullet at (0, 0, -25) behind a ship at the origin is
                    // 25 away and explodes.
                    if (distance > behindPlayerExplosingDistance)
                    {
                        active = false;
                      
                        explosiveBullet.OnDoDamage(null);
                    }
                }

                yield return new WaitForSeconds(checkInterval);
            }
        }
    }
}
