/*
 * Mission that counts rescues through player ship formation changes. While tracking, each
 * formation change event from the gameplay controller's player adds one to progress when the new
 * formation has exactly two ships. Every change then triggers a completion check.
 */
using Pelsara.Galaga.Data.Missions;
using Pelsara.Galaga.Gameplay;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.Ship.Player;
using System.Collections.Generic;

namespace Pelsara.Galaga.Metagame.Missions
{
    public class RescueFriendMission : Mission
    {
        private readonly RescueFriendMissionConfig rescueFriendMissionConfig;
        private readonly ServiceReference<GameplayController> gameplayController = new ServiceReference<GameplayController>();

        public RescueFriendMission(MissionData missionData, RescueFriendMissionConfig rescueFriendMissionConfig) : base(missionData, rescueFriendMissionConfig)
        {
            this.rescueFriendMissionConfig = rescueFriendMissionConfig;
            // ChildInitialized reaches GetGoalAmount through IsCompleted, which reads
            // rescueFriendMissionConfig, so the field must be set first.
            ChildInitialized();
        }

        protected override void StartTrackingProgress()
        {
            gameplayController.Reference.Player.OnPlayerShipFormationChangeEvent += OnPlayershipFormationChange;
        }

        protected override void StopTrackingProgress()
        {
            gameplayController.Reference.Player.OnPlayerShipFormationChangeEvent -= OnPlayershipFormationChange;
        }

        private void OnPlayershipFormationChange(List<PlayerShip> playerShips)
        {
            // Any change ending with two ships counts, such as one ship becoming two. Changes to
            // any other count only recheck completion.
            if (playerShips.Count == 2)
            {
                missionData.Progress += 1;
            }

            CheckForCompletion();
        }

        public override int GetGoalAmount()
        {
            return rescueFriendMissionConfig.MissionDataConfig.AmountToRescue;
        }
    }
}
