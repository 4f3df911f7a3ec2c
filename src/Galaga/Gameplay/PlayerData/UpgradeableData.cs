/*
 * Serializable record of a level and a bought time kept as a long, with plain get/set properties
 * and no validation.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.PlayerData
{
    public class UpgradeableData
    {
        [SerializeField]
        private int level;
        [SerializeField]
        private long boughtTime;

        public int Level
        {
            get
            {
                return level;
            }

            // Stored as given, with no bounds or ordering checks.
            set
            {
                level = value;
            }
        }

        public long BoughtTime
        {
            get
            {
                return boughtTime;
            }

            set
            {
                boughtTime = value;
            }
        }

        
    }
}
