using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Data
{
    /// <summary>
    /// Levels of an upgradeable item: entry 0 is the starting level, entry n what level n costs,
    /// how long it takes to be ready and the value it gives.
    /// </summary>
    [CreateAssetMenu(fileName = "UpgradeableConfig", menuName = "ScriptableObject/Galaga/Config/UpgradeableConfig")]
    public class UpgradeableConfig : ScriptableObject
    {
        [Serializable]
        public class UpgradeableEntry
        {
            #region Serialized Fields
            [SerializeField]
            private int timeInMinutes;
            [SerializeField]
            private int cost;
            [SerializeField]
            private float value;
            #endregion

            public int TimeInMinutes
            {
                get { return timeInMinutes; }
            }

            public int Cost
            {
                get { return cost; }
            }

            public float Value
            {
                get { return value; }
            }
        }

        #region Serialized Fields
        [SerializeField]
        private List<UpgradeableEntry> entries = new List<UpgradeableEntry>();
        #endregion

        #region Methods
        public int GetMaxLevel()
        {
            return entries.Count - 1;
        }

        /// <summary>
        /// Valid levels are 0 to GetMaxLevel; others throw.
        /// </summary>
        public UpgradeableEntry GetUpgradeableEntryForLevel(int level)
        {
            return entries[level];
        }
        #endregion
    }
}
