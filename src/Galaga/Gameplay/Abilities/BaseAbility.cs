/*
 * Pooled base for player abilities. Activate binds the ability to a ship, starts its sounds, runs
 * the subclass hook, optionally starts a timer that ends the ability, and begins a per-frame
 * update. Deactivate, reached from that timer or from ForceDeactivate, undoes this: it stops the
 * update, swaps the loop sound for the end sound, runs the subclass hook, returns the object to
 * the pool and then raises OnDeactivatedEvent. Near the end of a timed ability, the update toggles
 * flicker hooks so subclasses can blink their visuals.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Time;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public abstract class BaseAbility : MonoBehaviour
    {
        public delegate void DeactivatedDelegate(BaseAbility baseAbility);

        public abstract AbilityType AbilityType { get; }

        private const float FLICKER_DURATION = 1.6f;
        private const float FLICKER_INTERVAL = 0.2f;
        private const float SINGLE_FLICKER_DURATION = 0.1f;

        [SerializeField]
        private AudioContext activationSound;

        [SerializeField]
        private AudioContext deactivationSound;

        [SerializeField]
        private AudioContext loopSound;
        private AudioPlayer loopSoundPlayer;

        protected ServiceReference<IAudioService> audioService;

        protected PlayerShip playerShip;

        protected virtual float DelayPlayLoopSound { get { return 0; } }

        /// Timer that automatically deactivates ability when finished.

        public Timer AutoDeactivateTimer { get { return autoDeactivateTimer; } }
        protected abstract bool AutoDeactivate { get; }
        protected abstract float Duration { get; }
        protected Timer autoDeactivateTimer;

        Routine updateRoutine;

        public event DeactivatedDelegate OnDeactivatedEvent;

        protected ServiceReference<GameplayController> gameplayService = new ServiceReference<GameplayController>();

        private void DispatchOnDeactivatedEvent()
        {
            if (OnDeactivatedEvent != null)
            {
                OnDeactivatedEvent(this);
            }
        }

        protected virtual void AbilityUpdate() { }

        private bool flickerOn = true;

        protected abstract void OnActivate();

        /// Method called when this ability is over. Auto deactivation, forced or at the end of activation.

        protected abstract void OnDeactivate();

        protected virtual void OnFlickerShow() { }
        protected virtual void OnFlickerHide() { }

        /// <summary>
        /// OnActivate runs after the ship and sounds are set up and before the timer starts, so
        /// subclasses can use playerShip.
        /// </summary>
        public void Activate(PlayerShip playerShip)
        {
            this.playerShip = playerShip;

            AttachVisualsToShip();

            PlayActivationSound();
            PlayLoopSound();

            OnActivate();

            if (AutoDeactivate)
            {
                // Deactivate is passed as the timer's callback, so a timed ability ends itself
                // when Duration runs out.
                autoDeactivateTimer = Timer.StartTimer(Duration, Deactivate);
            }

            updateRoutine = Routine.Update(BaseAbilityUpdate);
        }

        private void BaseAbilityUpdate()
        {
            if (AutoDeactivate)
            {
                UpdateFlickerTime();
            }

            AbilityUpdate();
        }
        /// <summary>
        /// Cancelling the timer first keeps it from calling Deactivate a second time after this
        /// forced end.
        /// </summary>
        public void ForceDeactivate()
        {
            if (AutoDeactivate)
            {
                autoDeactivateTimer.Cancel();
            }

            Deactivate();
        }

        /// <summary>
        /// The event is raised last, after the object is back in the pool, so listeners such as the
        /// container can drop their reference and unsubscribe.
        /// </summary>
        protected void Deactivate()
        {
            if (updateRoutine != null)
            {
                updateRoutine.Stop();
            }

            PlayDeactivationSound();

            OnDeactivate();

            ResetAbility();
            DispatchOnDeactivatedEvent();
        }

        protected void AttachVisualsToShip()
        {
            FollowTransform followTransform = GetComponent<FollowTransform>();
            if (followTransform != null)
            {
                followTransform.Target = playerShip.transform;
            }
        }

        public void ResetAbility()
        {
            SimplePool.Despawn(gameObject);
        }

        /// <summary>
        /// Only the last 1.6 seconds blink. Within them, visuals are hidden for the first 0.1 of
        /// each 0.2-second step of the remaining time. At 1.25 seconds left, 1.25 % 0.2 is 0.05, so
        /// it hides; at 1.15 the result is 0.15, so it shows again. flickerOn makes each hook fire
        /// only on a change of state.
        /// </summary>
        protected void UpdateFlickerTime()
        {
            if (autoDeactivateTimer.RemainingTime > FLICKER_DURATION)
            {
                return;
            }

            if (autoDeactivateTimer.RemainingTime % FLICKER_INTERVAL < SINGLE_FLICKER_DURATION)
            {
                if (flickerOn)
                {
                    OnFlickerHide();
                    flickerOn = false;
                }
            }
            else if (!flickerOn)
            {
                OnFlickerShow();
                flickerOn = true;
            }
        }


        private void PlayActivationSound()
        {
            audioService.Reference.PlaySound(activationSound);
        }

        private void PlayDeactivationSound()
        {
            StopLoopSound();
            audioService.Reference.PlaySound(deactivationSound);
        }

        /// <summary>
        /// The returned player is kept so StopLoopSound can end the loop; DelayPlayLoopSound lets
        /// subclasses start it late.
        /// </summary>
        protected void PlayLoopSound()
        {
            loopSoundPlayer = audioService.Reference.PlaySound(loopSound, DelayPlayLoopSound);
        }

        protected void StopLoopSound()
        {
            if (loopSoundPlayer != null)
            {
                loopSoundPlayer.Stop();
                loopSoundPlayer = null;
            }
        }
    }
}
