using System;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using UnityEngine;

namespace Pelsara.Galaga.Data.Missions
{
    /// <summary>
    /// Goal of a kill mission: enemies of EnemyType destroyed by the player.
    /// </summary>
    [Serializable]
    public class KillMissionDataConfig
    {
        #region Serialized Fields
        [SerializeField]
        private Enemy.Type enemyType = Enemy.Type.Bee;
        [SerializeField]
        private int amountToKill = 1;
        #endregion

        public Enemy.Type EnemyType
        {
            get { return enemyType; }
        }

        public int AmountToKill
        {
            get { return amountToKill; }
        }
    }
}
