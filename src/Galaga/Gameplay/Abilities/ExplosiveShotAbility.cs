/*
 * Aims a laser for aimTime, then fires a single volley of explosive bullets. Because AutoFire is
 * false, the base fire loop never starts; LaserRoutine makes the only Shoot call, while
 * AbilityUpdate resizes the laser on each update to reach the first collider ahead. Before launch,
 * each ExplosiveBullet and its debris spawner get the explosion radius, debris count and debris
 * lifetime from the slot config.
 */
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Pooling;
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class ExplosiveShotAbility : CannonAbility<ExplosiveShotSlotConfig>
    {
        [SerializeField]
        private GameplayPoolType bulletType;

        [SerializeField]
        private float aimTime = 3;

        [SerializeField]
        private float cooldownAfterFiring = 1;

        [SerializeField]
        private float damage = 1;

        [SerializeField]
        private GameObject laser;

        [SerializeField]
        private Animation laserAnimation;

        [SerializeField]
        private float laserMaxLength = 200.0f;

        [SerializeField]
        private LayerMask collisionMask = ~0;

        [SerializeField]
        private GameObject flickerParent;

        [SerializeField]
        private GameObject topFlare;

        Routine laserRoutine;
        RaycastHit hit;

        public override AbilityType AbilityType { get { return AbilityType.ExplosiveShot; } }
        protected override bool AutoDeactivate { get { return true; } }

        /// <summary>
        /// Example: aimTime 3 and cooldownAfterFiring 1 give 4 s, so the shot fires at 3 s and the
        /// ability stays active for one more second.
        /// </summary>
        override protected float Duration { get { return aimTime + cooldownAfterFiring; } }
        override protected GameplayPoolType BulletType { get { return bulletType; } }
        override protected bool AutoFire { get { return false; } }
        override protected float Damage { get { return damage; } }

        protected override void OnActivate()
        {
            base.OnActivate();

            if (laserRoutine != null)
            {
                laserRoutine.Stop();
            }
            // Any earlier aiming routine is stopped first, so a re-activation restarts the
            // countdown instead of queuing a second shot.
            laserRoutine = Routine.Start(LaserRoutine(), this);
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            if (laserRoutine != null)
            {
                laserRoutine.Stop();
            }
        }

        /// <summary>
        /// Splits aimTime into three equal waits with faster pulse animations; with aimTime 3, each
        /// pulse lasts 1 s before the shot.
        /// </summary>
        private IEnumerator LaserRoutine()
        {
            flickerParent.SetActive(true);
            laserAnimation.Play("ExplosiveBulletTargetingSlowPulse");
            yield return new WaitForSeconds(aimTime / 3.0f);
            laserAnimation.Play("ExplosiveBulletTargetingMidPulse");
            yield return new WaitForSeconds(aimTime / 3.0f);
            laserAnimation.Play("ExplosiveBulletTargetingFastPulse");
            yield return new WaitForSeconds(aimTime / 3.0f);

            StopLoopSound();
            flickerParent.SetActive(false);

            Shoot();
        }

        protected override void AbilityUpdate()
        {
            base.AbilityUpdate();

            // Casts along world forward from the ability's own position, up to laserMaxLength and
            // against collisionMask; the result is kept in the hit field.
            bool hasHit = Physics.Raycast(transform.position, Vector3.forward, out hit, laserMaxLength, collisionMask);
            if (hasHit)
            {
                // The laser's z scale is set to the hit distance, so its length in local units
                // matches the distance to the first collider.
                laser.transform.localScale = new Vector3(1, 1, hit.distance);
                topFlare.transform.position = hit.point;
            }
            else
            {
                // With no hit, the flare goes at the full length measured from the laser's own
                // position.
                laser.transform.localScale = new Vector3(1, 1, laserMaxLength);
                topFlare.transform.position = laser.transform.position + Vector3.forward * laserMaxLength;
            }
        }

        /// <summary>
        /// Only ExplosiveBullet instances receive the config values; any other bullet type keeps
        /// its pooled defaults.
        /// </summary>
        protected override void BeforeFiring(BaseBullet bullet)
        {
            var explosiveBullet = bullet as ExplosiveBullet;
            if (explosiveBullet == null)
            {
                return;
            }
            explosiveBullet.OverrideRadius(AbilitySlotConfig.explosionRadius);

            // The spawner gets the same radius as the explosion, so debris scatters out to that
            // distance.
            var debrisSpawner = bullet.GetComponent<ExplosiveShotDebrisSpawner>();
            debrisSpawner.Duration = AbilitySlotConfig.duration;
            debrisSpawner.NumberOfPieces = AbilitySlotConfig.numberOfDebrisPieces;
            debrisSpawner.Radius = AbilitySlotConfig.explosionRadius;
        }
    }
}
