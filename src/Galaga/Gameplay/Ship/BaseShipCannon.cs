/*
 * Forms the base for ship cannons that spawn pooled bullets in fixed formations and limit firing
 * with a time-based cooldown. The Shoot overloads funnel into one method. It plays a random fire
 * sound, picks the offset set for the requested bullet count, and spawns and configures each
 * bullet, cycling through the given prefabs. It then resets the cooldown from the fire rate times
 * the fire rate boost.
 */
using System.Collections.Generic;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Pooling;
using UnityEngine;
using UnityEngine.Assertions;

namespace Pelsara.Galaga.Gameplay.Ship
{
    public abstract class BaseShipCannon : MonoBehaviour
    {
        [SerializeField]
        protected BaseBullet[] ammoPrefab;

        [SerializeField]
        private float fireRate = 1.0f;

        [SerializeField]
        private AudioGroup fireSounds;

        protected float fireRateBoost = 1.0f;

        protected float bulletSpeedMultiplier = 1.0f;

        /// <summary>
        /// Starts at float.MinValue so IsOnCooldown is false before the first shot.
        /// </summary>
        protected float cooldown = float.MinValue;

        /// <summary>
        /// Offsets from the cannon, indexed by bullet count 0 to 5. In each set the bullets spread
        /// on X and the inner ones lead on Z, as in (-3,0,0), (0,0,3), (3,0,0) for three.
        /// </summary>
        private List<List<Vector3>> shotDistribution = new List<List<Vector3>>
            {
                new List<Vector3> {},
                new List<Vector3>
                {
                    new Vector3(0.0f, 0.0f, 0.0f)
                },
                new List<Vector3>
                {
                    new Vector3(-3.0f, 0.0f, 0.0f),
                    new Vector3(3.0f, 0.0f, 0.0f)
                },
                new List<Vector3>
                {
                    new Vector3(-3.0f, 0.0f, 0.0f),
                    new Vector3(0.0f, 0.0f, 3.0f),
                    new Vector3(3.0f, 0.0f, 0.0f)
                },
                new List<Vector3>
                {
                    new Vector3(-6.0f, 0.0f, 0.0f),
                    new Vector3(-3.0f, 0.0f, 3.0f),
                    new Vector3(3.0f, 0.0f, 3.0f),
                    new Vector3(6.0f, 0.0f, 0.0f)
                },
                new List<Vector3>
                {
                    new Vector3(-6.0f, 0.0f, 0.0f),
                    new Vector3(-3.0f, 0.0f, 3.0f),
                    new Vector3(0.0f, 0.0f, 6.0f),
                    new Vector3(3.0f, 0.0f, 3.0f),
                    new Vector3(6.0f, 0.0f, 0.0f)
                }
            };

        protected ServiceReference<IAudioService> audioService = new ServiceReference<IAudioService>();

        private ServiceReference<ConfigService> configService = new ServiceReference<ConfigService>();

        public float Cooldown { get { return cooldown; } }

        public float FireRateBoost { get { return fireRateBoost; } set { fireRateBoost = value; } }

        protected List<List<Vector3>> ShotDistribution { get { return shotDistribution; } }

        protected bool IsOnCooldown()
        {
            return cooldown > Time.time;
        }

        protected virtual void ResetCooldown()
        {
            // Fire rate 1 with a boost of 2 puts the next shot 0.5 seconds away. A boost of 0
            // divides by zero in float math and gives an infinite cooldown.
            cooldown = Time.time + 1.0f / GetFireRate();
        }

        private float GetFireRate()
        {
            return fireRate * fireRateBoost;
        }

        public virtual void Shoot(Vector3 targetDirection, int bulletAmount)
        {
            // The two-argument form fires at damage 1 with the inspector prefabs.
            Shoot(targetDirection, bulletAmount, 1.0f);
        }

        public virtual void Shoot(Vector3 targetDirection, int bulletAmount, float damage)
        {
            Shoot(targetDirection, bulletAmount, damage, ammoPrefab);
        }

        public virtual void Shoot(Vector3 targetDirection, int bulletAmount, float damage, params BaseBullet[] bulletsPrefab)
        {
            PlayFireSound();

            // bulletAmount must be 0 to 5, since there are six formations; any other value is out
            // of range for the list.
            List<Vector3> projectilePositions = shotDistribution[bulletAmount];

            int bulletPrefabIndex = 0;

            for (int i = 0; i < bulletAmount; i++)
            {
                BaseBullet bullet = SimplePool.Spawn(bulletsPrefab[bulletPrefabIndex].gameObject).GetComponent<BaseBullet>();
                bullet.OverwriteSpeedMultiplier(bulletSpeedMultiplier);
                bullet.OverrideDamage(damage);
                bullet.Shoot(transform.position + projectilePositions[i], targetDirection);

                // Prefabs are used in turn: three bullets with two prefabs use indices 0, 1, 0.
                bulletPrefabIndex = (i + 1) % bulletsPrefab.Length;
            }

            // The sound plays and the cooldown resets even when bulletAmount is 0.
            ResetCooldown();
        }

        protected void PlayFireSound()
        {
            audioService.Reference.PlaySound(fireSounds.GetRandomContext());
        }

        public virtual void UpdateCooldown(float newCooldown)
        {
            cooldown = newCooldown;
        }
    }
}
