/*
 * Fires a ring of pooled bullets around the ship one after another, ignoring the direction and
 * bullet count passed to Shoot. A new Shoot or CancelShooting stops the running ring, and the
 * cooldown resets only after a ring completes.
 */
using UnityEngine;
using System.Collections;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Pooling;

namespace Pelsara.Galaga.Gameplay.Ship.Enemy
{
	public class CircleBarrageEnemyShipCannon : EnemyShipCannon
	{
		[SerializeField] private UnityEngine.Transform firepoint;
		[SerializeField] private int   shootAmount = 10;
		[SerializeField] private float intervalBetween = 0.005f;

		private Routine circularShootRoutine;

		public override void Shoot( Vector3 targetDirection, int bulletAmount, float damage )
		{
			if ( circularShootRoutine != null )
			{
				circularShootRoutine.Stop();
			}

			circularShootRoutine = Routine.Start( this.CircularShoot( damage ), this );
		}

		public override void CancelShooting()
		{
			base.CancelShooting();

			if ( circularShootRoutine != null )
			{
				circularShootRoutine.Stop();
			}
		}

		private IEnumerator CircularShoot( float damage )
		{
			PlayFireSound();

			this.firepoint.transform.rotation = Quaternion.identity;
			int	  bulletRotation			  = 0;
			// Bullets are spread evenly about the Y axis: with 10 shots each step is 36 degrees,
			// giving angles of 0, 36 and so on up to 324.
			float rotationFactor			  = 360f / this.shootAmount;

			for ( int i = 0; i < this.shootAmount; i++ )
			{
				this.firepoint.transform.eulerAngles = new Vector3( 0, rotationFactor * i, 0 );

				GameObject ammo = SimplePool.Spawn( ammoPrefab[bulletRotation].gameObject );
				BaseBullet bullet   = ammo.GetComponent<BaseBullet>();

				bullet.OverwriteSpeedMultiplier( this.bulletSpeedMultiplier );

				bullet.OverrideDamage( damage );
				bullet.Shoot( base.transform.position, this.firepoint.forward );

				// Cycles through the ammo prefabs; with three prefabs the bullets use prefabs 0,
				// 1, 2, 0, 1 and so on.
				bulletRotation = ( i + 1 ) % this.ammoPrefab.Length;
				yield return new WaitForSeconds( this.intervalBetween );
			}

			ResetCooldown();
		}
	}
}
