/*
 * Drives a single stage as a game event. Starting it takes the next stage config from the
 * StagesGenerator on the same GameObject, announces it on the stage event bus, waits the
 * configured intro time, then builds a Stage and starts its waves. When the Stage reports
 * completion, an outro delay runs, then a routine polls each frame until the player is alive. Only
 * then is the completion dispatched and the event marked complete. The intro, outro and
 * player-wait routines are kept in fields so Stop can cancel whichever is pending.
 */
using Pelsara.Framework.Core;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using System.Collections;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Stage
{
    public class StageFlow : GameEvent
    {
        // Controller and Services references
        private Data.StageConfig currentStageConfig;

        ServiceReference<ConfigService> configService;
        ServiceReference<StageEventBusService> stageEventBusService;

        // References
        StagesGenerator stagesGenerator;

        // Properties
        private Stage currentStage;
        
        public StageFlow()
        {

        }

        /// <summary>
        /// Both wait times are read through the config service at the moment they are used rather
        /// than cached.
        /// </summary>
        private float introStageWaitTime { get { return configService.Reference.Config.StageTimeConfig.IntroStageWaitTime; } }
        private float outroStageWaitTime { get { return configService.Reference.Config.StageTimeConfig.OutroStageWaitTime; } }

        public StagesGenerator StagesGenerator { get { return stagesGenerator; } }

        public Data.StageConfig CurrentStageConfig { get { return currentStageConfig; } }
        public Stage CurrentStage { get { return currentStage; } }

        Routine stageIntroRoutine;
        Routine stageOutroRoutine;
        Routine waitForPlayerAliveRoutine;

        private void Awake()
        {
            // The intro routine depends on this lookup, so the generator must be on this same
            // GameObject.
            stagesGenerator = GetComponent<StagesGenerator>();
        }

        protected override void StartGameEvent()
        {
            StartStage();
        }

        private void StartStage()
        {
            StartStageWithIntroWaitRoutine();
        }

        private void StartStageWithIntroWaitRoutine()
        {
            // Stopping a previous intro first keeps two intros from both creating a Stage.
            if (stageIntroRoutine != null) { stageIntroRoutine.Stop(); }

            stageIntroRoutine = Routine.Start(StartStageWithIntroWait(), this);
        }

        private IEnumerator StartStageWithIntroWait()
        {
            // The config is taken and announced before the intro wait, so listeners receive the
            // stage start while the intro delay is still running.
            currentStageConfig = stagesGenerator.GetNextStage();
            stageEventBusService.Reference.DispatchOnStageStartEvent(currentStageConfig);

            Routine waitRoutine = Routine.WaitForSeconds(introStageWaitTime);
            yield return new LinkToStopRoutine(waitRoutine);
            yield return waitRoutine;

            // WaitStageComplete is handed to the Stage as its completion callback, which starts
            // the outro chain.
            currentStage = new Stage(currentStageConfig, WaitStageComplete);
            currentStage.StartWaves();
        }

        private void WaitStageComplete()
        {
            // Stored so Stop can cancel it before the player check starts.
            stageOutroRoutine = Routine.WaitForSeconds(outroStageWaitTime, StageCompleteCheckPlayer);
        }

        private void StageCompleteCheckPlayer()
        {
            waitForPlayerAliveRoutine = Routine.Start(WaitForPlayerAliveEnumerator());
        }

        IEnumerator WaitForPlayerAliveEnumerator()
        {
            // The loop polls once per frame and finishes only when IsAlive is true, so a dead
            // player holds back the stage completion.
            ServiceReference<GameplayController> gameplayController = new ServiceReference<GameplayController>();
            while (!gameplayController.Reference.Player.IsAlive) { yield return null; }

            StageComplete();
        }

        private void StageComplete()
        {
            // The complete event is dispatched before the base Complete call, so bus listeners see
            // it first.
            stageEventBusService.Reference.DispatchOnStageCompleteEvent(currentStageConfig);
            Complete();
        }

        /// <summary>
        /// Stops the intro, the running stage, the outro and the wait for the player, and drops the
        /// references so a later stop call does nothing.
        /// </summary>
        public void Stop()
        {
            if (stageIntroRoutine != null) { stageIntroRoutine.Stop(); }
            stageIntroRoutine = null;
            if (currentStage != null) { currentStage.Stop(); }
            currentStage = null;
            if (stageOutroRoutine != null) { stageOutroRoutine.Stop(); }
            stageOutroRoutine = null;

            if (waitForPlayerAliveRoutine != null) { waitForPlayerAliveRoutine.Stop(); }
            waitForPlayerAliveRoutine = null;
        }

        public void EndCurrentWaveEvents()
        {
            // Passes down through Stage and Wave to the running wave's end condition; with no
            // stage running it does nothing.
            if (currentStage != null) { currentStage.EndCurrentWaveEvents(); }
        }
    }
}
