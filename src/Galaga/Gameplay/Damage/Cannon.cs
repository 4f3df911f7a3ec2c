/*
 * Fires timed bursts of pooled bullets from shoot points on this object. Burst starts a routine
 * that builds up frame time and fires whole volleys once enough has built up. Each volley plays
 * one fire sound, then spawns one bullet per point, passes it to the optional callback and
 * launches it. Only one burst routine is kept, so StopBurst or a new Burst ends the previous one.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Pooling;
using System;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Damage
{
    public class Cannon : MonoBehaviour
    {
        [SerializeField, Tooltip("If this audiogroup not assigned, fireSound will be used")]
        private AudioGroup fireSounds;
        [SerializeField]
        private AudioContext fireSound;

        private Routine fireRoutine;
        private ServiceReference<IAudioService> audioService;


        /// <summary>
        /// Any running burst is stopped first, so the shots of two bursts never mix.
        /// </summary>
        public void Burst(int amountOfShots, CannonShootPoint[] shootPoints, float fireRate,
            GameplayPoolType bulletType, Action<BaseBullet> OnCreateBulletCallback = null)
        {
            if (fireRoutine != null)
            {
                fireRoutine.Stop();
            }

            fireRoutine = Routine.Start(FireEnumerator(amountOfShots,
                shootPoints, fireRate, bulletType, OnCreateBulletCallback));
        }

        public void StopBurst()
        {
            if (fireRoutine != null)
            {
                fireRoutine.Stop();
            }
        }

        private System.Collections.IEnumerator FireEnumerator(int amountOfShots, CannonShootPoint[] shootPoints, float fireRate, GameplayPoolType bulletType,
            Action<BaseBullet> OnCreateBulletCallback)
        {
            float timeBetweenShots = 1 / fireRate;
            // The timer starts at one full interval and the test is strictly greater, so the first
            // volley comes on the second frame. Example: fireRate 4 gives 0.25 s, and a timer of
            // 0.6 fires two volleys (0.6 → 0.35 → 0.10) and keeps 0.10.
            float timer = timeBetweenShots;

            while (amountOfShots > 0)
            {
                float timePerShot = timeBetweenShots;
                while (timer > timePerShot && amountOfShots > 0)
                {
                    timer -= timePerShot;
                    Shoot(shootPoints,bulletType, OnCreateBulletCallback);
                    amountOfShots--;
                }

                timer += Time.deltaTime;
                yield return null;
            }
        }

        private void Shoot(CannonShootPoint[] shootPoints, GameplayPoolType bulletType, Action<BaseBullet> OnCreateBulletCallback)
        {
            // A null or empty array fires nothing and plays no sound.
            if (shootPoints == null || shootPoints.Length <= 0)
            {
                return;
            }

            PlayFireSound();
            for (int i = 0; i < shootPoints.Length; i++)
            {
                // Shoot point positions are local to the cannon and are converted to world space
                // here.
                Vector3 shootPointPosition = this.transform.TransformPoint(shootPoints[i].position);
                Quaternion shootPointRotation = shootPoints[i].rotation * this.transform.rotation;
                BaseBullet bullet = CreateBullet(shootPointPosition, bulletType);
                // The callback runs before bullet.Shoot, so it can set up the bullet before
                // launch.
                if (OnCreateBulletCallback != null)
                {
                    OnCreateBulletCallback(bullet);
                }

                bullet.Shoot(shootPointPosition, shootPointRotation);
            }
        }

        private BaseBullet CreateBullet(Vector3 position, GameplayPoolType bulletType)
        {
            // The spawn rotation is left at its default; bullet.Shoot sets the real pose right
            // after.
            return SimplePool.SpawnType(bulletType, position, default(Quaternion)).GetComponent<BaseBullet>();
        }

        private void PlayFireSound()
        {
            AudioContext audioContext;
            // With no audio group assigned, the single fireSound is played.
            if (fireSounds == null)
            {
                audioContext = fireSound;
            }
            else
            {
                audioContext = fireSounds.GetRandomContext();
            }

            audioService.Reference.PlaySound(audioContext);
        }


    }

}
