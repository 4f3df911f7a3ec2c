/*
 * Moves stage pickups: each bursts out with a random velocity in the x–z plane, blends linearly
 * into a steady fall along -z over the first second, then keeps easing toward that fall.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Pickups
{
	public class PickUpStageMovement : PickUpMovement
	{
		private const float SPAWN_SPEED			= 40.0f;
		private const float DAMP_FACTOR			= .99f;
		private const float FALL_SPEED			= 10.0f;
		private const float X_VELOCITY_BOUNDARY	= 50.0f;

		private float timer						= 0.0f;

		private Vector3 startVelocity;
		private Vector3 fallVelocity			= new Vector3(0.0f, 0.0f, -FALL_SPEED);

		public PickUpStageMovement(PickUp pickUp) : base(pickUp)
		{
			// Past ±50 on x the range is cut to the side facing the centre: at x = -60, minX is 0,
			// so the pickup drifts right only.
			float minX									= pickUp.transform.position.x < -X_VELOCITY_BOUNDARY ? 0 : -SPAWN_SPEED;
			float maxX									= pickUp.transform.position.x > X_VELOCITY_BOUNDARY ? 0 : SPAWN_SPEED;

			this.startVelocity							= new Vector3(Random.Range(minX, maxX), 0.0f, Random.Range(-SPAWN_SPEED, SPAWN_SPEED));
			this.velocity								= startVelocity;
		}

		override public void UpdateVelocity()
		{
			if (timer < 1.0f)
			{
				timer									+= Time.deltaTime;
				// Linear blend over one second; at timer 0.5 the velocity is halfway between the
				// start velocity and (0, 0, -10). Lerp clamps once timer passes 1.
				this.velocity							= Vector3.Lerp(startVelocity, fallVelocity, timer);
			}
			else
			{
				// After the first second the blend continues from the current velocity, holding it
				// near the fall velocity.
				this.velocity							= Vector3.Lerp(velocity, fallVelocity, Time.deltaTime);
			}
		}
	}
}
