/*
 * An explosive bullet that steers toward the first player ship. It explodes when its lifetime
 * ends, when it takes any damage, or when no player ship is left. A pooled trail follows it and is
 * detached on despawn.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Gameplay;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Damage
{
    public class EnemyHomingBullet : ExplosiveBullet
    {
        [SerializeField]
        private float turnSpeed = 0.1f;

        [SerializeField]
        private float lifetime = 3f;

        private float defaultLifetime;
        private BaseShip target;
        private BaseTrail trail;


        public override void OnSpawn()
        {
            base.OnSpawn();

            // Uses this bullet's own lifetime instead of the base one.
            OverrideMaxLife(lifetime);

            trail = SimplePool.SpawnType(GameplayPoolType.RocketTrail, transform.position, default(Quaternion)).GetComponent<BaseTrail>();
            trail.SetFollowTarget(transform);
        }

        public override void OnReceiveDamage(float damage)
        {
            // Any incoming damage, whatever its amount, sets off the explosion.
            OnDoDamage(null);
        }

        public override void OnDespawn()
        {
            base.OnDespawn();
            trail.SetFollowTarget(null);
        }



        protected override void OnLifeTimeEnd()
        {
            OnDoDamage(null);
        }

       

        protected override void ShootUpdate()
        {
            if (target == null)
            {
                // The first ship in the player's list becomes the target; an empty list explodes
                // the bullet.
                if(gameplayService.Reference.Player.PlayerShips.Count > 0)
                {
                    target = gameplayService.Reference.Player.PlayerShips[0];
                }
                else
                {
                    OnDoDamage(null);
                }
            }

            if (target != null && !target.Health.IsDead)
            {
                Quaternion lookRotation = Quaternion.LookRotation(target.transform.position - transform.position);
                // Each update turns a turnSpeed fraction of the remaining angle; 0.1 closes a
                // tenth per call.
                transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, turnSpeed);
            }
            else
            {
                // A dead target is dropped, so the next update takes the first player ship again.
                target = null;
            }

            base.ShootUpdate();
        }
    }
}
