/*
 * Wraps the Prime31 in-app purchase plugin for iOS and Android, turning store product IDs into
 * Products.NonConsumables values by their position in the Android ID list. The constructor
 * initializes the plugin with a public key, requests product data into a cache and routes Google
 * purchase failures into the shared result path. A purchase stores its target and completion
 * handler in fields that the result callbacks later read, so only one pending purchase is tracked
 * at a time. Restoring re-requests product data and then reports each purchased Android item ID to
 * a caller-supplied callback.
 */
using UnityEngine;
using System;
using Prime31;
using System.Collections.Generic;

using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.UI.Screens;
using Pelsara.Galaga.UI;

namespace Pelsara.Implementation.InAppPurchases {
	public class InAppPurchaseIosAndroidController : InAppPurchaseController {
		#region Variables
		/// <summary>
		/// The order matters: GetNonConsumableByID casts an ID's index in the Android list to the
		/// enum, so "extra_ship_03" at index 2 becomes enum value 2.
		/// </summary>
		private static readonly string[] iOSProductsID = {
			"extra_ship_01",
			"extra_ship_02",
			"extra_ship_03",
			"starter_pack",

			//tier 1 product
			"coin_doubler"
		};

		private static readonly string[] androidProductsID = {
			"extra_ship_01",
			"extra_ship_02",
			"extra_ship_03",
			"starter_pack",

			//tier 1 product
			"coin_doubler"
		};

		/// <summary>
		/// Filled by OnProductsLoaded; GetProduct returns null for any key missing here.
		/// </summary>
		private Dictionary<Products.NonConsumables, IAPProduct> products = new Dictionary<Products.NonConsumables, IAPProduct>();

		/// <summary>
		/// The handler, target and product fields are written by PurchaseNonConsumable and
		/// OnPurchaseResult; a new purchase overwrites them.
		/// </summary>
		Action<bool, Products.NonConsumables> onInAppCompletionHandler;
		Products.NonConsumables currentPurchasing, product;
		private ServiceReference<UIManager> uiManagerService;
		private Action<string> restorePurchasesCallback;
		#endregion

		public InAppPurchaseIosAndroidController() {
			IAP.init(GetAndroidPublicKey());
			IAP.requestProductData(iOSProductsID, androidProductsID, OnProductsLoaded);
			// Routes Google failures into OnPurchaseResult, the same path that successful
			// purchases take.
			GoogleIABManager.purchaseFailedEvent += AndroidFailedPurchase;
		}

		/// <summary>
		/// Picks the key by comparing the running bundle identifier with the release identifier.
		/// </summary>
		public string GetAndroidPublicKey() {
			if(Application.bundleIdentifier == "com.pelsarastudios.galagawars") {
				return "YOUR_GOOGLE_PLAY_PUBLIC_KEY_RELEASE";
			} else {
				return "YOUR_GOOGLE_PLAY_PUBLIC_KEY_DEVELOPMENT";
			}
		}

		/// <summary>
		/// The Android list drives the enum mapping on both platforms.
		/// </summary>
		public override string[] ProductsID {
			get {
				return androidProductsID;
			}
		}

		#region Common Methods

		/// <summary>
		/// IDs that map to Free (not in the list) and repeated IDs are logged and skipped, so each
		/// enum key holds the first product seen.
		/// </summary>
		private void OnProductsLoaded(List<IAPProduct> iapProducts) {
			for(int i = 0; i < iapProducts.Count; i++) {
				var localProduct = iapProducts[i];
				var product = GetNonConsumableByID(localProduct.productId);

				if(product == Products.NonConsumables.Free || products.ContainsKey(product)) {
					Debug.LogError("Something wrong with this purchase " + localProduct.productId + " ignoring it");
				} else {
					products.Add(product, localProduct);
				}
			}
		}

