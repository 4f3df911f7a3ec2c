/*
 * A damage trigger that removes itself after its first damage, when StagePlayState exits, or when
 * an optional timer runs out after flickering flickerObject.
 */
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Animations;
using Pelsara.Galaga.StateMachine.Play;
using System.Collections;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Damage
{
    public class OnHitDamageTrigger : DamageTrigger
    {
        [SerializeField]
        private GameObject flickerObject;

        private Routine autoDeactivationRoutine;

        public override void OnSpawn()
        {
            base.OnSpawn();

            // Subscribes on each spawn and OnDespawn unsubscribes, so a pooled instance holds one
            // subscription at a time.
            gameplayService.Reference.PlayStateMachine.GetState<StagePlayState>().OnExitEvent += OnStagePlayExit;
        }

        private void OnStagePlayExit()
        {
            Remove();
        }

        public void SetAutoDeactivation(float duration)
        {
            // A new timer replaces any running one.
            if (autoDeactivationRoutine != null)
            {
                autoDeactivationRoutine.Stop();
            }

            autoDeactivationRoutine = Routine.Start(DebrisRemoveEnumerator(duration), this);
        }

        public override void OnDoDamage(IDamageable damageable)
        {
            base.OnDoDamage(damageable);
            Remove();
        }

        public override void OnDespawn()
        {
            base.OnDespawn();

            if (autoDeactivationRoutine != null)
            {
                // Stopping the routine keeps a stale timer from removing this instance after it is
                // reused from the pool.
                autoDeactivationRoutine.Stop();
            }

            gameplayService.Reference.PlayStateMachine.GetState<StagePlayState>().OnExitEvent-= OnStagePlayExit;
        }
        
        private IEnumerator DebrisRemoveEnumerator(float duration)
        {
            // The flicker takes the last 1.6 s, so a duration of 5 waits 3.4 s before flickering.
            float timeTillFlickering = duration - 1.6f;
            yield return new WaitForSeconds(timeTillFlickering);

            yield return SimpleAnimation.FlickerGameObject(this, flickerObject, 6, 1.6f);
            Remove();
        }
    }
}
