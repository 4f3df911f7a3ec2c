/*
 * Serialized goal of a collect mission, edited inside a CollectMissionConfig asset: which pickup
 * type counts and how many of it are needed, exposed through read-only getters.
 */
using System;
using Pelsara.Galaga.Gameplay.Pickups;
using UnityEngine;

namespace Pelsara.Galaga.Data.Missions
{
    /// <summary>
    /// Goal of a collect mission: pickups of PickUpType collected.
    /// </summary>
    [Serializable]
    public class CollectMissionDataConfig
    {
        #region Serialized Fields
        [SerializeField]
        private PickUpType pickUpType = PickUpType.Coins;
        /// <summary>
        /// Starts at 1 in a new entry, just as the pickup type starts at Coins.
        /// </summary>
        [SerializeField]
        private int amountToCollect = 1;
        #endregion

        public PickUpType PickUpType
        {
            get { return pickUpType; }
        }

        public int AmountToCollect
        {
            get { return amountToCollect; }
        }
    }
}
