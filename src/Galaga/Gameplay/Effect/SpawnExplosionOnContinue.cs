/*
 * SpawnExplosion takes the explosion prefab from the pool at this transform's position with no
 * rotation; PlayerExplosion calls it on continue.
 */
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Effect
{
	public class SpawnExplosionOnContinue : MonoBehaviour
	{		
		#region Inspector
		[SerializeField] private Explosion explosion;
		#endregion
		
		public void SpawnExplosion()
		{
			SimplePool.Spawn(explosion.gameObject, transform.position, Quaternion.identity);
		}
	}
}
