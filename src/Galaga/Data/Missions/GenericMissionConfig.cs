using Pelsara.Galaga.Metagame.Missions;
using UnityEngine;

namespace Pelsara.Galaga.Data.Missions
{
    /// <summary>
    /// Shared data of a daily mission; the goal lives in the subclass's MissionDataConfig.
    /// </summary>
    public abstract class GenericMissionConfig : ScriptableObject
    {
        #region Serialized Fields
        [SerializeField]
        private string missionID = string.Empty;
        [SerializeField]
        private GameObject visualPrefab;
        /// <summary>
        /// Format string of the mission text; {0} is the goal amount.
        /// </summary>
        [SerializeField]
        private string localizationKey = string.Empty;
        #endregion

        public string MissionID
        {
            get { return missionID; }
        }

        public GameObject VisualPrefab
        {
            get { return visualPrefab; }
        }

        public string LocalizationKey
        {
            get { return localizationKey; }
        }

        #region Methods
        public abstract Mission.Type GetMissionType();
        #endregion
    }

    /// <summary>
    /// Adds the typed goal data of one mission kind.
    /// </summary>
    public abstract class GenericMissionConfig<TMissionDataConfig> : GenericMissionConfig
    {
        #region Serialized Fields
        [SerializeField]
        private TMissionDataConfig missionDataConfig;
        #endregion

        public TMissionDataConfig MissionDataConfig
        {
            get { return missionDataConfig; }
        }
    }
}
