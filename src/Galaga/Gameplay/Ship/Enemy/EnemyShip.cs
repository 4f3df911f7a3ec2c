/*
 * A pooled enemy ship that follows a queue of actions, takes damage only while visible, and leaves
 * play through EnemyManager. OnPool caches the movement, cannon, animator, visibility checker and
 * material components, creates the action controller, and hooks up the health and trigger events.
 * For each spawn, EnemyManager calls ApplySectorBalance, and Initialize then uses the resulting
 * currentSpeed to build the action queue. OnDespawn clears the queue, cancels shooting, and resets
 * the visibility checker and colour for the next use. Death, collision, running away and mass
 * removal all end in EnemyManager.DespawnEnemy.
 */
using Pelsara.Framework.Audio;
using System;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Gameplay;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Galaga.Gameplay.Ship.Enemy.Actions;
using Pelsara.Galaga.Gameplay.Splines;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Enemy
{
	[RequireComponent(typeof(EnemyShipCannon))]
	[RequireComponent(typeof(EnemyShipMovement))]
	public class EnemyShip : BaseShip
	{
		public delegate void ShipDestroyedDelegate( EnemyShip enemyShip, Enemy.RemoveCause removeCause );
		/// <summary>
		/// Raised by Explode and RunAway, with the cause, before the ship is despawned; Despawn
		/// alone does not raise it.
		/// </summary>
		public event ShipDestroyedDelegate OnShipDestroyedEvent;

		[SerializeField] private float speed		= 90;
		[SerializeField] private float diveSpeed	= 120;
		[SerializeField] private float initialHealth = 1f;

		/// <summary>
		/// Current speed is affected by Sector
		/// </summary>
		private float currentSpeed;

		/// <summary>
		/// Key that EnemyManager uses to track this ship and that the score service uses when it
		/// awards points.
		/// </summary>
		[SerializeField] private Enemy.Type type;

		[SerializeField] private List<GameObject> rankExplosions;

		[SerializeField] private AudioGroup diveSounds;
		[SerializeField] private AudioGroup transformSounds;

		private float shootChance;
		private float diveChance;

		private ServiceReference<ScoreController>		   scoreService	   = new ServiceReference<ScoreController>();
		private ServiceReference<GameplayController> gameplayService = new ServiceReference<GameplayController>();

		private EnemyShipMovement		   enemyShipMovement;
		private EnemyShipCannon			   cannon;
		private EnemyShipActionController  actionController;
		private WaveEventConfig			   waveEventConfig;
		private RendererVisibilityChecker rendererVisibilityChecker;
		private Animator				   animator;
		private EnemyMaterialControl	   enemyMaterialControl;

		public override DamageableType DamageableType
		{
			get { return DamageableType.Enemy; }
		}

		/// <summary>
		/// Logs how many handlers are subscribed to OnShipDestroyedEvent, or 0 when there are none.
		/// </summary>
		public void ShowListeners()
		{
			Debug.Log( this.OnShipDestroyedEvent != null ? this.OnShipDestroyedEvent.GetInvocationList().Length : 0 );
		}

		public float DiveChance
		{
			get { return diveChance; }
		}

		public float ShootChance
		{
			get { return shootChance; }
		}

		public Animator Animator
		{
			get { return this.animator; }
		}

		public EnemyShipActionController ActionController
		{
			get { return this.actionController; }
		}

		public EnemyShipCannon Cannon
		{
			get { return this.cannon; }
		}

		public EnemyShipMovement EnemyShipMovement
		{
			get { return this.enemyShipMovement; }
		}

		public Enemy.Type Type
		{
			get { return type; }
		}

		/// <summary>
		/// Returns the serialized value unchanged; sector balance does not scale it, unlike
		/// currentSpeed.
		/// </summary>
		public float DiveSpeed
		{
			get { return this.diveSpeed; }
		}

		/// <summary>
		/// Picks a random context from the group on each call.
		/// </summary>
		public AudioContext GetDiveSound()
		{
			return this.diveSounds.GetRandomContext();
		}

		public AudioContext GetTransformSound()
		{
			return this.transformSounds.GetRandomContext();
		}

		public RendererVisibilityChecker RendererVisibilityChecker
		{
			get { return this.rendererVisibilityChecker; }
		}

		/// <summary>
		/// Caches components and subscribes to health and trigger events; OnDestroy removes the
		/// same three handlers.
		/// </summary>
		public override void OnPool()
		{
			base.OnPool();

			this.rendererVisibilityChecker = base.GetComponentInChildren<RendererVisibilityChecker>();
			this.animator				   = base.GetComponentInChildren<Animator>();
			this.enemyShipMovement		   = base.GetComponent<EnemyShipMovement>();
			this.enemyMaterialControl 	   = base.GetComponent<EnemyMaterialControl>();
			this.cannon					   = base.GetComponent<EnemyShipCannon>();
			this.actionController		   = new EnemyShipActionController( this );

			this.health.OnDiedEvent				  += this.OnDied;
			this.health.OnTookDamageEvent		  += this.OnTookDamage;
			this.triggerVolume.OnTriggerEnterEvent += this.OnTriggerVolumeEnter;
		}


		/// <summary>
		/// Base cleanup runs first; Clear also stops the running action, so a reused ship starts
		/// with an empty queue.
		/// </summary>
		public override void OnDespawn()
		{
			base.OnDespawn();

			this.actionController.Clear();
			this.cannon.CancelShooting();
			this.rendererVisibilityChecker.Clear();
			this.enemyMaterialControl.ResetColor();
		}

		protected void OnDestroy()
		{
			this.health.OnDiedEvent				   -= this.OnDied;
			this.health.OnTookDamageEvent		   -= this.OnTookDamage;
			this.triggerVolume.OnTriggerEnterEvent -= this.OnTriggerVolumeEnter;

			Debug.LogWarning( "Should never be called, this object is pooled." );
		}

		/// <summary>
		/// Health is reset to initialHealth and the actions are queued without starting; a wave
		/// type other than FullSpline or Grid queues nothing.
		/// </summary>
		public void Initialize( WaveEventConfig targetWaveEventConfig, Spline targetSpline, Vector3[] clonedPath,
		                        Vector3 spawnPosition, float spawnTimeDifference )
		{
			this.waveEventConfig = targetWaveEventConfig;
			this.health.ChangeHealth( initialHealth );
			switch ( targetWaveEventConfig.WaveEventType )
			{
				case WaveEventConfig.Type.FullSpline:
					this.GenerateFullSplineActions( targetWaveEventConfig, spawnPosition, targetSpline, clonedPath,
					                                this.currentSpeed, spawnTimeDifference );
					break;
				case WaveEventConfig.Type.Grid:
					this.GenerateGridActions( targetWaveEventConfig, spawnPosition, targetSpline, clonedPath, this.currentSpeed, spawnTimeDifference );
					break;
			}
		}

		/// <summary>
		/// The final IdleAction never completes, so after attaching to the grid the ship rests
		/// there and IsBusy reads false.
		/// </summary>
		private void GenerateGridActions( WaveEventConfig targetWaveEventConfig, Vector3 targetSpawnPosition,
		                                  Spline targetEnterSpline, Vector3[] clonedPath, float targetSpeed,
		                                  float spawnTimeDifference )
		{
			this.actionController.AddActionToQueueAndWait( new AssignPositionAction( targetSpawnPosition, targetWaveEventConfig.StartRotationInEuler ),
			                                               new FollowSplineAction( targetEnterSpline, clonedPath, targetSpeed, spawnTimeDifference ),
			                                               new AttachToTheGridAction( gameplayService.Reference.GridController.CurrentGrid, targetSpeed ),
			                                               new IdleAction() );
		}

		/// <summary>
		/// RunAwayAction ends the path by despawning the ship with the LeftField cause.
		/// </summary>
		private void GenerateFullSplineActions( WaveEventConfig targetWaveEventConfig, Vector3 targetSpawnPosition,
		                                        Spline targetEnterSpline, Vector3[] clonedPath, float targetSpeed, float spawnTimeDifference )
		{
			this.actionController.AddActionToQueueAndWait( new AssignPositionAction( targetSpawnPosition, targetWaveEventConfig.StartRotationInEuler ),
			                                               new FollowSplineAction( targetEnterSpline, clonedPath, targetSpeed, spawnTimeDifference ),
			                                               new RunAwayAction() );
		}

		private void OnTriggerVolumeEnter( TriggerVolume volume, Collider targetCollider )
		{
			// Every IHitByEnemyShip under the hit collider is notified; if any were found, the
			// ship explodes with the Destroyed cause, which counts as a player kill.
			IHitByEnemyShip[] damageables = targetCollider.GetComponentsInChildren<IHitByEnemyShip>();

			for ( int i = 0; i < damageables.Length; i++ )
			{
				damageables[i].HitByEnemyShip( this );
			}

			if ( damageables.Length > 0 )
			{
				this.Explode();
			}
		}

		public override void OnReceiveDamage( float damage )
		{
			// Damage is dropped while the visibility checker reports the ship as not visible.
			if ( rendererVisibilityChecker.IsVisible == false )
			{
				return;
			}

			base.OnReceiveDamage( damage );
		}

		/// <summary>
		/// Plays a random sound from the hit group inherited from the base ship.
		/// </summary>
		private void OnTookDamage()
		{
			this.audioService.Reference.PlaySound( this.hitSounds.GetRandomContext() );
		}

		/// <summary>
		/// Awards score for this type at the ship's position before exploding.
		/// </summary>
		protected virtual void OnDied()
		{
			scoreService.Reference.AddShipScore( this.type, this.transform.position );
			Explode( Enemy.RemoveCause.Destroyed );
		}

		public void Explode( Enemy.RemoveCause explodeCause = Enemy.RemoveCause.Destroyed )
		{
			// The event fires before the ship is despawned, so listeners run while EnemyManager
			// still tracks it.
			this.DispatchOnShipDestroyedEvent( explodeCause );
			this.gameplayService.Reference.EnemyManager.DespawnEnemy( this, explodeCause );

			// Range(0, 10) is at least 8 about a fifth of the time, so roughly one explosion in
			// five also spawns a trail effect.
			bool spawnTrailExplosion = UnityEngine.Random.Range( 0f, 10f ) >= 8f;
			this.SpawnExplosion();

			if ( spawnTrailExplosion )
			{
				var enemyShipTrailExplosion = SimplePool.SpawnType( EffectPoolType.EnemyShipTrailExplosion,
				                                                    this.transform.position,
				                                                    this.transform.rotation )
				                                        .gameObject.GetComponent<EnemyShipTrailExplosion>();
				enemyShipTrailExplosion.Initialize( this );
			}
		}

		public void RunAway()
		{
			// Raised with LeftField, so EnemyManager gives no player credit.
			this.DispatchOnShipDestroyedEvent( Enemy.RemoveCause.LeftField );

			this.Despawn( Enemy.RemoveCause.LeftField );
		}

		public void Despawn( Enemy.RemoveCause removeCause )
		{
			// Raises no OnShipDestroyedEvent; only EnemyManager's own handling runs.
			this.gameplayService.Reference.EnemyManager.DespawnEnemy( this, removeCause );
		}

		public void DispatchOnShipDestroyedEvent( Enemy.RemoveCause removeCause )
		{
			if ( this.OnShipDestroyedEvent != null )
			{
				this.OnShipDestroyedEvent( this, removeCause );
			}
		}

		public void CheatInitializeEnemyTwin()
		{
			this.health.ChangeHealth( 3 );
		}

		public void ApplySectorBalance( EnemyBalanceData enemyBalanceData )
		{
			// For example, a speed of 90 with a SpeedMultiplier of 1.5 gives a currentSpeed of
			// 135; the cannon settings and both chances are overwritten on each spawn.
			this.currentSpeed = speed * enemyBalanceData.SpeedMultiplier;
			this.cannon.SetBulletSpeedMultiplier( enemyBalanceData.BulletSpeedMultiplier );
			this.cannon.SetShootInaccuracy( enemyBalanceData.ShootInaccuracy );
			this.shootChance = enemyBalanceData.ShootChance;
			this.diveChance = enemyBalanceData.DiveChance;
		}
	}
}
