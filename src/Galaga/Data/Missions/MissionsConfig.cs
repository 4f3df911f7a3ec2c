using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Data.Missions
{
    /// <summary>
    /// The pool of daily missions, looked up by their unique MissionID.
    /// </summary>
    [CreateAssetMenu(fileName = "MissionsConfig", menuName = "ScriptableObject/Galaga/Config/MissionsConfig")]
    public class MissionsConfig : ScriptableObject
    {
        #region Serialized Fields
        [SerializeField]
        private List<GenericMissionConfig> missionConfigs = new List<GenericMissionConfig>();
        #endregion

        #region Methods
        /// <summary>
        /// Returns null, with an error, when no mission has that ID.
        /// </summary>
        public GenericMissionConfig GetMissionConfig(string missionID)
        {
            for (int i = 0; i < missionConfigs.Count; i++)
            {
                if (missionConfigs[i].MissionID == missionID)
                {
                    return missionConfigs[i];
                }
            }

            Debug.LogError(string.Format("No mission config with ID {0}", missionID));
            return null;
        }

        /// <summary>
        /// Draws a random mission, redrawing up to maxTries times while it is excludeId. With a
        /// single mission, or after maxTries, the excluded ID can still come back.
        /// </summary>
        public string GetRandomMissionID(string excludeId, int maxTries)
        {
            string missionID = missionConfigs[Random.Range(0, missionConfigs.Count)].MissionID;
            for (int tries = 1; tries < maxTries && missionID == excludeId; tries++)
            {
                missionID = missionConfigs[Random.Range(0, missionConfigs.Count)].MissionID;
            }

            return missionID;
        }
        #endregion
    }
}
