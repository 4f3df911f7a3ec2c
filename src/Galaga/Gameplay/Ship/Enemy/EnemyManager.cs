/*
 * Spawns enemy ships from the pool and tracks the live ones by type, along with a total count.
 * SpawnEnemy reads the type's prefab and the current sector's balance from the config, applies the
 * balance and records the ship. DespawnEnemy undoes that, returns the ship to the pool, and raises
 * EnemyDestroyedByPlayerEvent only for ships that were destroyed rather than ones that left. Ships
 * reach DespawnEnemy through their own Explode, RunAway or Despawn.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Pooling;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Enemy
{
	public class EnemyManager
	{
		public delegate void EnemyDelegate( EnemyShip enemyShip );

		public event EnemyDelegate EnemyDestroyedByPlayerEvent;

		private ServiceReference<ConfigService>		   configService   = new ServiceReference<ConfigService>();
		private ServiceReference<GameplayController> gameplayService = new ServiceReference<GameplayController>();

		private Dictionary<Enemy.Type, List<EnemyShip>> aliveEnemies	 = new Dictionary<Enemy.Type, List<EnemyShip>>();
		private int												 aliveEnemiesCount;

		public int AliveEnemiesCount
		{
			get { return aliveEnemiesCount; }
		}

		/// <summary>
		/// Forgets all tracked ships without despawning them.
		/// </summary>
		public void Reset()
		{
			this.aliveEnemiesCount = 0;
			this.aliveEnemies.Clear();
		}

		public EnemyShip SpawnEnemy( Enemy.Type type )
		{
			var       enemyConfig	 = this.configService.Reference.Config.EnemyConfig.GetEnemyConfig( type );
			EnemyBalanceData enemyBalance = this.configService.Reference.Config.EnemyConfig.GetEnemyBalanceData( type, this.gameplayService.Reference.SectorController.Sector );

			var	  mob			 = SimplePool.Spawn( enemyConfig.EnemyShipPrefab.gameObject );
			var enemyShip = mob.GetComponent<EnemyShip>();

			enemyShip.ApplySectorBalance( enemyBalance );

			if ( this.aliveEnemies.ContainsKey( type ) == false )
			{
				this.aliveEnemies.Add( type, new List<EnemyShip>() );
			}

			this.aliveEnemies[type].Add( enemyShip );
			this.aliveEnemiesCount++;

			return enemyShip;
		}

		/// <summary>
		/// The ship must have been spawned here: an untracked type makes the lookup throw, and the
		/// count drops even when Remove finds nothing, so each ship is despawned once per spawn.
		/// </summary>
		public void DespawnEnemy( EnemyShip enemy, Enemy.RemoveCause removeCause )
		{
			this.aliveEnemies[enemy.Type].Remove( enemy );
			SimplePool.Despawn( enemy.gameObject );
			this.aliveEnemiesCount--;

			DispatchEnemyDespawned( enemy, removeCause );
		}

		/// <summary>
		/// An empty list of types returns 0.
		/// </summary>
		public int GetAliveEnemiesOfType( params Enemy.Type[] targetTypes )
		{
			int result = 0;
			foreach ( KeyValuePair<Enemy.Type, List<EnemyShip>> pair in this.aliveEnemies )
			{
				if ( targetTypes.Contains( pair.Key ) )
				{
					result += pair.Value.Count;
				}
			}

			return result;
		}

		private void DispatchEnemyDespawned( EnemyShip enemy, Enemy.RemoveCause removeCause )
		{
			if ( removeCause == Enemy.RemoveCause.Destroyed )
			{
				if ( this.EnemyDestroyedByPlayerEvent != null )
				{
					this.EnemyDestroyedByPlayerEvent( enemy );
				}
			}
		}

		public void RemoveAllEnemiesOfAllTypes( bool withExplosionAndByPlayer )
		{
			foreach ( KeyValuePair<Enemy.Type, List<EnemyShip>> pair in this.aliveEnemies )
			{
				this.RemoveAllEnemies( pair.Value, withExplosionAndByPlayer );
			}
		}

		private void RemoveAllEnemies( List<EnemyShip> enemies, bool withExplosionAndByPlayer )
		{
			// Goes backwards because Explode and Despawn come back through DespawnEnemy, which
			// removes the ship from this same list.
			for ( int i = enemies.Count - 1; i >= 0 ; i-- )
			{
				EnemyShip enemy = enemies[i];
				if ( withExplosionAndByPlayer )
				{
					// The Destroyed cause raises EnemyDestroyedByPlayerEvent for each ship, while
					// LeftField removes them quietly.
					enemy.Explode(Enemy.RemoveCause.Destroyed);
				}
				else
				{
					enemy.Despawn( Enemy.RemoveCause.LeftField );
				}
			}
		}

		public bool GetClosestEnemyShip( Vector3 worldPosition, out EnemyShip closestEnemy )
		{
			closestEnemy = null;

			if ( aliveEnemiesCount == 0 )
			{
				return false;
			}

			float closestDistance = float.PositiveInfinity;

			foreach ( KeyValuePair<Enemy.Type, List<EnemyShip>> pair in this.aliveEnemies )
			{
				for ( int i = 0; i < pair.Value.Count; i++ )
				{
					EnemyShip	ship	 = pair.Value[i];
					// Squared distance avoids a square root and still orders ships correctly. Only
					// visible ships can win, so the result is false when none is on screen.
					float distanceCheck = ( ship.transform.position - worldPosition ).sqrMagnitude;

					if ( distanceCheck < closestDistance )
					{
						if ( ship.RendererVisibilityChecker.IsVisible )
						{
							closestDistance = distanceCheck;
							closestEnemy	= ship;
						}
					}
				}
			}

			return closestEnemy != null;
		}
	}
}
