/*
 * Provides the shared base for ships: a health pool reduced by incoming damage, the required
 * trigger volume, and spawning of a pooled explosion at the ship's position. OnPool creates the
 * Health and caches the volume once. OnSpawn clears the volume's contained colliders so contacts
 * from a previous use do not carry over.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Gameplay;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship
{
    [RequireComponent(typeof(TriggerVolume))]
    public abstract class BaseShip : MonoBehaviour, IDamageable, IOnDespawn, IOnPool, IOnSpawn
    {
        protected TriggerVolume triggerVolume;

        protected ServiceReference<IAudioService> audioService = new ServiceReference<IAudioService>();

        [SerializeField]
        protected Explosion explosionPrefab;

        [SerializeField]
        protected AudioGroup hitSounds;

        protected Health health;

        public TriggerVolume TriggerVolume { get { return triggerVolume; } }

        public Health Health { get { return health; } }

        public abstract DamageableType DamageableType { get; }

        public virtual void OnReceiveDamage(float damage)
        {
            health.DepleteHealth(damage);
        }

        public virtual void OnPool()
        {
            health = new Health();
            triggerVolume = GetComponent<TriggerVolume>();
        }

        public virtual void OnSpawn()
        {
            triggerVolume.ClearContainingList();
        }

        public virtual void OnDespawn()
        {
        }

        /// <summary>
        /// Falls back to the inspector prefab when no override is given. The explosion spawns with
        /// identity rotation and is returned to the caller.
        /// </summary>
        public GameObject SpawnExplosion(GameObject overrideExplosionPrefab = null)
        {
            if (overrideExplosionPrefab == null)
            {
                overrideExplosionPrefab = explosionPrefab.gameObject;
            }

            return SimplePool.Spawn(overrideExplosionPrefab, transform.position, Quaternion.identity);
        }
    }
}
