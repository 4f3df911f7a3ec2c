/*
 * Builds the Mission subclass for a mission ID by looking up its config and pairing it with the
 * player's saved MissionData. The type the config reports picks the constructor, and an unknown
 * type throws.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;
using System;

namespace Pelsara.Galaga.Metagame.Missions
{
    public class MissionFactory
    {
        private readonly ServiceReference<ConfigService> configService = new ServiceReference<ConfigService>();
        private readonly ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceReference<IPlayerSaveDataService>();

        public Mission GetMission(string missionID)
        {
            var missionConfigs = configService.Reference.Config.MissionsConfig;
            var playerSaveData = playerSaveDataService.Reference.GetPlayerSaveData();

            var missionConfig = missionConfigs.GetMissionConfig(missionID);
            // Every mission built here shares the single MissionData in the save, so a new mission
            // writes over the previous one's record.
            var missionData = playerSaveData.MissionData;

            var missionType = missionConfig.GetMissionType();
            switch (missionType)
            {
                case Mission.Type.Kill:
                    // The as cast gives null if the config's class does not match the type it
                    // reports.
                    return new KillMission(missionData, missionConfig as Data.Missions.KillMissionConfig);

                case Mission.Type.Collect:
                    return new CollectMission(missionData, missionConfig as Data.Missions.CollectMissionConfig);

                case Mission.Type.RescueFriend:
                    return new RescueFriendMission(missionData, missionConfig as Data.Missions.RescueFriendMissionConfig);

                default:
                    throw new Exception(string.Format("Mission type {0} not supported", missionType));
            }
        }
    }
}
