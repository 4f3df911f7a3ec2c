/*
 * A bullet that passes through ships, damaging each at most once, and is removed after more than
 * maxPierces ship hits.
 */
using Pelsara.Framework.Gameplay;
using Pelsara.Galaga.Gameplay.Boss;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Pooling;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Damage
{
    public class PiercingBullet : BaseBullet
    {
        [SerializeField]
        private float maxPierces;
        private float pierces;

        [SerializeField]
        private EffectPoolType pierceEffect = EffectPoolType.PiercingBulletHitEffect;
        private float pierceEffectDuration = 1.3f;

        private List<BaseShip> piercedShips = new List<BaseShip>();

        public float MaxPierces
        {
            get { return maxPierces; }
        }

        public override void OnSpawn()
        {
            base.OnSpawn();
            pierces = 0;
            piercedShips.Clear();
        }

        protected override bool CanHitTarget(IDamageable targetDamageable)
        {
            // Non-ship targets pass only if they are boss hit parts; ships pass only if not
            // already pierced.
            BaseShip ship = targetDamageable as BaseShip;

            if (ship == null)
            {
                BossHitPart part = targetDamageable as BossHitPart;
                return part != null;
            }

            return ship != null && !piercedShips.Contains(ship);
        }

        public override void OnDoDamage(IDamageable damageable)
        {
            // Non-ships, which can only be boss hit parts here, take damage and return early, so
            // they never count as a pierce or remove the bullet.
            damageable.OnReceiveDamage(damage);

            BaseShip ship = damageable as BaseShip;
            if(ship == null)
            {
                return;
            }

            // Only surviving ships are remembered, which blocks repeat hits on them.
            if(!ship.Health.IsDead)
            {
                piercedShips.Add(ship);
            }

            pierces++;
            // The count must exceed maxPierces: with maxPierces 2, the third ship hit removes the
            // bullet, while earlier hits spawn the pierce effect.
            if (pierces > maxPierces)
            { 
                Remove();
            }
            else
            {
                SimplePool.SpawnType(pierceEffect, transform.position, default(Quaternion), pierceEffectDuration);
            }
        }

        public void OverrideMaxPierces(int max)
        {
            maxPierces = max;
        }
    }
}
