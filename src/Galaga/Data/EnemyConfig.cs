/*
 * Provides enemy prefab entries by enemy type and per-sector balance rows read from an
 * EnemyBalance asset. Balance lookups are memoized in a nested dictionary keyed first by type and
 * then by sector, filled lazily the first time each pair is requested.
 */
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Ship.Player;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Data
{
    [CreateAssetMenu(fileName = "EnemyConfig", menuName = "ScriptableObject/Galaga/Config/EnemyConfig")]
    public class EnemyConfig : ScriptableObject
    {
        #region Serialized Fields
        [SerializeField]
        private EnemyBalance enemyBalanceFile = null;
        #endregion Serialized Fields
		
		#region Public Fields

        public List<EnemyConfigEntry> EnemyConfigs = new List<EnemyConfigEntry>();
        
        #endregion
		
		#region Private Fields
		
        /// <summary>
        /// Private and not serialized, so it starts empty and fills only through
        /// GetEnemyBalanceData.
        /// </summary>
        private Dictionary<Enemy.Type, Dictionary<int, EnemyBalanceData>> enemiesBalance = new Dictionary<Enemy.Type, Dictionary<int, EnemyBalanceData>>();

        #endregion

		
		#region Methods


        #region Getters
        public EnemyConfigEntry GetEnemyConfig(Enemy.Type enemyType)
        {
            // List.Find returns the first entry whose type matches, or null when none does.
            return EnemyConfigs.Find(entry => entry.EnemyType == enemyType);
        }

        public EnemyBalanceData GetEnemyBalanceData(Enemy.Type type, int sector)
        {
            if(!enemiesBalance.ContainsKey (type))
            {
                enemiesBalance.Add(type, new Dictionary<int, EnemyBalanceData>());
            }

            
            if (!enemiesBalance[type].ContainsKey(sector))
            {
                EnemyBalanceData lastBalanceData = null;
                // The scan expects each type's rows in ascending Tier order. It remembers the last
                // row below the sector, caches an exact match, and stops at the first higher tier.
                // Example: tiers 1, 3 and 5 with sector 4 keep tier 3 and break at 5.
                for (int i = 0; i < enemyBalanceFile.dataArray.Length; ++i)
                {
                    EnemyBalanceData item = enemyBalanceFile.dataArray[i];
                    if (item.EnemyType != type)
                        continue;
                    if (item.Tier < sector)
                    {
                        lastBalanceData = item;
                    }
                    else if (item.Tier == sector)
                    {
                        enemiesBalance[type].Add(sector, item);
                        break;
                    }
                    else if(item.Tier > sector)
                    {
                        break;
                    }
                }

                // Without an exact tier, the closest lower row is cached. If every row for the
                // type is higher, or the type has no rows, null is cached and returned for this
                // pair.
                if (!enemiesBalance[type].ContainsKey(sector))
                {
                    enemiesBalance[type].Add(sector, lastBalanceData);
                }
            }

            return enemiesBalance[type][sector];
        }

        #endregion
        #endregion
    }

    [System.Serializable]
    public class EnemyConfigEntry
    {
        public EnemyShip EnemyShipPrefab = null;
        public Enemy.Type EnemyType = Enemy.Type.Bee;
    }
}
