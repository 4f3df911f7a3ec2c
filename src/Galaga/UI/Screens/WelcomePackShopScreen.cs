/*
 * Shows the welcome pack offer and handles buying it through the in-app purchase service.
 * OnScreenInitialize binds the purchase button to the starter pack product and wires the buttons
 * once. Show hides the player object and fills in the coin amount; Hide brings the player object
 * and the ship visual back. A successful store purchase is followed by a local purchase, and its
 * gacha items are shown in GachaScreen, which returns to the menu when closed.
 */
#region Using Directives

using System.Collections.Generic;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization.UI;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Gameplay;
using Pelsara.Implementation.InAppPurchases;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Pelsara.Galaga.UI.Screens
{
    public class WelcomePackShopScreen : UIBaseScreen, IOnScreenInitialize
    {
        [SerializeField] private MenuCurrencyDisplay menuCoinDisplay;
        [SerializeField] private Button menuButton;
        [SerializeField] private InAppPurchaseButton welcomePackButton;
        [SerializeField] private TextLocalization welcomePack3Localization;
        [SerializeField] private GameObject shipVisual;

        [SerializeField] private Text coinAmountText;
        
        private ServiceReference<UIManager> uiManagerService;
        private ServiceReference<GameplayController> gameplayController;
        
        private ServiceReference<InAppPurchaseController> inAppPurchaseService;
        private ServiceReference<ConfigService> configService;

        public void OnScreenInitialize(UIBaseScreen baseScreen)
        {
            // Ties the button to the starter pack before the Populate call in Show uses it.
            welcomePackButton.InitPurchaseButton(Products.NonConsumables.starter_pack);
            
            menuButton.onClick.AddListener(OnMenuButtonClick);
            welcomePackButton.GetButton().onClick.AddListener(OnWelcomePackButtonClick);
        }

        public override void Show()
        {
            base.Show();

            menuCoinDisplay.ChangeVisibility(MenuCurrencyDisplay.VisibilityType.VisibleNoCoinButton);
            // The player object stays hidden while this screen is open; Hide reactivates it.
            gameplayController.Reference.Player.gameObject.SetActive(false);
            
            coinAmountText.text = configService.Reference.Config.WelcomePackCoinAmount.ToString();
            
            // The localised text takes the configured coin amount as its parameter, the same value
            // shown in coinAmountText.
            welcomePack3Localization.SetParametersHandler(CoinsAmountParameters);
            welcomePackButton.Populate();
            inAppPurchaseService.Reference.InitProducts();
        }
        
        private string[] CoinsAmountParameters()
        {
            return new string[] {configService.Reference.Config.WelcomePackCoinAmount.ToString()};
        }

        private void OnWelcomePackButtonClick()
        {
            // The ship visual is hidden while the store purchase runs and is shown again only if
            // the purchase fails.
            shipVisual.SetActive(false);
            inAppPurchaseService.Reference.PurchaseNonConsumable(Products.NonConsumables.starter_pack, OnPurchaseResult);
        }

        private void OnPurchaseResult(bool success, Products.NonConsumables id)
        {
            if (success)
            {
                // The local purchase reports the gacha items to show, and the button is populated
                // again after the purchase.
                inAppPurchaseService.Reference.MakeLocalPurchase(id, OnLocalPurchaseResult);
                welcomePackButton.Populate();
            }
            else
            {
                shipVisual.SetActive(true);
            }
        }
        
        private void OnLocalPurchaseResult(List<GachaItemType> gachaItems)
        {
            shipVisual.SetActive(false);
            // Passing OnMenuButtonClick makes the gacha screen lead back to the menu.
            GachaScreen.Show(gachaItems, OnMenuButtonClick);
        }

        private void OnMenuButtonClick()
        {
            uiManagerService.Reference.ChangeScreenTo("Menu");
        }

        public override void Hide(bool dispatchEvents = true)
        {
            base.Hide(dispatchEvents);
            // Restores the ship visual in case a purchase left it hidden.
            shipVisual.SetActive(true);
            
            gameplayController.Reference.Player.gameObject.SetActive(true);
        }

        private void OnDestroy()
        {
            menuButton.onClick.RemoveAllListeners();
            welcomePackButton.GetButton().onClick.RemoveAllListeners();
        }
    }
}
