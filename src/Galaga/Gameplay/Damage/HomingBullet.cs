/*
 * An explosive bullet that picks one target on spawn and turns toward it each update. While the
 * boss's hit parts are active, the closest hit part is preferred; otherwise the closest enemy ship
 * is used. With neither, the bullet flies straight. Once the target dies or leaves the field it is
 * dropped for good, since SetTarget runs only on spawn. A pooled trail follows the bullet and is
 * detached on despawn.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.Boss;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Damage
{
    public class HomingBullet : ExplosiveBullet
    {
        [SerializeField]
        private float turnSpeed = 0.1f;

        /// <summary>
        /// These three fields are set and cleared together; ShootUpdate checks targetTransform
        /// before using the other two.
        /// </summary>
        protected Transform targetTransform;
        protected Health targetHealth;
        protected InFieldTriggerable targetTriggerable;
        protected BaseTrail trail;

        public override void OnSpawn()
        {
            base.OnSpawn();
            SetTarget();

            trail = SimplePool.SpawnType(GameplayPoolType.RocketTrail, transform.position, default(Quaternion)).GetComponent<BaseTrail>();
            trail.SetFollowTarget(transform);
        }

        public override void OnDespawn()
        {
            base.OnDespawn();
            
            trail.SetFollowTarget(null);
        }

        protected override void ShootUpdate()
        {
            if (targetTransform != null && !targetHealth.IsDead && targetTriggerable.IsInField())
            {
                Quaternion lookRotation = Quaternion.LookRotation(targetTransform.position - transform.position);
                // Turns a turnSpeed fraction of the remaining angle per update; with 0.1, that is
                // a tenth.
                transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, turnSpeed);
            }
            else
            {
                targetTransform = null;
                targetHealth = null;
                targetTriggerable = null;
            }

            base.ShootUpdate();

        }

        /// <summary>
        /// Clearing first keeps a pooled bullet from holding its previous target.
        /// </summary>
        private void SetTarget()
        {
            targetHealth = null;
            targetTransform = null;
            targetTriggerable = null;

            if (gameplayService.Reference.BossPlayController.Boss.HitPartsActive)
            {
                BossHitPart bossHitPart = gameplayService.Reference.BossPlayController.Boss.GetClosestHitPart(transform.position);
                if (bossHitPart != null)
                {
                    targetTransform = bossHitPart.transform;
                    targetHealth = bossHitPart.Health;
                    targetTriggerable = bossHitPart.GetComponent<InFieldTriggerable>();
                }
            }

            // Also reached when hit parts are active but none was found, so enemy ships serve as
            // the fallback.
            if (targetTransform == null)
            {
                EnemyShip closestEnemyShip;
                if (gameplayService.Reference.EnemyManager.GetClosestEnemyShip(transform.position, out closestEnemyShip))
                {
                    targetTransform = closestEnemyShip.transform;
                    targetHealth = closestEnemyShip.Health;
                    targetTriggerable = closestEnemyShip.GetComponent<InFieldTriggerable>();
                }
            }
        }

    }

}
