/*
 * Moves the ship along a path through EnemyShipMovement and reports completion when the movement
 * ends. Setup fetches the movement component, Execute stops any running movement and starts the
 * new one, and Stop cancels it when the controller clears.
 */
using Pelsara.Galaga.Gameplay.Splines;
using System;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Enemy.Actions
{
	public class FollowSplineAction : EnemyShipBaseAction
	{
		protected EnemyShipMovement shipMovement;

		private Vector3[] path;
		private float	  speed;

		private Spline spline;
		private float  timeCompensation;

		private float startTime;

		public FollowSplineAction( Spline targetSpline, Vector3[] clonedPath, float targetSpeed, float targetSpawnTimeDifference )
		{
			this.spline		  = targetSpline;
			this.speed		  = targetSpeed;
			this.path		  = clonedPath;
			this.timeCompensation = targetSpawnTimeDifference;
		}

		/// <summary>
		/// Copies the spline's cached world positions into a new array, so later changes to that
		/// cache don't alter this path.
		/// </summary>
		public FollowSplineAction( Spline targetSpline, float targetSpeed )
		{
			this.spline = targetSpline;
			this.speed	= targetSpeed;
			this.path	= new Vector3[spline.CachedWorldPosition.Length];
			Array.Copy( this.spline.CachedWorldPosition, this.path, this.spline.CachedWorldPosition.Length );
		}

		public override void Execute()
		{
			this.enemyShip.Animator.speed = 1;
			this.startTime				  = Time.time;
			this.shipMovement.StopCurrentMovement();

			// Without a spline, the raw path is followed as a Catmull-Rom curve; otherwise the
			// spline overload is used.
			if ( this.spline == null )
			{
				this.shipMovement.MoveTo( this.path, this.speed, false, DG.Tweening.PathType.CatmullRom,
				                          this.OnMovementEnd );
			}
			else
			{
				this.shipMovement.MoveTo( this.spline, this.path, this.speed, false, this.OnMovementEnd );
			}

			// A positive compensation is passed to AddTime on the movement that was just started;
			// zero or a negative value adds nothing.
			if ( this.timeCompensation > 0 )
			{
				this.shipMovement.AddTime( this.timeCompensation );
			}
		}

		private void OnMovementEnd()
		{
			this.OnComplete();
		}

		public void AddTimeCompensation( float targetTimeCompensation )
		{
			this.timeCompensation = targetTimeCompensation;
		}

		public override void Setup( EnemyShipActionController enemyShipActionController )
		{
			base.Setup( enemyShipActionController );
			this.shipMovement = enemyShip.EnemyShipMovement;
		}

		public override void Stop()
		{
			shipMovement.StopCurrentMovement();
		}
	}
}
