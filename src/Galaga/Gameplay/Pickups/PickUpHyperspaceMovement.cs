/*
 * Moves hyperspace pickups along +y at a fixed 300 units per second, easing their velocity back
 * toward that speed each frame.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Pickups
{
	public class PickUpHyperspaceMovement : PickUpMovement
	{
		private const float FORWARD_SPEED		= 300.0f;

		private Vector3 forwardVelocity			= new Vector3(0.0f, FORWARD_SPEED, 0.0f);

		public PickUpHyperspaceMovement(PickUp pickUp) : base(pickUp)
		{
			this.velocity = forwardVelocity;
		}

		override public void UpdateVelocity()
		{
			// Lerp with t = deltaTime closes about 1/60 of the gap per frame at 60 fps, so a
			// velocity changed from outside drifts back rather than snapping.
			velocity = Vector3.Lerp(  velocity, forwardVelocity, Time.deltaTime);
		}

	}

}
