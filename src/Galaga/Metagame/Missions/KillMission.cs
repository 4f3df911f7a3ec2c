/*
 * Mission that counts enemies of the configured type destroyed by the player. While tracking, each
 * kill event from the gameplay controller's enemy manager adds one to progress when the enemy type
 * matches. Every kill then triggers a completion check.
 */
using Pelsara.Galaga.Data.Missions;
using Pelsara.Galaga.Gameplay;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.Ship.Enemy;

namespace Pelsara.Galaga.Metagame.Missions
{
    public class KillMission : Mission
    {
        private readonly KillMissionConfig killMissionConfig;
        private readonly ServiceReference<GameplayController> gameplayController = new ServiceReference<GameplayController>();

        public KillMission(MissionData missionData, KillMissionConfig killMissionConfig) : base(missionData, killMissionConfig)
        {
            this.killMissionConfig = killMissionConfig;
            // ChildInitialized reaches GetGoalAmount through IsCompleted, which reads
            // killMissionConfig, so the field must be set first.
            ChildInitialized();
        }

        protected override void StartTrackingProgress()
        {
            gameplayController.Reference.EnemyManager.EnemyDestroyedByPlayerEvent += OnEnemyDestroyedByPlayer;
        }

        protected override void StopTrackingProgress()
        {
            gameplayController.Reference.EnemyManager.EnemyDestroyedByPlayerEvent -= OnEnemyDestroyedByPlayer;
        }

        private void OnEnemyDestroyedByPlayer(EnemyShip enemyShip)
        {
            // A kill of another enemy type adds nothing but still reaches CheckForCompletion.
            if (enemyShip.Type == killMissionConfig.MissionDataConfig.EnemyType)
            {
                missionData.Progress += 1;
            }

            CheckForCompletion();
        }

        public override int GetGoalAmount()
        {
            return killMissionConfig.MissionDataConfig.AmountToKill;
        }
    }
}
