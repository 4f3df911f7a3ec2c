/*
 * Base for cannon abilities that turn a rotation point toward the nearest target and fire on their
 * own at a fixed interval until their timed duration ends. The firing loop starts a separate
 * aiming routine, lets it track for one interval between shots, then stops it and fires. Each shot
 * therefore goes in the last aimed direction.
 */
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Boss;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Pooling;

using UnityEngine;
using System.Collections;

using Pelsara.Galaga.Data.Ability;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public abstract class AimingCannonAbility<T> : CannonAbility<T>
        where T : AbilitySlotConfig
    {
        [SerializeField]
        private GameplayPoolType bulletType;
        [SerializeField]
        private Transform rotationPoint;
        [SerializeField]
        private float fireRate = 1.0f;
        [SerializeField]
        private float damage = 1.0f;
        
        protected abstract float ActiveRadius { get; }
        protected override bool AutoDeactivate { get { return true; } }
        protected override bool AutoFire { get { return true; }}
        protected override GameplayPoolType BulletType { get { return bulletType; } }
        protected override float FireRate { get { return fireRate; } }
        protected override float Damage { get { return damage; } }
        
        /// <summary>
        /// Each pass restarts aiming from scratch, so a target is chosen again for every shot.
        /// </summary>
        protected override IEnumerator FireEnumerator()
        {
            while(true)
            {
                var aimRoutine = Routine.Start(AimEnumerator(), this);

                yield return new LinkToStopRoutine(aimRoutine);

                yield return new WaitForSeconds(TimeBetweenShots);

                aimRoutine.Stop();

                Shoot();
            }
        }
        
        private IEnumerator AimEnumerator()
        {
            while(true)
            {
                Transform targetTransform = null;
                
                // Boss hit parts take priority; the closest enemy ship is used only when no active
                // hit part is found.
                if (gameplayService.Reference.BossPlayController.Boss.HitPartsActive == true)
                {
                    var target = gameplayService.Reference.BossPlayController.Boss.GetClosestHitPart(transform.position);
                
                    if (target != null)
                    {
                        targetTransform = target.transform;
                    }
                }

                if (targetTransform == null)
                {
                    EnemyShip target;
                    if (gameplayService.Reference.EnemyManager.GetClosestEnemyShip(transform.position, out target))
                    {
                        targetTransform = target.transform;
                    }
                }
                
                if (targetTransform != null)
                {
                    var triggerable = targetTransform.GetComponent<InFieldTriggerable>();
                    
                    // The do-while turns toward the target for at least one frame, then follows it
                    // each frame while it is still in the field, and only afterwards picks a new
                    // target.
                    do
                    {
                        rotationPoint.rotation = Quaternion.LookRotation(targetTransform.position - transform.position);
                        
                        yield return null;
                    }
                    while(triggerable.IsInField());
                }
                
                // Waits a frame when no target was found, so the loop does not spin within a
                // single frame.
                yield return null;
            }
        }
    }
}
