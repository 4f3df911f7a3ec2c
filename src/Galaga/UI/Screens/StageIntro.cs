using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Input;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens
{
    /// <summary>
    ///     Displays for a short period of time at the beginning of the stage where the ship dies and the player presses/clicks - and a callback
    ///     is executed on the first click (this should be handled by the stagecontroller.
    /// </summary>
    public class StageIntro :
        MonoBehaviour
    {
        #pragma warning disable 169
        #pragma warning disable 649
        /// <summary>
        /// Fields below are assigned in the inspector.
        /// </summary>
        [ SerializeField ] private Image shipOverlay;
        #pragma warning restore 169
        #pragma warning restore 649

        ServiceReference<GameplayController> gameplayService = new ServiceReference<GameplayController>();
        ServiceReference<InputController> inputService = new ServiceReference<InputController>();

        private Canvas		canvasCache;
        private Action		callback;

        private void Awake()
        {
            // Cached once; PositionShipOverlay needs this canvas to turn the player's world
            // position into a UI position.
            canvasCache = GetComponentInParent<Canvas>();
            this.shipOverlay.enabled = false;
        }

        private void Start()
        {
            // Subscribed in Start, so a press before the first frame is only noticed through the
            // Pressing check in SetStageIntroCallback.
            this.inputService.Reference.OnPointerDownEvent += OnUserClicked;
        }

        /// <summary>
        ///     Sets a callback, which will fire on player has pressed anywhere on the screen, or if the user is already pressing
        ///     alert the intro of a press, which should in return initiate the callback, and get the game going.
        /// </summary>
        public void SetStageIntroCallback( Action callback )
        {
            this.callback = callback;

            // Activated - ships should play death animation before this call.
            PositionShipOverlay();
            // Positioned before it is enabled, so the overlay never shows for a frame at an old
            // position.
            this.shipOverlay.enabled = true;

            // If user is already pressing, dispatch the event as soon as it has happened.
            if( this.inputService.Reference.Pressing )
            {
                // A press that is already held fires the callback at once, instead of waiting for
                // the next pointer down.
                this.DispatchCallback();
            }
        }

        /// <summary>
        /// Any pointer down calls DispatchCallback, even with no callback set; that only hides the
        /// overlay.
        /// </summary>
        private void OnUserClicked(PointerEventData pointereventdata)
        {
            DispatchCallback();
        }

        private void DispatchCallback()
        {
            this.shipOverlay.enabled = false;

            if( null != this.callback )
            {
                this.callback();
            }

            // Cleared after the call so the callback fires once per SetStageIntroCallback; later
            // clicks do nothing until a new one is set.
            this.callback = null;
        }

        /// <summary>
        ///     Update every frame, just to make sure of the current position.
        /// </summary>
        private void Update()
        {
            // The overlay follows the player every frame, even while it is hidden, so the player
            // must exist whenever this object is active.
            PositionShipOverlay();
        }

        private void PositionShipOverlay()
        {
            this.shipOverlay.transform.position = UIHelper.WorldPositionToUIPosition( this.gameplayService.Reference.Player.transform.position, this.canvasCache, 100f );
        }

        private void OnDestroy()
        {
            this.inputService.Reference.OnPointerDownEvent -= OnUserClicked;
        }
    }
}
