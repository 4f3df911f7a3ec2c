/*
 * Records one position in a grid: its index, the enemy type it accepts and the enemy ship
 * currently placed there. A slot counts as free exactly when no ship is assigned, so Clear and
 * AssignShip are what move it between free and occupied.
 */
using UnityEngine;
using Pelsara.Galaga.Gameplay.Ship.Enemy;

namespace Pelsara.Galaga.Gameplay.GridSystem
{
    public class GridSlot : MonoBehaviour
    {
        [SerializeField] private int enemiesType;
        [SerializeField] private int index;

        private EnemyShip currentShip;

        public int Index => index;
        public EnemyShip CurrentShip => currentShip;
        public int EnemiesType => enemiesType;

        public bool IsFree()
        {
            return currentShip == null;
        }

        public void SetEnemiesType(int targetEnemiesType)
        {
            enemiesType = targetEnemiesType;
        }

        public void Clear()
        {
            currentShip = null;
        }

        public void AssignShip(EnemyShip enemyShip)
        {
            currentShip = enemyShip;
        }

        public void SetIndex(int targetIndex)
        {
            index = targetIndex;
        }
    }
}