		/// <summary>
		/// Linear search; an unknown or null ID falls through to Free.
		/// </summary>
		public override Products.NonConsumables GetNonConsumableByID(string targetProductId) {
			for(int i = 0; i < ProductsID.Length; i++) {
				if(String.Equals(ProductsID[i], targetProductId)) {
					return (Products.NonConsumables)i;
				}
			}
			return Products.NonConsumables.Free;
		}
		#endregion

		#region In-Apps
		public override void RestorePurchases(Action<string> callbackRecipes) {
			OverlayPopupScreen.Show("OverlayPopupTitleWait", null);
			IAP.requestProductData(iOSProductsID, androidProductsID, OnRequestProductDataCallback);
			restorePurchasesCallback = callbackRecipes;
		}

		/// <summary>
		/// The product list argument is ignored; the local variable shadows the cache field and
		/// holds Android purchase records.
		/// </summary>
		private void OnRequestProductDataCallback(List<IAPProduct> iapProducts) {
			var products = IAP.androidPurchasedItems;

			for(int i = 0; i < products.Count; i++) {
				if(products[i].purchaseState == GooglePurchase.GooglePurchaseState.Purchased) {
					restorePurchasesCallback(products[i].productId);
				}
			}
		}

		public override void PurchaseNonConsumable(Products.NonConsumables targetProduct, Action<bool, Products.NonConsumables> onInAppCompletionHandler) {
			// Stays blocked until OnPurchaseResult allows the back button again.
			uiManagerService.Reference.BlockBackButton();
			currentPurchasing = targetProduct;
			this.onInAppCompletionHandler = onInAppCompletionHandler;
			OverlayPopupScreen.Show("OverlayPopupTitleWait", null);

			if(targetProduct == Products.NonConsumables.Free) {
				OnPrePurchaseResult(true, ProductsID[(int)targetProduct]);
			}

			IAP.purchaseNonconsumableProduct(ProductsID[(int)targetProduct], OnPurchaseResult);
		}

		void AndroidFailedPurchase(string errorMessage, int response) {
			if(response == 7) { //item already owned
				OnPurchaseResult(true, string.Empty);
			} else {
				OnPurchaseResult(false, errorMessage);
			}
		}

		/// <summary>
		/// Failures are dropped here without reaching OnPurchaseResult.
		/// </summary>
		private void OnPrePurchaseResult(bool success, string errorMessage) {
			if(!success) {
				return;
			}
			OnPurchaseResult(success, errorMessage);
		}

		private void OnPurchaseResult(bool success, string errorMessage) {
			uiManagerService.Reference.AllowBackButton();
			// Kept so InAppFailedHandler can still report the product after the user dismisses the
			// failure popup.
			product = currentPurchasing;

			if(success) {
				OverlayPopupScreen.Hide();
				if(onInAppCompletionHandler != null) {
					onInAppCompletionHandler(true, product);
				}
			
			} else {
				OverlayPopupScreen.ShowWithButton("OverlayPopupTitleBuyFailed", InAppFailedHandler, null);
			}
		}

		/// <summary>
		/// Runs from the failure popup's button.
		/// </summary>
		void InAppFailedHandler() {
			OverlayPopupScreen.Hide();

			if(onInAppCompletionHandler != null) {
				onInAppCompletionHandler(false, product);
			}
		}

		public override IAPProduct GetProduct(Products.NonConsumables id) {
			if(!products.ContainsKey(id)) {
				return null;
			}
			return products[id];
		}

		public override void InitProducts() {
			// Once the cache has entries, no request is made and the init event is not dispatched
			// again.
			if(products != null && products.Count > 0) {
				return;
			}
			IAP.requestProductData(iOSProductsID, androidProductsID, OnInitProductsCallback);
		}

		private void OnInitProductsCallback(List<IAPProduct> iapProducts) {
			OnProductsLoaded(iapProducts);
			DispatchOnInitProductsEvent();
		}
		#endregion
	}
}
