 /*
  * Serializable pairing of a time value with an EnemySpawner.
  */
 namespace Pelsara.Galaga.Gameplay.Stage
{
    using UnityEngine;

    [System.Serializable]
    public struct StageSpawnGroup
    {
        public float time;
        public EnemySpawner enemySpawner;
    }
}
