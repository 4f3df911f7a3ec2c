/*
 * Runs one play session: it starts a game from sector 0 or a chosen sector, moves the play state
 * machine between stage, hyperspace and boss phases, and handles player death, continue and reset.
 * Awake subscribes to the reset and continue transitions of the game state machine and to player
 * death, and OnDestroy removes the same three handlers. StartGame must come before IntroComplete,
 * which enables shooting and starts the sector controller at startingSector. StartGame creates the
 * DamageTriggerController that continue and reset clear, and reset discards it again.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Time;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Friends;
using Pelsara.Galaga.Gameplay.GridSystem;
using Pelsara.Galaga.Gameplay.Input;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Gameplay.Splines;
using Pelsara.Galaga.Gameplay.Stage;
using Pelsara.Galaga.Gameplay.Boss;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.StateMachine.Play;
using Pelsara.Galaga.UI;
using Pelsara.Galaga.UI.InGame;
using Pelsara.Implementation.GameAnalytic;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Pelsara.Galaga.Gameplay.Sector;
using Pelsara.Galaga.Gameplay.Ship;

namespace Pelsara.Galaga.Gameplay {
    public class GameplayController : MonoBehaviour {
        [SerializeField]
        private SectorController sectorController = default;
        [SerializeField]
        private StageFlow stageFlow = default;
        [SerializeField]
        private Ship.Player.Player player = default;
        [SerializeField]
        private Hyperspace hyperSpace = default;
        [SerializeField]
        private DisplayRandomFriendImage displayRandomFriendImage = default;
        [SerializeField]
        private GridController gridController = default;
        [SerializeField]
        private SplineController splineController = default;
        [SerializeField]
        private FieldController fieldController = default;
        [SerializeField]
        private PickUpController pickUpController = default;
        [SerializeField]
        private BossPlayController bossPlayController = default;
        private ServiceReference<UIManager> uiManagerService;
        private ServiceReference<InputController> inputService;
        private ServiceReference<ITimeScaleController> timeScaleService;
        private ServiceReference<StageEventBusService> stageEventBusService;
        private ServiceReference<IPlayerSaveDataService> playerSaveDataService;
        private ServiceReference<MessageDisplayController> messageService;
        private ServiceReference<ScoreController> scoreService;
        private ServiceReference<IAudioService> audioService;
        private ServiceReference<GameAnalytic> gameAnalytic;
        private ServiceReference<GameStateMachine> gameStateMachine;
        private ServiceReference<GameDataController> gameDataController;
        private ServiceReference<ILocalizationService> localizationService;
        private EnemyManager enemyManager = new EnemyManager();
        /// <summary>
        /// Holds 1 until StartGameFromBegin sets 0 or StartGameInSector sets the requested sector;
        /// IntroComplete passes it to the sector controller.
        /// </summary>
        private int startingSector = 1;
        private Stopwatch gameplayStopwatch = new Stopwatch();
        private PlayStateMachine playStateMachine = new PlayStateMachine();
        /// <summary>
        /// Created fresh by each StartGame and set to null by OnResetGameplay, so continue and
        /// reset both need a StartGame since the last reset.
        /// </summary>
        private DamageTriggerController damageTriggerController;
        /// <summary>
        /// Set true in IntroComplete; other code can change it through CanRevive.
        /// </summary>
        private bool canRevive;

        /// <summary>
        /// The pending game-over countdown, kept so a new death can stop the old one before
        /// starting again.
        /// </summary>
        private Routine gameOverRoutine = null;

        public bool CanRevive {
            get {
                return canRevive;
            }

            set {
                canRevive = value;
            }
        }

        public int StartingSector {
            get {
                return startingSector;
            }
        }

        public PlayStateMachine PlayStateMachine {
            get {
                return playStateMachine;
            }
        }

        public DamageTriggerController DamageTriggerController {
            get {
                return damageTriggerController;
            }
        }

        public Ship.Player.Player Player {
            get {
                return player;
            }
        }

        public DisplayRandomFriendImage DisplayRandomFriendImage {
            get {
                return displayRandomFriendImage;
            }
        }

        public GridController GridController {
            get {
                return gridController;
            }
        }

        public SplineController SplineController {
            get {
                return splineController;
            }
        }

        public FieldController FieldController {
            get {
                return fieldController;
            }
        }

        public PickUpController PickUpController {
            get {
                return pickUpController;
            }
        }

        public EnemyManager EnemyManager {
            get {
                return enemyManager;
            }
        }

        public StageFlow StageFlow {
            get {
                return stageFlow;
            }
        }

        public SectorController SectorController {
            get {
                return sectorController;
            }
        }

        public BossPlayController BossPlayController {
            get {
                return bossPlayController;
            }
        }

        /// <summary>
        /// The game state machine service is resolved here, so it must be reachable when this
        /// component wakes.
        /// </summary>
        private void Awake() {
            gameStateMachine.Reference.GetTransition<ResetGameTransition>().OnStartTransitionEvent += OnResetGameplay;
            gameStateMachine.Reference.GetTransition<ContinueGameTransition>().OnEndTransitionEvent += OnContinueFired;
            player.OnPlayerDiedEvent += OnPlayerDied;
        }

        public void StartGameFromBegin() {
            startingSector = 0;
            StartGame();
        }
        public void StartGameInSector(int sector) {
            startingSector = sector;
            // The background is hidden and then shown for the requested sector before the game
            // starts.
            ServiceLocator.Instance.GetService<BackgroundController>(true).HideBackground();
            ServiceLocator.Instance.GetService<BackgroundController>(true).ShowBackground(sector);
            StartGame();
        }

        /// <summary>
        /// Blocks the back button, switches to the Intro screen and performs the start transition,
        /// then resets enemies, starts the play state machine and builds a new damage trigger
        /// controller. Shooting stays off until IntroComplete turns it on.
        /// </summary>
        private void StartGame() {
            uiManagerService.Reference.BlockBackButton();
            uiManagerService.Reference.ChangeScreenTo("Intro");
            gameStateMachine.Reference.DoTransition<StartGameTransition>();
            enemyManager.Reset();
            playStateMachine.Start();
            damageTriggerController = new DamageTriggerController();
            player.SetAllowShooting(false);
        }

        public void OnPlayerDied() {
            // Stopping the earlier routine keeps repeated deaths from stacking several game-over
            // sequences; each death restarts the full 3.5 second wait.
            if (gameOverRoutine != null) {
                gameOverRoutine.Stop();
            }

            gameOverRoutine = Routine.Start(GameOverRoutine());
        }

        private void OnDestroy() {
            gameStateMachine.Reference.GetTransition<ResetGameTransition>().OnStartTransitionEvent -= OnResetGameplay;
            gameStateMachine.Reference.GetTransition<ContinueGameTransition>().OnEndTransitionEvent -= OnContinueFired;
            player.OnPlayerDiedEvent -= OnPlayerDied;
        }

        #region GameplayFlow

        /// <summary>
        /// Everything the intro held back is enabled here; the sector starts last, after time has
        /// been resumed.
        /// </summary>
        public void IntroComplete() {
            playStateMachine.DoTransition<IntroCompletePlayTransition>();
            player.SetAllowShooting(true);
            gameplayStopwatch.Start();

            stageEventBusService.Reference.DispatchOnGameStartEvent();
            timeScaleService.Reference.ResumeGame();
            canRevive = true;
            sectorController.StartSector(startingSector);
        }

        /// <summary>
        /// Each phase starter hands the completion callback to its phase component and then moves
        /// the play state machine into the matching state.
        /// </summary>
        public void StartStage(System.Action completeCallback) {
            stageFlow.StartGameEvent(completeCallback);

            // Only the stage phase checks the current state, so back-to-back stages do not repeat
            // the transition; hyperspace and boss always transition.
            if (!(playStateMachine.CurrentState is StagePlayState)) {
                playStateMachine.DoTransition<ToStagePlayTransition>();
            }
        }

        public void StartHyperspace(System.Action completeCallback) {
            hyperSpace.StartGameEvent(completeCallback);
            playStateMachine.DoTransition<ToHyperspacePlayTransition>();
        }

        public void StartBoss(System.Action completeCallback) {
            bossPlayController.StartGameEvent(completeCallback);
            playStateMachine.DoTransition<ToBossPlayTransition>();
        }

        /// <summary>
        /// Handler for the end of the continue transition: clears the current wave, every enemy and
        /// active damage triggers, then respawns the ship in the In Game screen with time resumed.
        /// </summary>
        public void OnContinueFired() {
            timeScaleService.Reference.ResumeGame();
            uiManagerService.Reference.ChangeScreenTo("In Game");
            stageFlow.EndCurrentWaveEvents();
            // Continue passes true here while reset passes false.
            enemyManager.RemoveAllEnemiesOfAllTypes(true);
            damageTriggerController.ClearActiveDamageTrigger();
            player.RespawnShipToContinue();
        }

        /// <summary>
        /// Handler for the start of the reset transition. It dereferences damageTriggerController
        /// before nulling it, so it requires StartGame to have run since the previous reset.
        /// </summary>
        public void OnResetGameplay() {
            stageFlow.Stop();
            enemyManager.RemoveAllEnemiesOfAllTypes(false);
            player.ResetShip();
            player.SetSwingAxis(ShipSwing.SwingAxis.Z);
            pickUpController.ClearActivePickups();
            damageTriggerController.ClearActiveDamageTrigger();
            damageTriggerController = null;
            playStateMachine.Stop();
        }

        private IEnumerator GameOverRoutine() {
            // The wait is linked to this routine through LinkToStopRoutine before it is awaited,
            // the same pattern AttackController uses for its shooting intervals.
            Routine waitRoutine = Routine.WaitForSeconds(3.5f);
            yield return new LinkToStopRoutine(waitRoutine);
            yield return waitRoutine;

            // After the wait, time is paused and player data saved before the die transition and
            // the switch to the game-over screen.
            timeScaleService.Reference.PauseGame();
            playerSaveDataService.Reference.Save();

            // A pointer-up event built from the current EventSystem is sent to the input
            // controller before the state change.
            inputService.Reference.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
            gameStateMachine.Reference.DoTransition<DieGameTransition>();
            uiManagerService.Reference.ChangeScreenTo("GameOverScreen");
        }

        public bool IsInHyperspace() {
            // True only when the game state is PlayGameState and the play state is
            // HyperspacePlayState; either one alone returns false.
            if (gameStateMachine.Reference.CurrentState is PlayGameState && playStateMachine.CurrentState is HyperspacePlayState) {
                return true;
            }
            return false;
        }
        #endregion
    }
}
