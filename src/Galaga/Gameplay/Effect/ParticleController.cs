/*
 * Drives every child particle system, including inactive ones found in Awake, either normally
 * through Play and Stop or by hand in real time through PlayUnscaled. In the unscaled mode Update
 * advances each system by the real seconds since the last frame, so the effect keeps running even
 * when the game's time scale is slowed or zero.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Effect
{
	public class ParticleController : MonoBehaviour 
	{
		private ParticleSystem [] particles;
		private bool playUnscaled = false;
		private float lastTime = 0.0f;
		
		#region External_API
		
		public void Play ()
		{
			// Play and Stop clear the flag, so Update stops stepping the systems by hand.
			playUnscaled = false;
			for ( int i = 0; i < particles.Length; ++ i )
			{
				particles[i].Play ();
			}
		}
		
		public void Stop ()
		{
			playUnscaled = false;
			for ( int i = 0; i < particles.Length; ++ i )
			{
				particles[i].Stop ();
			}
		}
		
		public void PlayUnscaled ()
		{
			playUnscaled = true;
			lastTime = Time.realtimeSinceStartup;
			for ( int i = 0; i < particles.Length; ++ i )
			{
				// Simulating zero seconds with restart true resets each system and its children to
				// the start; Update then moves them forward.
				particles [i].Simulate (0.0f, true, true);
			}
		}
		
		#endregion
		
		#region Internal_Control_Flow
		
		private void Awake ()
		{
			particles = GetComponentsInChildren<ParticleSystem>(true);
		}
		
		public void Update ()
		{
			if (playUnscaled == false)
			{
				return;
			}
			float newTime = Time.realtimeSinceStartup;
			for ( int i = 0; i < particles.Length; ++ i )
			{
				// With lastTime 10.00 and newTime 10.02 each system advances 0.02 seconds whatever
				// Time.timeScale is; restart false keeps the simulation going on from where it
				// was.
				particles [i].Simulate (newTime - lastTime, true, false);
			}
			lastTime = newTime;
		}

		#endregion
	}
}
