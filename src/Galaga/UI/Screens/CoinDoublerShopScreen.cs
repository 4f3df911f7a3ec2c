/*
 * Runs the shop screen that sells the coin doubler as a non-consumable purchase. Initialization
 * binds that product to its purchase button and hooks both buttons. Show hides the player object,
 * plays the open sound, fills the button and asks the purchase controller to load products; Hide
 * turns the player back on. A click starts a store purchase, and only a successful one goes on to
 * the local purchase, whose granted items are revealed on the gacha screen. Closing that screen
 * returns to the menu, and the button listeners added at initialization are removed when the
 * object is destroyed.
 */
using System.Collections.Generic;
using Pelsara;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Implementation.InAppPurchases;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens
{
    public class CoinDoublerShopScreen : UIBaseScreen, IOnScreenInitialize
    {
        [SerializeField]
        private MenuCurrencyDisplay menuCoinDisplay;

        [SerializeField]
        private Button menuButton;
        [SerializeField]
        private InAppPurchaseButton coinDoublerButton;
        [SerializeField]
        private AudioContext openSound;

        private ServiceReference<UIManager> uiManagerService;
        private ServiceReference< InAppPurchaseController > inAppPurchaseService;
        private ServiceReference<GameplayController> gameplayController;
        private ServiceReference<ConfigService> configService;

        #region IOnScreenInitialize interface

        /// <summary>
        /// Runs once when the screen is set up, so the product id is bound to the button before any
        /// Show calls Populate on it.
        /// </summary>
        public void OnScreenInitialize(UIBaseScreen baseScreen)
        {
            coinDoublerButton.InitPurchaseButton(Products.NonConsumables.coin_doubler);
            menuButton.onClick.AddListener(OnMenuButtonClick);
            coinDoublerButton.GetButton().onClick.AddListener(OnCoinDoublerButtonClick);
        }

        #endregion
        public override void Show()
        {
            base.Show();

            menuCoinDisplay.ChangeVisibility(MenuCurrencyDisplay.VisibilityType.VisibleNoCoinButton);
            // The player object stays hidden for as long as the shop is open and is reactivated in
            // Hide.
            gameplayController.Reference.Player.gameObject.SetActive(false);
            audioService.Reference.PlaySound(openSound);
            coinDoublerButton.Populate();
            inAppPurchaseService.Reference.InitProducts();
        }

        public override void Hide(bool dispatchEvents = true)
        {
            base.Hide(dispatchEvents);

            gameplayController.Reference.Player.gameObject.SetActive(true);
        }

        private void OnMenuButtonClick()
        {
            uiManagerService.Reference.ChangeScreenTo("Menu");
        }

        private void OnCoinDoublerButtonClick()
        {
            inAppPurchaseService.Reference.PurchaseNonConsumable(Products.NonConsumables.coin_doubler, OnPurchaseResult);
        }

        private void OnPurchaseResult(bool succes, Products.NonConsumables id)
        {
            // A failed store purchase stops here with nothing further done; only a success reaches
            // the local purchase.
            if (succes)
            {
                inAppPurchaseService.Reference.MakeLocalPurchase(id, OnLocalPurchaseResult);
            }
        }

        private void OnLocalPurchaseResult(List<GachaItemType> gachaItems)
        {
            // Passing OnMenuButtonClick as the close callback sends the player back to the menu
            // once the reveal screen is dismissed.
            GachaScreen.Show(gachaItems, OnMenuButtonClick);
        }

        private void OnDestroy()
        {
            menuButton.onClick.RemoveAllListeners();
            coinDoublerButton.GetButton().onClick.RemoveAllListeners();
        }
    }
}
