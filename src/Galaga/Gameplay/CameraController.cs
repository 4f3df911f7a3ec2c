/*
 * Moves the camera in two modes. While the play state is active, LateUpdate follows a fraction of
 * the player's offset along the allowed axes. Otherwise, named animations play, followed by an
 * optional static pose and callback once the longest clip has had time to finish. Game reset and
 * initialize transitions snap the camera to defaultPosition and start the menu animation.
 * Transition subscriptions last from Awake to OnDestroy, and play-state subscriptions from
 * OnEnable to OnDisable.
 */
using UnityEngine;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Audio;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.UI;

namespace Pelsara.Galaga.Gameplay
{
    public class CameraController : MonoBehaviour
    {
        public const string MENU_STATE = "MenuAnimation";
        
        private const string INTRO_STATE = "Intro";
        private const string GAMEPLAY_POSITION_STATE = "GameplayPosition";
        private const string STAGE_TRANSITION_IN_STATE = "StageTransitionIn";
        private const string STAGE_TRANSITION_POSITION_STATE = "StageTransitionPosition";
        private const string STAGE_TRANSITION_OUT_STATE = "StageTransitionOut";
        
        [SerializeField]
        private AnimationGroup animations;

        [SerializeField]
        private Vector3 defaultPosition;

        /// <summary>
        /// Serialized, so its starting value comes from the inspector. Entering and leaving the
        /// play state overwrite it.
        /// </summary>
        [SerializeField]
        private bool active;

        [SerializeField]
        private AudioContext transitionEndSound;

        [SerializeField]
        private CameraEffects cameraEffects;

        private ServiceReference<GameplayController> gameplayService = new ServiceReference<GameplayController>();
        private ServiceReference<IAudioService> audioService = new ServiceReference<IAudioService>();
        private ServiceReference<GameStateMachine> gameStateMachine = new ServiceReference<GameStateMachine>();
        private ServiceReference<UIManager> uiManagerService = new ServiceReference<UIManager>();

        [SerializeField]
        private float shipMovementFraction = 0.7f;
        
        /// <summary>
        /// Each component multiplies the matching offset component, so 0 locks that axis and 1
        /// passes it through.
        /// </summary>
        [SerializeField]
        private Vector3 allowedAxis = new Vector3(1, 0, 0);

        public CameraEffects Effects
        {
            get { return cameraEffects; }
        }
        
        private Player player;
        /// <summary>
        /// Captured in Start and used as the follow origin, separate from the defaultPosition used
        /// on reset.
        /// </summary>
        private Vector3 startPosition;
        
        private void Awake()
        {
            gameStateMachine.Reference.GetTransition<ResetGameTransition>().OnStartTransitionEvent += OnGameReset;
            gameStateMachine.Reference.GetTransition<InitializeGameTransition>().OnStartTransitionEvent += OnGameReset;
        }
        
        private void Start()
        {
            startPosition = transform.position;
            player = gameplayService.Reference.Player;
        }

        private void OnEnable()
        {
            PlayGameState playGameState = gameStateMachine.Reference.GetState<PlayGameState>();
            playGameState.OnEnterEvent += OnPlayEnter;
            playGameState.OnExitEvent += OnPlayExit;
        }

        private void OnDestroy()
        {
            gameStateMachine.Reference.GetTransition<ResetGameTransition>().OnStartTransitionEvent -= OnGameReset;
            gameStateMachine.Reference.GetTransition<InitializeGameTransition>().OnStartTransitionEvent -= OnGameReset;
        }

        private void OnGameReset()
        {
            ResetToOriginalPosition();
            DoMenuAnimation();   
        }
        
        private void OnPlayEnter()
        {
            active = true;
        }
        
        private void OnPlayExit()
        {
            active = false;
        }

        private void OnDisable()
        {
            PlayGameState playGameState = gameStateMachine.Reference.GetState<PlayGameState>();
            playGameState.OnEnterEvent -= OnPlayEnter;
            playGameState.OnExitEvent -= OnPlayExit;
        }

        private void LateUpdate()
        {
            // Follow runs in LateUpdate, so it reads the player after this frame's Update calls.
            if (active == false)
            {
                return;
            }
            
            UpdateCameraPosition();
        }

        private void UpdateCameraPosition()
        {
            Vector3 shipOffset = player.GetOffsetFromStartPosition();
            // For example, offset (2, 1, 0) with fraction 0.7 and allowedAxis (1, 0, 0) gives
            // (1.4, 0, 0), which is added to startPosition.
            Vector3 newPosition = shipOffset * shipMovementFraction;
            newPosition.x = newPosition.x * allowedAxis.x;
            newPosition.y = newPosition.y * allowedAxis.y;
            newPosition.z = newPosition.z * allowedAxis.z;
            transform.position = startPosition + newPosition;
        }

        public void ResetToOriginalPosition()
        {
            transform.position = defaultPosition;
        }

        public void DoIntro(System.Action introComplete)
        {
            // Uses a blend time of 0.5 and ends on the gameplay position pose before calling
            // introComplete.
            PlayAnimation(INTRO_STATE, GAMEPLAY_POSITION_STATE, introComplete, 0.5f);
        }

        public void DoMenuAnimation()
        {
            // Has no follow-up pose and no callback.
            PlayAnimation(MENU_STATE, null, null);
        }

        public void DoStageTransitionIn(System.Action stageTransitionInComplete)
        {
            PlayAnimation(STAGE_TRANSITION_IN_STATE, STAGE_TRANSITION_POSITION_STATE, stageTransitionInComplete);
        }
        
        public void DoStageTransitionOut(System.Action stageTransitionOutComplete)
        {
            // The sound starts together with the outgoing animation.
            audioService.Reference.PlaySound(transitionEndSound);
            PlayAnimation(STAGE_TRANSITION_OUT_STATE, GAMEPLAY_POSITION_STATE, stageTransitionOutComplete);
        }

        public void PlayAnimation(string animationName, string endWithStaticAnimation, System.Action callWhenDone, float blendTime = 0f)
        {
            // The wait is the longest clip length that AnimationGroup reports for this state.
            float waitAnimationTime = animations.PlayAndReturnMaxClipLength(animationName, blendTime);
            // Runs as a coroutine on this component, so deactivating its GameObject or destroying
            // it stops the wait, and the follow-up never runs.
            StartCoroutine(PlayAnimationDone(waitAnimationTime, endWithStaticAnimation, callWhenDone));
        }
        
        private System.Collections.IEnumerator PlayAnimationDone(float waitAnimationTime, string endWithStaticAnimation, System.Action callWhenDone)
        {
            // WaitForSeconds uses scaled time, so time scale changes stretch the wait.
            yield return new WaitForSeconds(waitAnimationTime);
            // A null or empty name skips the static pose, and the callback is optional too.
            if (string.IsNullOrEmpty(endWithStaticAnimation) == false)
            {
                animations.PlayAndReturnMaxClipLength(endWithStaticAnimation);
            }
            if (callWhenDone != null)
            {
                callWhenDone();
            }
        }
    }
}
