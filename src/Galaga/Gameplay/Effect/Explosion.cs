/*
 * Pooled explosion effect. OnPool records the longest duration among its child particle systems,
 * inactive ones included. Each spawn plays a random sound, waits that long and then despawns the
 * object. OnSpawn restarts the routine and OnDespawn stops it, so a reused instance runs only one
 * timer at a time.
 */
using System.Collections;
using Pelsara.Framework.Routines;
using UnityEngine;
using Pelsara.Galaga.Pooling;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Audio;

namespace Pelsara.Galaga.Gameplay.Effect
{
	public class Explosion : MonoBehaviour, IOnDespawn, IOnPool, IOnSpawn
	{
		[SerializeField]
		private AudioGroup explosionSounds = null;
		
		private ServiceLocator.ServiceReference<IAudioService>      audioService        = new ServiceLocator.ServiceReference<IAudioService>();

		/// <summary>
		/// Holds the longest particle duration found in OnPool; it stays 0 if there are no particle
		/// systems, and the explosion then despawns after a zero wait.
		/// </summary>
		private float duration = 0;
		
		private Routine explosionRoutine;
		
		private ParticleSystem[] particleSystems;
		
		public void OnPool()
		{
			this.particleSystems = this.gameObject.GetComponentsInChildren<ParticleSystem>(true);
			for (int i = 0; i < this.particleSystems.Length; i++)
			{
				ParticleSystem particleSystem = this.particleSystems[i];
				if (particleSystem.duration > this.duration)
					this.duration = particleSystem.duration;
			}
		}
		
		public void OnSpawn()
		{
			if (this.explosionRoutine != null)
				this.explosionRoutine.Stop();
			
			this.explosionRoutine = Routine.Start(ExplosionRoutine(), this);
		}
		
		public void OnDespawn()
		{
			if (this.explosionRoutine != null)
				this.explosionRoutine.Stop();
		}

		private IEnumerator ExplosionRoutine ()
		{
            audioService.Reference.PlaySound(explosionSounds.GetRandomContext());

            Routine waitRoutine = Routine.WaitForSeconds( this.duration );
			yield return new LinkToStopRoutine( waitRoutine );

			yield return waitRoutine;

			SimplePool.Despawn(this.gameObject);
		}
	}
}
