/*
 * Turns pointer input into a soft pause during play, so play is driven by holding the pointer.
 * Releasing it while pausing is allowed slows time, shows the pause overlay and mission progress,
 * and the next press resumes. canPause is raised on entering stage or boss play and on revival. It
 * is lowered on leaving stage play, on entering hyperspace and on player death, and each lowering
 * also resumes, so the game is not left slowed once pausing is unavailable. All subscriptions are
 * made in Awake, so the services and play states must exist by then.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Time;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Input;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.StateMachine.Play;
using Pelsara.Galaga.UI.Screens.Missions;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelsara.Galaga.UI.Gameplay
{
  public class PauseController : MonoBehaviour
  {
    /// <summary>
    /// This is a tenth of normal speed rather than zero, so the game keeps moving slowly behind the
    /// overlay.
    /// </summary>
    private const float PAUSED_TIME_SCALE = 0.1f;

    [SerializeField]
    private GameObject pauseRoot;

    [SerializeField]
    private MissionProgressDisplay missionProgressDisplay;

    private readonly ServiceReference<ITimeScaleController> timeScaleService = new ServiceReference<ITimeScaleController>();
    private readonly ServiceReference<InputController> inputService = new ServiceReference<InputController>();
    private readonly ServiceReference<GameStateMachine> gameStateMachine = new ServiceReference<GameStateMachine>();
    private readonly ServiceReference<GameplayController> gameplayService = new ServiceReference<GameplayController>();

    private bool canPause;
    private bool isPaused;

    private void Awake()
    {
      inputService.Reference.OnPointerDownEvent += OnPointerDown;
      inputService.Reference.OnPointerUpEvent += OnPointerUp;

      gameplayService.Reference.PlayStateMachine.GetState<StagePlayState>().OnEnterEvent += EnablePause;
      gameplayService.Reference.PlayStateMachine.GetState<StagePlayState>().OnExitEvent += DisablePause;
      gameplayService.Reference.PlayStateMachine.GetState<BossPlayState>().OnEnterEvent += EnablePause;
      gameplayService.Reference.PlayStateMachine.GetState<HyperspacePlayState>().OnEnterEvent += DisablePause;
      gameplayService.Reference.Player.OnPlayerDiedEvent += DisablePause;
      gameplayService.Reference.Player.OnPlayerRevivedEvent += OnPlayerRevived;

      pauseRoot.SetActive(false);
    }

    private void OnDestroy()
    {
      inputService.CachedReference.OnPointerDownEvent -= OnPointerDown;
      inputService.CachedReference.OnPointerUpEvent -= OnPointerUp;

      gameplayService.CachedReference.PlayStateMachine.GetState<StagePlayState>().OnEnterEvent -= EnablePause;
      gameplayService.CachedReference.PlayStateMachine.GetState<StagePlayState>().OnExitEvent -= DisablePause;
      gameplayService.Reference.PlayStateMachine.GetState<BossPlayState>().OnEnterEvent -= EnablePause;
      gameplayService.Reference.PlayStateMachine.GetState<HyperspacePlayState>().OnEnterEvent -= DisablePause;
      gameplayService.Reference.Player.OnPlayerDiedEvent -= DisablePause;
      gameplayService.Reference.Player.OnPlayerRevivedEvent -= OnPlayerRevived;
    }

    private void OnPlayerRevived()
    {
      canPause = true;
    }

    private void DisablePause()
    {
      canPause = false;
      Resume();
    }

    private void EnablePause()
    {
      canPause = true;
    }

    private void OnPointerUp(PointerEventData pointerEventData)
    {
      // Every release pauses while canPause holds, and a press while paused resumes. Lifting and
      // pressing again therefore alternates between slowed and normal play.
      if (canPause)
        Pause();
    }

    private void OnPointerDown(PointerEventData pointerEventData)
    {
      if (isPaused)
        Resume();
    }

    private void Resume()
    {
      isPaused = false;
      pauseRoot.SetActive(false);
      // This runs even when nothing was paused, because DisablePause always goes through Resume.
      timeScaleService.Reference.ResetTimeScale();
    }

    private void Pause()
    {
      isPaused = true;
      pauseRoot.SetActive(true);
      timeScaleService.Reference.SetTimeScale(PAUSED_TIME_SCALE);
      missionProgressDisplay.ShowMissionProgress();
    }
  }
}
