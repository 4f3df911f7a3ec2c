/*
 * Serializable base for one upgrade step of an ability, holding its upgrade level, cost, text and
 * upgrade time in minutes. Only cost, text and time are exposed as properties, and subclasses add
 * their ability-specific public fields.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [Serializable]
    public abstract class AbilitySlotConfig
    {

        #region Serialized Fields
        [SerializeField]
        private int upgradeLevel;
        [SerializeField]
        private int cost;
        [SerializeField]
        private string upgradetext = string.Empty;
        [SerializeField]
        private float upgradeTimeInMinutes = 1f;
        #endregion
        public string UpgradeText
        {
            get { return upgradetext; }
        }

        public int Cost
        {
            get { return cost; }
        }

        public float UpgradeTimeInMinutes
        {
            get { return upgradeTimeInMinutes; }
        }
    }
}
