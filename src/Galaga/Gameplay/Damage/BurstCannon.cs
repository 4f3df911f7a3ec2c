/*
 * Plays a repeating sequence of bursts through the attached Cannon. For each burst it computes the
 * shot count, fans shoot points evenly about the forward axis and starts the cannon burst with a
 * speed multiplier set on each bullet. It also sweeps this object's Y rotation from the burst's
 * start angle to its end angle over the burst's length. After each burst's cooldown it moves to
 * the next entry, wrapping back to the first.
 */
using System.Collections;
using System.Collections.Generic;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Time;
using Pelsara.Galaga.Gameplay.Boss;
using Pelsara.Galaga.Pooling;
using UnityEngine;
using UnityEngine.Assertions;

namespace Pelsara.Galaga.Gameplay.Damage
{
    [RequireComponent(typeof(Cannon))]
    public class BurstCannon : MonoBehaviour
    {
        [SerializeField]
        private string key = "Cannon_";

        [SerializeField]
        private GameplayPoolType bulletType;

        private Cannon cannon;

        private Routine burstRoutine;

        public string Key { get { return key; } }

        private void Awake()
        {
            cannon = GetComponent<Cannon>();
        }

        public void StartBurst(BurstSequence burstSequence)
        {
            // A burst still running is stopped first, so only one routine turns the cannon.
            StopBurst();
            burstRoutine = Routine.Start(BurstEnumerator(burstSequence.burstSequence), this);
        }

        public void StopBurst()
        {
            if (burstRoutine != null)
            {
                burstRoutine.Stop();
            }
            cannon.StopBurst();
        }

        private IEnumerator BurstEnumerator(Burst[] burstSequence)
        {
            int index = 0;

            while (true)
            {
                Burst burst = burstSequence[index];

                // A 2.5 second burst at 4 shots per second gives floor(10) = 10 shots; fractions
                // are dropped.
                int amountOfShots = Mathf.FloorToInt(burst.length * burst.fireRate);

                CannonShootPoint[] cannonShootPoints = new CannonShootPoint[burst.amountOfShootPoints];

                // Centred fan: 3 points 20 degrees apart face -20, 0 and 20.
                float startAngle = (burst.amountOfShootPoints - 1) * burst.angleBetweenShootPoints * -0.5f;
                for (int i = 0; i < cannonShootPoints.Length; i++)
                {
                    cannonShootPoints[i].rotation = Quaternion.Euler(0.0f, startAngle + burst.angleBetweenShootPoints * i, 0.0f);
                }

                cannon.Burst(amountOfShots, cannonShootPoints, burst.fireRate, bulletType, bullet =>
                {
                    bullet.OverwriteSpeedMultiplier(burst.bulletSpeed);
                });

                Timer timer = Timer.StartTimer(burst.length);

                Quaternion startRotation = Quaternion.Euler(0.0f, burst.startRotation, 0.0f);
                Quaternion endRotation = Quaternion.Euler(0.0f, burst.endRotation, 0.0f);

                while (!timer.IsFinished)
                {
                    // Lerps between start and end by the timer's normalized time; at 0.5 a sweep
                    // from -30 to 30 faces 0.
                    transform.rotation = Quaternion.Lerp(startRotation, endRotation, timer.NormalizedTime);
                    yield return null;
                }

                yield return new WaitForSeconds(burst.coolDown);

                // With 3 bursts, index 2 becomes Repeat(3, 3) = 0 and the sequence restarts. The
                // loop never ends on its own, only through StopBurst.
                index = (int)Mathf.Repeat(index + 1, burstSequence.Length);
            }
        }
    }
}
