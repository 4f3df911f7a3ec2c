/*
 * Mission that counts pickups of the configured type. While tracking, each pickup event from the
 * gameplay controller's pickup controller adds one to progress when the type matches. Every pickup
 * then asks the base class to check for completion.
 */
using Pelsara.Galaga.Data.Missions;
using Pelsara.Galaga.Gameplay;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.Pickups;

namespace Pelsara.Galaga.Metagame.Missions
{
    public class CollectMission : Mission
    {
        private readonly CollectMissionConfig collectMissionConfig;
        private readonly ServiceReference<GameplayController> gameplayController = new ServiceReference<GameplayController>();

        public CollectMission(MissionData missionData, CollectMissionConfig collectMissionConfig) : base(missionData, collectMissionConfig)
        {
            this.collectMissionConfig = collectMissionConfig;
            // ChildInitialized reaches GetGoalAmount through IsCompleted, and that reads
            // collectMissionConfig, so this call must come after the field is set.
            ChildInitialized();
        }

        protected override void StartTrackingProgress()
        {
            gameplayController.Reference.PickUpController.OnPickUpPickedUpEvent += OnPickUpPickedUp;
        }

        protected override void StopTrackingProgress()
        {
            gameplayController.Reference.PickUpController.OnPickUpPickedUpEvent -= OnPickUpPickedUp;
        }

        private void OnPickUpPickedUp(PickUp pickUp)
        {
            var collectedPickUpType = pickUp.Type;
            // HyperSpaceCoins are counted as Coins, so a Coins mission also advances on them.
            if (collectedPickUpType == PickUpType.HyperSpaceCoins)
            {
                collectedPickUpType = PickUpType.Coins;
            }

            if (collectedPickUpType == collectMissionConfig.MissionDataConfig.PickUpType)
            {
                missionData.Progress += 1;
            }

            CheckForCompletion();
        }

        public override int GetGoalAmount()
        {
            return collectMissionConfig.MissionDataConfig.AmountToCollect;
        }
    }
}
