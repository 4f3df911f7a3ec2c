/*
 * Drives a set of continuous lasers for the slot config's duration, recomputing each beam every
 * frame. Each laser sphere-casts along its forward direction up to the configured length. A hit
 * the main camera can see cuts the beam, its tip and its particle emission to the hit distance;
 * otherwise they run at full length. Damage goes to hit targets whose type is listed, at most once
 * per hit interval. The ship's cannon shot count is zeroed while the ability is active and set to
 * 1 on deactivation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Extensions;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Pooling;
using UnityEngine;
using UnityEngine.Assertions;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class TwinLaserAbility : BaseAbility<TwinLaserSlotConfig>
    {
        [SerializeField]
        private float hitInterval = 0.3f;

        [SerializeField]
        private float particlesPerUnit = 2.0f;

        [SerializeField]
        protected float damage;

        [SerializeField]
        private float laserRadius;

        /// <summary>
        /// ~0 sets every bit, so by default the cast tests all layers.
        /// </summary>
        [SerializeField]
        private LayerMask collisionMask = ~0;

        [SerializeField]
        private List<DamageableType> targets = new List<DamageableType>();

        /// <summary>
        /// Seconds until damage may be applied again; one timer serves every laser.
        /// </summary>
        private float hitTime;

        /// <summary>
        /// lasers, laserTips and laserParticles are indexed together, so the latter two need at
        /// least as many entries as lasers.
        /// </summary>
        [SerializeField]
        private GameObject[] lasers;

        [SerializeField]
        private GameObject[] laserTips;

        [SerializeField]
        private ParticleSystem[] laserParticles;

        [SerializeField]
        private GameObject flickerParent;

        [SerializeField]
        private float delayPlayLoopSound = 1.5f;

        private Routine laserRoutine;

        protected override bool AutoDeactivate { get { return true; } }

        protected override float Duration { get { return AbilitySlotConfig.duration; } }

        private float LaserLength { get { return AbilitySlotConfig.laserLength; } }

        protected override float DelayPlayLoopSound { get { return delayPlayLoopSound; } }

        public override AbilityType AbilityType
        {
            get { return AbilityType.TwinLaser; }
        }

        protected override void OnActivate()
        {
            flickerParent.SetActive(true);

            playerShip.Cannon.ShotCount = 0;
        }

        protected override void AbilityUpdate()
        {
            // The timer keeps counting below zero between hits; a value of zero or less allows the
            // next damage.
            hitTime -= Time.deltaTime;

            for (int i = 0; i < lasers.Length; i++)
            {
                RaycastHit hit;

                bool isHit = Physics.SphereCast(new Ray(lasers[i].transform.position, lasers[i].transform.forward), laserRadius, out hit, LaserLength, collisionMask);

                bool hitInView = false;
                // A hit outside the camera view counts as a miss, so the beam keeps full length
                // and deals no damage.
                if (isHit && Camera.main.IsOnViewSight(hit.point, new Vector2(0.0f, 0.05f)))
                {
                    hitInView = true;
                }

                if (hitInView)
                {
                    lasers[i].transform.localScale = new Vector3(1.0f, 1.0f, hit.distance);
                    laserTips[i].transform.position = lasers[i].transform.position + (lasers[i].transform.forward * hit.distance);

                    ParticleSystem.EmissionModule emission = laserParticles[i].emission;
                    // Emission scales with visible length: 2 particles per unit on a 40-unit beam
                    // gives a rate of 80.
                    emission.rate = new ParticleSystem.MinMaxCurve(particlesPerUnit * hit.distance);

                    // When any laser with an in-view hit reaches this point, the timer resets to
                    // hitInterval whether or not damage was dealt. The other lasers then wait out
                    // the same interval.
                    if (hitTime <= 0.0f)
                    {
                        IDamageable damageable = hit.collider.GetComponent<IDamageable>();

                        if (damageable != null && targets.Contains(damageable.DamageableType))
                        {
                            damageable.OnReceiveDamage(damage);
                        }

                        hitTime = hitInterval;
                    }
                }
                else
                {
                    lasers[i].transform.localScale = new Vector3(1.0f, 1.0f, LaserLength);
                    laserTips[i].transform.position = lasers[i].transform.position + (lasers[i].transform.forward * LaserLength);

                    ParticleSystem.EmissionModule emission = laserParticles[i].emission;
                    emission.rate = new ParticleSystem.MinMaxCurve(particlesPerUnit * LaserLength);
                }
            }
        }

        protected override void OnFlickerShow()
        {
            flickerParent.SetActive(true);
        }

        protected override void OnFlickerHide()
        {
            flickerParent.SetActive(false);
        }

        protected override void OnDeactivate()
        {
            flickerParent.SetActive(false);

            // Set to 1, not to the count held before activation.
            playerShip.Cannon.ShotCount = 1;
        }

        private void OnDrawGizmos()
        {
            Color oldColor = Gizmos.color;

            Gizmos.color = Color.yellow;

            for (int i = 0; i < lasers.Length; i++)
            {
                Gizmos.DrawWireSphere(lasers[i].transform.position, laserRadius);
            }

            Gizmos.color = oldColor;
        }
    }
}
