/*
 * Base for in-app purchase handling. Platform subclasses supply the product catalogue and the
 * store purchase and restore calls, while this class applies a purchase locally. A local purchase
 * sets the ownership flag in the player's save data, grants any bundle contents, saves, passes the
 * product's gacha items to the callback, and raises the status-changed event. Ownership checks and
 * the welcome-pack window both read the save data through the service on each call.
 */
using System;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;
using Prime31;
using UnityEngine;

namespace Pelsara.Implementation.InAppPurchases
{
    public abstract class InAppPurchaseController
    {
        #region fields

        public delegate void InAppPurchaseStatusChangedDelegate(Products.NonConsumables productID, bool status);

        public delegate void InitProductsDelegate();

        public event InAppPurchaseStatusChangedDelegate OnInAppProductStatusChangedEvent;

        public event InitProductsDelegate OnInitProductsEvent;

        private ServiceReference<IPlayerSaveDataService> playerDataService = new ServiceReference<IPlayerSaveDataService>();
        
        private ServiceReference<ConfigService> configService = new ServiceReference<ConfigService>();
        
        #endregion

        #region properties

        /// <summary>
        /// Fetched from the service on every access rather than cached, so each read sees the
        /// service's current save data.
        /// </summary>
        private PlayerSaveData playerSaveData
        {
            get
            {
                return playerDataService.Reference.GetPlayerSaveData();
            }
        }

        #endregion
        
        public bool HasInAppPurchase(Products.NonConsumables targetInApp)
        {
            return playerSaveData.InAppPurchases[targetInApp];
        }

        /// <summary>
        /// The welcome pack is offered only if starter_pack is not owned and fewer hours than the
        /// configured limit have passed since install. For example, with a 48-hour limit, 47.5
        /// hours qualifies and 48 does not. The elapsed time is measured with local DateTime.Now.
        /// </summary>
        public bool IsWelcomePackAvailable()
        {
            DateTime now = DateTime.Now;
            TimeSpan timeSinceInstallation = now - playerSaveData.InstallDate;
            if (!HasInAppPurchase(Products.NonConsumables.starter_pack) &&
                timeSinceInstallation.TotalHours < configService.Reference.Config.LimitedOfferTimeInHours)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Skips products that are already owned, so restoring does not grant the starter_pack
        /// coins a second time. Products not yet owned go through the normal local purchase.
        /// </summary>
        public void LocalRestorePurchase(string purchaseID, Action<List<GachaItemType>> callback = null)
        {
            var productID = GetNonConsumableByID(purchaseID);

            if (HasInAppPurchase(productID))
            {
                return;
            }

            MakeLocalPurchase(GetNonConsumableByID(purchaseID), callback);
        }

        public void MakeLocalPurchase(string purchaseID, Action<List<GachaItemType>> callback = null)
        {
            MakeLocalPurchase(GetNonConsumableByID(purchaseID), callback);
        }

        /// <summary>
        /// Steps run in this order: flag set, bundle contents granted, save, then callback and
        /// event, so the saved data already includes the grant when listeners react. The Free
        /// product skips the product-config lookup and the callback but still raises the event.
        /// </summary>
        public void MakeLocalPurchase(Products.NonConsumables purchaseID, Action<List<GachaItemType>> callback = null)
        {
            playerSaveData.InAppPurchases[purchaseID] = true;

            HandlePurchase(purchaseID);
            
            playerDataService.Reference.Save();
            
            if (purchaseID != Products.NonConsumables.Free)
            {
                var products = configService.Reference.Config.ProductsConfig.GetProductConfig(purchaseID).GachaItems;
                if (callback != null)
                {
                    callback(products);
                }
            }

            DispatchInAppProductStatusChanged(purchaseID, true);
        }
        
        /// <summary>
        /// Only starter_pack has extra effects: it adds the configured coin amount and marks
        /// extra_ship_02 as owned. No status event is raised for extra_ship_02.
        /// </summary>
        private void HandlePurchase(Products.NonConsumables productID)
        {
            switch (productID)
            {
                case Products.NonConsumables.starter_pack:
                    playerSaveData.Coins.AddAmount(configService.Reference.Config.WelcomePackCoinAmount);
                    playerSaveData.InAppPurchases[Products.NonConsumables.extra_ship_02] = true;
                    break;
            }
        }

        private void DispatchInAppProductStatusChanged(Products.NonConsumables productID, bool status)
        {
            if (OnInAppProductStatusChangedEvent != null)
            {
                OnInAppProductStatusChangedEvent(productID, status);
            }
        }

        /// <summary>
        /// Called by subclasses. The null check makes it a no-op when nothing is subscribed.
        /// </summary>
        protected void DispatchOnInitProductsEvent()
        {
            if (OnInitProductsEvent != null)
            {
                OnInitProductsEvent();
            }
        }

        public abstract void PurchaseNonConsumable(Products.NonConsumables targetProduct,
            Action<bool, Products.NonConsumables> onInAppCompletionHandler);
        
        public abstract IAPProduct GetProduct(Products.NonConsumables id);

        public abstract Products.NonConsumables GetNonConsumableByID(string targetProductId);

        public abstract void RestorePurchases(Action<string> callbackRecipes);

        public abstract string[] ProductsID { get; }
        
        public abstract void InitProducts();
    }
}
