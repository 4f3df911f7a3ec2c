/*
 * Base for pickup motion strategies that hold a velocity. Subclasses change it in UpdateVelocity,
 * and UpdateMovement moves the pickup's transform by velocity times frame time.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Pickups
{
	public abstract class PickUpMovement
	{
		protected PickUp pickUp;

		public Vector3 velocity					= Vector3.zero;

		public PickUpMovement(PickUp pickUp)
		{
			this.pickUp = pickUp;
		}

		public void UpdateMovement()
		{
			pickUp.transform.position += velocity*Time.deltaTime;
		}

		abstract public void UpdateVelocity();

	}

}
