/*
 * Shows a hint hand when play begins after the intro, but only if the player is not already
 * pressing. The first pointer press then hides the hand and detaches its handler, so each intro
 * completion shows the hint at most once.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Input;
using Pelsara.Galaga.StateMachine.Play;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelsara.Galaga.UI
{
  public class Tutorial : MonoBehaviour, IOnScreenInitialize
  {
    [SerializeField]
    private GameObject hand;

    private readonly ServiceReference<GameplayController> gameplayService = new ServiceReference<GameplayController>();
    private readonly ServiceReference<InputController> inputControllerService = new ServiceReference<InputController>();

    public void OnScreenInitialize(UIBaseScreen baseScreen)
    {
      hand.SetActive(false);
      gameplayService.Reference.PlayStateMachine.GetTransition<IntroCompletePlayTransition>().OnStartTransitionEvent += OnGameplayStart;
    }

    private void OnGameplayStart()
    {
      if (!inputControllerService.Reference.Pressing)
      {
        hand.SetActive(true);
        inputControllerService.Reference.OnPointerDownEvent += OnPointerDown;
      }
    }

    private void OnPointerDown(PointerEventData pointerEventData)
    {
      hand.SetActive(false);
      inputControllerService.Reference.OnPointerDownEvent -= OnPointerDown;
    }

    private void OnDestroy()
    {
      gameplayService.Reference.PlayStateMachine.GetTransition<IntroCompletePlayTransition>().OnStartTransitionEvent -= OnGameplayStart;
      // Detaching here covers the case where the hand was shown but never dismissed before
      // destruction.
      inputControllerService.CachedReference.OnPointerDownEvent -= OnPointerDown;
    }
  }
}
