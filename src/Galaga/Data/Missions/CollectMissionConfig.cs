/*
 * Daily mission asset whose typed goal is a CollectMissionDataConfig, made from the Missions asset
 * menu, with the shared ID, visual and text held by the base class.
 */
using Pelsara.Galaga.Metagame.Missions;
using UnityEngine;

namespace Pelsara.Galaga.Data.Missions
{
    /// <summary>
    /// Collect a number of pickups of one type.
    /// </summary>
    [CreateAssetMenu(fileName = "CollectMissionConfig", menuName = "ScriptableObject/Galaga/Config/Missions/CollectMissionConfig")]
    public class CollectMissionConfig : GenericMissionConfig<CollectMissionDataConfig>
    {
        #region Methods
        /// <summary>
        /// The base class declares this abstract, so each mission asset reports its own kind.
        /// </summary>
        public override Mission.Type GetMissionType()
        {
            return Mission.Type.Collect;
        }
        #endregion
    }
}
