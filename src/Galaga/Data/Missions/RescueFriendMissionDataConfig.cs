using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Missions
{
    /// <summary>
    /// Goal of a rescue mission: friends rescued.
    /// </summary>
    [Serializable]
    public class RescueFriendMissionDataConfig
    {
        #region Serialized Fields
        [SerializeField]
        private int amountToRescue = 1;
        #endregion

        public int AmountToRescue
        {
            get { return amountToRescue; }
        }
    }
}
