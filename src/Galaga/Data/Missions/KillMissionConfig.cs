/*
 * Asset for a kill mission: the base class supplies the ID, visual and text key,
 * KillMissionDataConfig supplies the enemy type and count, and the override marks it as Kill.
 */
using Pelsara.Galaga.Metagame.Missions;
using UnityEngine;

namespace Pelsara.Galaga.Data.Missions
{
    /// <summary>
    /// Kill a number of enemies of one type.
    /// </summary>
    [CreateAssetMenu(fileName = "KillMissionConfig", menuName = "ScriptableObject/Galaga/Config/Missions/KillMissionConfig")]
    public class KillMissionConfig : GenericMissionConfig<KillMissionDataConfig>
    {
        #region Methods
        /// <summary>
        /// MissionsConfig stores missions as the non-generic base, so this override is what tells
        /// code which goal data a mission has.
        /// </summary>
        public override Mission.Type GetMissionType()
        {
            return Mission.Type.Kill;
        }
        #endregion
    }
}
