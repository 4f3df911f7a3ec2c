/*
 * Turns an engine's particle emission, and its lens flare if one is set, on or off from the
 * object's sideways motion since the last frame. Each instance handles the left or the right
 * engine.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Effects
{
	public class ShipEnginesEffect : MonoBehaviour
	{
		public enum EngineLocation 
		{
			Left,
			Right
		}
		
		#region Inspector
		[SerializeField] private EngineLocation engineLocation;
		[SerializeField] private ParticleSystem particleSystem;
		[SerializeField] private LensFlare lensFlare;
		#endregion

		private float previousXPosition;

		private void Update()
		{
			// deltaX is previous minus current, so it is negative when moving toward +x; the left
			// engine fires then, the right one toward -x, with 0.01 units as a dead zone.
			float deltaX = previousXPosition - transform.position.x;
			var emission = particleSystem.emission;
			switch (engineLocation)
			{
				case EngineLocation.Left:
					emission.enabled = deltaX < -0.01f;
					break;
				case EngineLocation.Right:
					emission.enabled = deltaX > 0.01f;
					break;
			}
			
			if (lensFlare != null)
			{
				// The flare follows the emission state just set.
				lensFlare.enabled = emission.enabled;
			}

			// The stored x starts at 0, so the first frame compares against the origin.
			previousXPosition = transform.position.x;
		}
	}
}
