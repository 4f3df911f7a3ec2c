/*
 * Extends the UI manager so that a return to the menu shows the menu currency display with all of
 * it visible. The return can come through the reset transition or through changing to a screen
 * named Menu.
 */
using UnityEngine;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.UI.Screens;

namespace Pelsara.Galaga.UI
{
    public class GalagaUIManager : UIManager
    {
        [SerializeField]
        private MenuCurrencyDisplay menuCoinDisplay;

        private ServiceReference<GameStateMachine> gameStateMachine;

        protected override void Awake()
        {
            base.Awake();

            // Subscribes on the shared reset transition object, so OnDestroy must remove the same
            // handler from it.
            this.gameStateMachine.Reference.GetTransition<ResetGameTransition>().OnStartTransitionEvent += this.OnGameReset;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            this.gameStateMachine.Reference.GetTransition<ResetGameTransition>().OnStartTransitionEvent -= this.OnGameReset;
        }

        private void OnGameReset()
        {
            this.ShowScreen(menuCoinDisplay);
            this.menuCoinDisplay.ChangeVisibility(MenuCurrencyDisplay.VisibilityType.VisibleAll);
        }

        public override void ChangeScreenTo(UIBaseScreen targetScreen, bool useScreenStack = true)
        {
            base.ChangeScreenTo(targetScreen, useScreenStack);

            // Matches on the screen object's name, so a screen with any other name skips the
            // currency display.
            if (targetScreen.name == "Menu")
            {
                this.OnGameReset();
            }
        }
    }
}
