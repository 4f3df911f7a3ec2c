/*
 * Base for abilities that spawn pooled bullets from a set of fire points. Activation can mute the
 * ship's main cannon and, for auto-firing subclasses, starts a frame loop that calls Shoot once
 * per TimeBetweenShots; deactivation stops that loop and restores the main cannon. Subclasses pick
 * the bullet type, damage and rate through the abstract and virtual properties, and adjust each
 * bullet in BeforeFiring before it is registered and launched.
 */
using System.Collections;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public abstract class CannonAbility<T> : BaseAbility<T> where T : AbilitySlotConfig
    {
        [SerializeField]
        protected Transform[] firePoints;

        /// <summary>
        /// Takes priority over fireSound whenever assigned; PlayFireSound then picks a random
        /// context from it for each volley.
        /// </summary>
        [SerializeField]
        [Tooltip("If this audiogroup not assigned, fireSound will be used")]
        private AudioGroup fireSounds;

        [SerializeField]
        private AudioContext fireSound;

        abstract protected bool AutoFire { get; }
        abstract protected GameplayPoolType BulletType { get; }

        abstract protected float Damage { get; }
        /// <summary>
        /// When non-null, entry i gives the bullet type for FirePoints[i], so it needs at least as
        /// many entries as there are fire points.
        /// </summary>
        virtual protected GameplayPoolType[] BulletTypePerFirePoint { get { return null; } }
        virtual protected float FireRate { get { return 1; } }

        /// <summary>
        /// Example: FireRate 4 with a boost of 2 gives 1 / 8 = 0.125 s; with DoesUseFireRateBoost
        /// false it stays 0.25 s. A FireRate of 0 yields an infinite float interval, so the fire
        /// loop never shoots.
        /// </summary>
        protected float TimeBetweenShots 
        { 
            get { return 1.0f / (FireRate * (DoesUseFireRateBoost ? playerShip.Cannon.FireRateBoost : 1.0f)); }
        }

        Routine fireRoutine;

        virtual protected bool DisableMainCannon { get { return true; } }
        virtual protected bool DoesUseFireRateBoost { get { return true; } }

        protected Transform[] FirePoints { get { return firePoints; } }

        private BaseBullet CreateBullet(Vector3 position, GameplayPoolType bulletType)
        {
            return SimplePool.SpawnType<GameplayPoolType>(bulletType, position).GetComponent<BaseBullet>();
        }

        /// <summary>
        /// Fires one volley: one sound, then one bullet per fire point, each given its damage, the
        /// subclass tweaks, registration with the damage trigger controller and finally a launch
        /// along that point's forward axis. If the pool returns no bullet, the rest of the volley
        /// is skipped.
        /// </summary>
        protected void Shoot()
        {
            if (FirePoints == null || FirePoints.Length <= 0)
            {
                return;
            }

            PlayFireSound();

            for (int i = 0; i < FirePoints.Length; i++)
            {
                var bulletType = (BulletTypePerFirePoint != null) ? BulletTypePerFirePoint[i] : BulletType;
                var bullet = CreateBullet(FirePoints[i].position, bulletType);
                if (bullet == null)
                {
                    Debug.LogError("Can't found bullet of type " + bulletType);
                    return;
                }

                bullet.OverrideDamage(Damage);

                // BeforeFiring runs before registration and launch, so subclass overrides such as
                // size, radius or speed are in place when the bullet starts moving.
                BeforeFiring(bullet);
                gameplayService.Reference.DamageTriggerController.AddDamageTriggerToField(bullet);
                bullet.Shoot(FirePoints[i].position, FirePoints[i].forward);

                AfterFiring();
            }
        }

        virtual protected void BeforeFiring(BaseBullet bullet)
        {
                
        }

        virtual protected void AfterFiring()
        {

        }

        protected void PlayFireSound()
        {
            AudioContext sound;
            if (fireSounds == null)
            {
                sound = fireSound;
            }
            else
            {
                sound = fireSounds.GetRandomContext();
            }

            audioService.Reference.PlaySound(sound);
        }

        /// <summary>
        /// Stopping any earlier loop first keeps a repeated activation from running two fire loops
        /// at once.
        /// </summary>
        protected override void OnActivate()
        {
            if (fireRoutine != null)
            {
                fireRoutine.Stop();
            }

            // Setting ShotCount to 0 silences the ship's own cannon while this ability fires;
            // OnDeactivate sets it back to 1 rather than to a saved value.
            if (DisableMainCannon)
            {
                playerShip.Cannon.ShotCount = 0;
            }

            if (AutoFire)
            {
                fireRoutine = Routine.Start(FireEnumerator());
            }
        }

        protected override void OnDeactivate()
        {
            if (fireRoutine != null)
            {
                fireRoutine.Stop();
            }

            if (DisableMainCannon)
            {
                playerShip.Cannon.ShotCount = 1;
            }
        }

        /// <summary>
        /// Adds up frame time and fires once for each full interval held, so a long frame can fire
        /// several volleys; the interval is read again on every pass, so boost changes take effect.
        /// With a 0.25 s interval and 0.1 s frames, the timer starts at 0.25 (not greater, so no
        /// shot), becomes 0.35, fires and drops to 0.1, then goes to 0.2 and 0.3 and fires again.
        /// </summary>
        virtual protected IEnumerator FireEnumerator()
        {
            yield return null;

            float timer = TimeBetweenShots;
            while (true)
            {
                var timePerShot = TimeBetweenShots;
                while (timer > timePerShot)
                {
                    timer -= timePerShot;
                    Shoot();
                }

                timer += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }
        }
    }
}
