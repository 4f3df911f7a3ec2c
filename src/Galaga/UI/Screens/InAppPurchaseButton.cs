using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Implementation.InAppPurchases;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens
{
    /// <summary>
    /// Buy button of one non-consumable product: shows the store price, or "owned" and no longer
    /// clickable once the product is owned. Callers add their own click listener through GetButton.
    /// </summary>
    public class InAppPurchaseButton : MonoBehaviour
    {
        private const string OWNED_KEY = "InAppPurchaseOwned";

        [SerializeField]
        private Button button;
        [SerializeField]
        private Text priceText;

        private readonly ServiceReference<InAppPurchaseController> inAppPurchaseService = new ServiceReference<InAppPurchaseController>();
        private readonly ServiceReference<ILocalizationService> localizationService = new ServiceReference<ILocalizationService>();

        private Products.NonConsumables product;

        public void InitPurchaseButton(Products.NonConsumables product)
        {
            this.product = product;
        }

        /// <summary>
        /// A product the store has not listed yet shows no price.
        /// </summary>
        public void Populate()
        {
            bool owned = inAppPurchaseService.Reference.HasInAppPurchase(product);
            button.interactable = !owned;

            if (owned)
            {
                priceText.text = localizationService.Reference.GetString(OWNED_KEY);
                return;
            }

            var storeProduct = inAppPurchaseService.Reference.GetProduct(product);
            priceText.text = storeProduct != null ? storeProduct.price : string.Empty;
        }

        public Button GetButton()
        {
            return button;
        }
    }
}
