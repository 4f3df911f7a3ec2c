/*
 * A pooled mine that detonates once, either when its InFieldTriggerVolume reports a collider
 * entering or when the play state machine enters HyperspacePlayState. On detonation it shows the
 * warning visuals, waits 0.1 seconds and plays a random detonation sound. It then spawns a pooled
 * ExplosionDamage at its position with the current explosion radius and despawns itself. A
 * ResetGameTransition despawns the mine without exploding. Component lookups run once in OnPool,
 * and event subscriptions are added in OnSpawn and removed in OnDespawn, so each spawn cycle holds
 * one set of handlers.
 */
using System.Collections;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Gameplay;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Triggers;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Pooling;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.StateMachine.Play;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Deployable
{
	[RequireComponent(typeof(SphereCollider))]
	public class Mine : MonoBehaviour, IOnDespawn, IOnPool, IOnSpawn
	{
		private InFieldTriggerVolume     inFieldTriggerVolume = null;
        [SerializeField]
		private GameObject               warningVisuals = null;
		[SerializeField]
		private AudioGroup detonateSounds = null;



		private SphereCollider sphereCollider        = null;
		/// <summary>
		/// Defaults to 15 until SetExplosionRadius changes it. OnSpawn does not reset it, so a
		/// pooled mine keeps the radius from its last use.
		/// </summary>
		private float          explosionRadius       = 15.0f;
		
		private ServiceLocator.ServiceReference<GameplayController> gameplayService     = new ServiceLocator.ServiceReference<GameplayController>();
		private ServiceLocator.ServiceReference<IAudioService>      audioService        = new ServiceLocator.ServiceReference<IAudioService>();
		private ServiceLocator.ServiceReference<GameStateMachine>   gameStateMachine    = new ServiceLocator.ServiceReference<GameStateMachine>();
		/// <summary>
		/// Lets Detonate start only one routine even when trigger and hyperspace events both fire;
		/// OnSpawn resets it to false.
		/// </summary>
		private bool detonated;

		/// <summary>
		/// Caches the collider and the trigger volume; OnSpawn, OnDespawn and SetTriggerRadius use
		/// these references, so OnPool must run before them.
		/// </summary>
		public void OnPool()
		{
			sphereCollider = GetComponent<SphereCollider>();
			inFieldTriggerVolume = GetComponent<InFieldTriggerVolume>();
		}
		
		public void OnSpawn()
		{
			// The first-entry event and the already-contained event both go to the same handler,
			// so either one detonates the mine.
			inFieldTriggerVolume.OnTriggerEnterEvent += OnTriggerEnterEvent;
			inFieldTriggerVolume.OnTriggerEnterWhenAlreadyContainedEvent += OnTriggerEnterEvent;
			inFieldTriggerVolume.Clear();
			detonated = false;
            warningVisuals.SetActive( false );
            gameplayService.Reference.PlayStateMachine.GetState<HyperspacePlayState>().OnEnterEvent += OnHyperspacePlayEnter;
            gameStateMachine.Reference.GetTransition<ResetGameTransition>().OnStartTransitionEvent += OnResetGameTransition;
        }

		public void OnDespawn()
		{
            // Removes the handlers from the shared state machines; without this a despawned mine
            // in the pool would still detonate on hyperspace or despawn again on reset.
            gameplayService.Reference.PlayStateMachine.GetState<HyperspacePlayState>().OnEnterEvent -= OnHyperspacePlayEnter;
            gameStateMachine.Reference.GetTransition<ResetGameTransition>().OnStartTransitionEvent -= OnResetGameTransition;

            inFieldTriggerVolume.Clear();
			inFieldTriggerVolume.OnTriggerEnterEvent -= OnTriggerEnterEvent;
			inFieldTriggerVolume.OnTriggerEnterWhenAlreadyContainedEvent -= OnTriggerEnterEvent;
		}
		
		private void OnHyperspacePlayEnter()
        {
            Detonate();
        }

        private void OnResetGameTransition()
        {
            Remove();
        }

		public void SetTriggerRadius(float radius)
		{
			sphereCollider.radius = radius;
		}
		
		/// <summary>
		/// The radius is read only when the routine reaches Explode, so a change made before that
		/// point still applies to a pending detonation.
		/// </summary>
		public void SetExplosionRadius(float radius)
		{
			explosionRadius = radius;
		}
		
		protected void OnTriggerEnterEvent(TriggerVolume volume, Collider collider)
		{
			Detonate();
		}

        private void Detonate()
        {
            if ( !detonated ) {
                // The routine is started with this component passed in alongside it.
                Routine.Start( DetonateEnumerator(), this );
                detonated = true;
            }
        }

        private IEnumerator DetonateEnumerator() {
            warningVisuals.SetActive( true );
            yield return new WaitForSeconds(0.1f);
            audioService.Reference.PlaySound(detonateSounds.GetRandomContext());

            
			ExplosionDamage explosion 
				= SimplePool.SpawnType<GameplayPoolType>(GameplayPoolType.ExplosionDamage, this.transform.position).GetComponent<ExplosionDamage>();
            explosion.Explode( explosionRadius );

            // Despawning here triggers OnDespawn, which removes the event handlers.
            Remove();
        }


        private void Remove()
		{
			SimplePool.Despawn(this.gameObject);
		}
	}
}
