/*
 * Pooled debris for a destroyed enemy. Initialize shows the mesh that matches the enemy's type,
 * attaches a pooled ExplosionTrail and flings the rigidbody up or down, with a forward push and a
 * random spin. After explodeDuration seconds it releases the trail, spawns the explosion prefab
 * for that type and despawns itself. OnPool tints every enemy mesh with explodedColor once per
 * pooled instance. Note that enemiesMeshes is indexed by type minus one, while
 * enemiesExplosionPrefabs is indexed by the type itself.
 */
using System.Collections;
using UnityEngine;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Pooling;

namespace Pelsara.Galaga.Gameplay.Effect
{
	public class EnemyShipTrailExplosion : MonoBehaviour, IOnPool
	{
		private const string COLOR_PROPERTY_NAME = "_Color";
		
		[SerializeField]
		private EnemyShipMaterial[] enemiesMeshes;
		
		[SerializeField]
		private GameObject[] enemiesExplosionPrefabs;
		
		[SerializeField]
		private Color explodedColor;		
		
		private float explodeDuration = 3.5f;
		
		private Rigidbody rigidbody;
		
		private ExplosionTrail explosionTrail;
		
		private Vector3 direction;
		
		private Routine explodeRoutine;
		
		private Enemy.Type enemyType;
		
		public void OnPool()
		{
			this.rigidbody = GetComponent<Rigidbody>();
			
			for (int i = 0; i < this.enemiesMeshes.Length; i++)
			{
				EnemyShipMaterial enemyMesh = this.enemiesMeshes[i];
				for (int j = 0; j < enemyMesh.Renderers.Length; j++)
				{
					enemyMesh.Renderers[j].material.SetColor(COLOR_PROPERTY_NAME, this.explodedColor);
				}
			}
			
			
		}
		
		public void Initialize(EnemyShip targetEnemy)
		{
			this.enemyType = targetEnemy.Type;
			this.explosionTrail = SimplePool.SpawnType<EffectPoolType>(EffectPoolType.ExplosionTrail, transform.position, Quaternion.identity).gameObject.GetComponent<ExplosionTrail>();
			this.explosionTrail.Initialize(this.transform);
			
			ToggleEnemyMesh();
			
			// Each direction has about an even chance; for example, a down pick gives a velocity
			// of (0, -120, 0) plus 50 along the current forward.
			if (Random.Range(0.0f, 1.0f) <= 0.5f)
				this.direction = Vector3.down	* 120.0f;
			else
				this.direction = Vector3.up		* 120.0f;

			this.direction += transform.forward * 50.0f;

			this.rigidbody.velocity = this.direction;
			// Each torque axis is a random value between -1 and 1, times 1000. VelocityChange
			// applies it without regard to the rigidbody's mass.
			this.rigidbody.AddTorque(new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)) * 1000.0f, ForceMode.VelocityChange);

			// A reused instance may still have a routine from its last use, and stopping it keeps
			// that routine from ending this new flight early.
			if (this.explodeRoutine != null)
				this.explodeRoutine.Stop();
			
			this.explodeRoutine = Routine.Start(ExplosionRoutine());
		}
		
		private void ToggleEnemyMesh()
		{
			for (int i = 0; i < this.enemiesMeshes.Length; i++)
			{
				EnemyShipMaterial enemyMesh = this.enemiesMeshes[i];
				// Type 1 shows enemiesMeshes[0], type 2 shows enemiesMeshes[1], and so on; every
				// other mesh is hidden.
				enemyMesh.root.SetActive(i == (int)this.enemyType - 1);
			}
		}		
		
		private IEnumerator ExplosionRoutine () {

			float time = 0.0f;
			// The count uses scaled Time.deltaTime, so a higher time scale shortens the flight in
			// real time.
			while (time <= this.explodeDuration) {
				time += Time.deltaTime;
				yield return null;
			}
			
			if (this.explosionTrail != null)
				this.explosionTrail.StartDespawnRoutine();
			
			SpawnExplosion();
		}
		
	    private void SpawnExplosion () {
	        SimplePool.Spawn(GetExplosion(), this.transform.position, Quaternion.identity);
	        // Spawns the explosion at the current position before despawning itself.
	        SimplePool.Despawn(this.gameObject);
	    }

        private GameObject GetExplosion()
        {
            // A type beyond the array logs a warning and falls back to a random prefab.
            if ((int)this.enemyType < this.enemiesExplosionPrefabs.Length)
            {
                return this.enemiesExplosionPrefabs[(int)this.enemyType];
            }

            Debug.LogWarning("Can't find explosion for enemy type: " + this.enemyType);
            return this.enemiesExplosionPrefabs[Random.Range(0, this.enemiesExplosionPrefabs.Length)];
        }
	}
}
