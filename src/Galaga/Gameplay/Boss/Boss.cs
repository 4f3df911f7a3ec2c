using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Damage;
using System.Collections;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Boss
{
    /// <summary>
    /// The boss ship. Introduced, it shows with its hit parts protected; in the fight its hit parts
    /// take damage, each cannon fires its burst sequence and the tractor beam comes on at the data's
    /// times. Once every hit part is destroyed it stops attacking, plays out and is gone.
    /// </summary>
    public class Boss : MonoBehaviour
    {
        public delegate void BossDelegate(Boss boss);
        public event BossDelegate OnBossDefeatedAndGoneEvent;

        #region Serialized Fields
        [SerializeField]
        private GameObject tractorBeam;
        /// <summary>
        /// Seconds the defeated boss stays, for its destroy animations, before it is gone.
        /// </summary>
        [SerializeField]
        private float defeatedLeaveTime = 2f;
        #endregion

        private BossData bossData;
        private BossHitPart[] hitParts;
        private BurstCannon[] burstCannons;
        private Animator animator;
        private bool hitPartsActive;
        private Routine tractorBeamRoutine;
        private Routine defeatedRoutine;

        /// <summary>
        /// True while the fight runs and its hit parts can be damaged.
        /// </summary>
        public bool HitPartsActive
        {
            get { return hitPartsActive; }
        }

        public void SetBossData(BossData data)
        {
            bossData = data;
        }

        public void Introduce()
        {
            FindParts();
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Starts (or, after a revive, restarts) the fight with full hit parts.
        /// </summary>
        public void StartGamePlay()
        {
            FindParts();
            StopAttacking();
            gameObject.SetActive(true);

            for (int i = 0; i < hitParts.Length; i++)
            {
                hitParts[i].gameObject.SetActive(true);
                hitParts[i].Initialize(animator, bossData.hitPartHP);
                hitParts[i].SetHittable();
            }
            hitPartsActive = true;

            for (int i = 0; i < bossData.cannonBurstSequences.Length; i++)
            {
                CannonBurstSequence cannonBurstSequence = bossData.cannonBurstSequences[i];
                BurstCannon cannon = System.Array.Find(burstCannons, c => c.Key == cannonBurstSequence.cannonID);
                if (cannon == null)
                {
                    Debug.LogError("Boss " + bossData.key + " has no cannon " + cannonBurstSequence.cannonID);
                    continue;
                }
                cannon.StartBurst(cannonBurstSequence.burstSequence);
            }

            tractorBeamRoutine = Routine.Start(TractorBeamEnumerator(), this);
        }

        /// <summary>
        /// Stops the fight where it is, as when the player dies; the boss stays in view.
        /// </summary>
        public void QuitGameplay()
        {
            FindParts();
            StopAttacking();
        }

        /// <summary>
        /// Stops everything and hides the boss.
        /// </summary>
        public void ResetBoss()
        {
            QuitGameplay();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The nearest hit part not yet destroyed; null when none is left.
        /// </summary>
        public BossHitPart GetClosestHitPart(Vector3 position)
        {
            BossHitPart closest = null;
            float closestDistance = float.PositiveInfinity;
            for (int i = 0; hitParts != null && i < hitParts.Length; i++)
            {
                float distance = (hitParts[i].transform.position - position).sqrMagnitude;
                if (!hitParts[i].Health.IsDead && distance < closestDistance)
                {
                    closest = hitParts[i];
                    closestDistance = distance;
                }
            }
            return closest;
        }

        /// <summary>
        /// Collects the hit parts, cannons and animator once, inactive ones included.
        /// </summary>
        private void FindParts()
        {
            if (hitParts != null)
            {
                return;
            }

            hitParts = GetComponentsInChildren<BossHitPart>(true);
            burstCannons = GetComponentsInChildren<BurstCannon>(true);
            animator = GetComponentInChildren<Animator>(true);
            for (int i = 0; i < hitParts.Length; i++)
            {
                hitParts[i].Health.OnDiedEvent += OnHitPartDestroyed;
            }
        }

        private IEnumerator TractorBeamEnumerator()
        {
            if (tractorBeam == null || bossData.tractorBeamDuration <= 0)
            {
                yield break;
            }

            while (true)
            {
                yield return new WaitForSeconds(bossData.tractorBeamStart);
                tractorBeam.SetActive(true);
                yield return new WaitForSeconds(bossData.tractorBeamDuration);
                tractorBeam.SetActive(false);
            }
        }

        private void OnHitPartDestroyed()
        {
            if (!hitPartsActive || System.Array.Exists(hitParts, part => !part.Health.IsDead))
            {
                return;
            }

            StopAttacking();
            defeatedRoutine = Routine.WaitForSeconds(this, defeatedLeaveTime, Gone);
        }

        private void Gone()
        {
            gameObject.SetActive(false);
            if (OnBossDefeatedAndGoneEvent != null)
            {
                OnBossDefeatedAndGoneEvent(this);
            }
        }

        /// <summary>
        /// Protects the hit parts and stops the cannons, the beam and a pending departure.
        /// </summary>
        private void StopAttacking()
        {
            hitPartsActive = false;
            for (int i = 0; i < hitParts.Length; i++)
            {
                hitParts[i].Protect();
            }
            for (int i = 0; i < burstCannons.Length; i++)
            {
                burstCannons[i].StopBurst();
            }
            if (tractorBeamRoutine != null) { tractorBeamRoutine.Stop(); }
            if (defeatedRoutine != null) { defeatedRoutine.Stop(); }
            if (tractorBeam != null) { tractorBeam.SetActive(false); }
        }
    }
}
