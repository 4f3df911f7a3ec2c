/*
 * A pooled particle effect that can follow a target transform and, on request, stops emitting and
 * goes back to the pool once its particles have had time to fade. Awake works out that wait from
 * the particleSystems array of the base class. Initialize sets the target, Update copies its
 * position each frame, and StartDespawnRoutine ends the effect.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Pooling;
using System.Collections;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Effect
{
	public class ExplosionTrail : PoolableParticle
	{
		private const float DEFAULT_DELAY = 0.2f;

		#region Inspector

		#endregion

		private float despawnDelay;
		private Transform followObject;
		private Routine despawnRoutine;

		protected override void Awake()
		{
			base.Awake();

			for (int i = 0; i < particleSystems.Length; i++)
			{
				ParticleSystem particle = particleSystems[i];
				// Keeps the longest start lifetime, so particles already emitted can finish before
				// despawn; lifetimes 1.0 and 1.5 give 1.5 + 0.2 = 1.7 seconds.
				if (particle.startLifetime > despawnDelay)
				{
					despawnDelay = particle.startLifetime;
				}
			}

			despawnDelay += DEFAULT_DELAY;
		}

		public void Initialize(Transform target)
		{
			this.followObject = target;
		}

		private void Update()
		{
			if (this.followObject == null)
				return;

			transform.position = this.followObject.position;
		}

		public void StartDespawnRoutine()
		{
			// A repeated call stops the pending wait and starts a new one, so the object is
			// despawned once, timed from the latest call.
			if (despawnRoutine != null)
			{
				despawnRoutine.Stop();
			}
			despawnRoutine = Routine.Start(DespawnRoutine());
		}

		private IEnumerator DespawnRoutine()
		{
			// Emission stops first, and the pool only gets the object back after the computed
			// delay.
			StopSystems();
			Routine waitForSecondsRoutine = Routine.WaitForSeconds(despawnDelay);
			yield return new LinkToStopRoutine(waitForSecondsRoutine);
			yield return waitForSecondsRoutine;
			SimplePool.Despawn(gameObject);
		}

		private void StopSystems()
		{
			for (int i = 0; i < particleSystems.Length; i++)
			{
				ParticleSystem particle = particleSystems[i];
				particle.Stop();
			}
		}
	}
}
