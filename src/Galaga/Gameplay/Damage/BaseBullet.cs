/*
 * Implements a pooled projectile that flies straight along its forward axis at speed times a speed
 * multiplier. It removes itself when its lifetime runs out, when it leaves the field, when it
 * takes any damage, or when it deals damage while destroyOnCollision is set. Shoot places and aims
 * it. The Override and Overwrite methods adjust damage, lifetime and speed for a single use, and
 * OnSpawn restores the defaults captured in OnPool.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Gameplay;
using Pelsara.Galaga.Gameplay.Boss;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Pooling;
using UnityEngine;
using UnityEngine.Assertions;

namespace Pelsara.Galaga.Gameplay.Damage
{
    [RequireComponent(typeof(TriggerVolume))]
    public class BaseBullet : DamageTrigger, IDamageable, IOnLeftField
    {
        [SerializeField]
        private DamageableType damageableType;

        private float life;

        [SerializeField]
        private float cooldown = 0.2f;

        [SerializeField]
        protected float speed = 10.0f;

        [SerializeField]
        private bool destroyOnCollision = true;

        /// <summary>
        /// Seconds before OnLifeTimeEnd fires. It is not serialized, so it starts at 10 unless
        /// overridden.
        /// </summary>
        private float maxLife = 10.0f;

        private float speedMultiplier = 1.0f;

        private float defaultDamage;

        private float defaultMaxLife;

        public float Cooldown { get { return cooldown; } }

        public float Speed { get { return speed; } }

        public DamageableType DamageableType { get { return damageableType; } }

        public override void OnPool()
        {
            base.OnPool();
            // Defaults are captured when the object is pooled, before any override, so OnSpawn can
            // restore them.
            defaultDamage = damage;
            defaultMaxLife = maxLife;
        }

        public override void OnSpawn()
        {
            base.OnSpawn();

            // Life, the speed multiplier and the damage and maxLife overrides are reset on spawn,
            // so nothing carries over from the last use.
            life = 0.0f;
            speedMultiplier = 1.0f;
            damage = defaultDamage;
            maxLife = defaultMaxLife;
        }

        public virtual void OnReceiveDamage(float damage)
        {
            // Any damage removes the bullet; the amount is ignored.
            Remove();
        }

        public override void OnDoDamage(IDamageable damageable)
        {
            base.OnDoDamage(damageable);

            // With destroyOnCollision false the bullet keeps flying after dealing damage.
            if (destroyOnCollision)
            {
                Remove();
            }
        }

        public virtual void Shoot(Vector3 startPosition, Vector3 direction)
        {
            transform.position = startPosition;
            transform.forward = direction;
        }

        public virtual void Shoot(Vector3 startPosition, Quaternion rotation)
        {
            transform.position = startPosition;
            transform.rotation = rotation;
        }

        protected virtual void ShootUpdate()
        {
            life += Time.deltaTime;

            // Movement below still runs in the frame the lifetime ends.
            if (life > maxLife)
            {
                OnLifeTimeEnd();
            }

            // Distance per second is speed times multiplier: at speed 10 and a multiplier of 2 the
            // bullet covers 20 units each second.
            transform.position += transform.forward * Time.deltaTime * (speed * speedMultiplier);
        }

        protected virtual void Update()
        {
            ShootUpdate();
        }

        protected virtual void OnLifeTimeEnd()
        {
            Remove();
        }

        public virtual void LeftField()
        {
            Remove();
        }

        public void OverrideMaxLife(float maxLife)
        {
            this.maxLife = maxLife;
        }

        public void OverrideDamage(float damage)
        {
            this.damage = damage;
        }

        public void OverwriteSpeedMultiplier(float targetSpeedMultiplier)
        {
            speedMultiplier = targetSpeedMultiplier;
        }
    }
}
