/*
 * Adds coins to the in-game currency when picked up, and doubles the amount when the coin doubler
 * purchase is owned. It overrides the lifetime to 8 seconds, so coins expire and flicker out,
 * unlike the base pickup, which never does.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Metagame.Currency;
using Pelsara.Implementation.InAppPurchases;
using static Pelsara.Implementation.InAppPurchases.Products;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.Gameplay.Pickups
{
    public class CoinsPickUp : PickUp
    {
        private ServiceReference<InGameCoinsController> coinController;
        private ServiceReference<InAppPurchaseController> inAppPurchaseController;

        [SerializeField] private int coins = 1;

        /// <summary>
        /// With 8 seconds and the base flicker threshold of 0.75, flickering starts after 6
        /// seconds.
        /// </summary>
        protected override float MaxLifeTime => 8f;

        private bool HasCoinDoubler()
        {
            return inAppPurchaseController.Reference.HasInAppPurchase(NonConsumables.coin_doubler);
        }

        protected override void PickedUp()
        {
            base.PickedUp();
            int pickupAmount = coins;
            if (HasCoinDoubler())
            {
                // Example: with coins set to 1 and the doubler owned, 2 is added.
                pickupAmount *= 2;
            }
            coinController.Reference.Currency.AddAmount(pickupAmount);
        }
    }
}
