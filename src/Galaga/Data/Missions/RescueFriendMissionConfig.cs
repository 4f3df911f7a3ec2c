using Pelsara.Galaga.Metagame.Missions;
using UnityEngine;

namespace Pelsara.Galaga.Data.Missions
{
    /// <summary>
    /// Rescue friends, counted as formation changes that leave two player ships.
    /// </summary>
    [CreateAssetMenu(fileName = "RescueFriendMissionConfig", menuName = "ScriptableObject/Galaga/Config/Missions/RescueFriendMissionConfig")]
    public class RescueFriendMissionConfig : GenericMissionConfig<RescueFriendMissionDataConfig>
    {
        #region Methods
        public override Mission.Type GetMissionType()
        {
            return Mission.Type.RescueFriend;
        }
        #endregion
    }
}
