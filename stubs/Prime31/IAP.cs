// Stand-in for Prime31's IAP combo plugin with Google Play billing (can't be had here). It answers as a store that
// is never paid: requested products come back without a price, nothing is owned, and every purchase fails, unless
// a test sets IAP.TestPurchaseApproval itself (nothing in the stand-ins, the host or the game sets it).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
    public static class IAP
    {
        static IAP()
        {
            StandIn.Engine.Resetting += () => TestPurchaseApproval = null;
        }

        /// <summary>For tests only: given a product id, says whether its purchase succeeds. Null: every purchase fails.</summary>
        public static Func<string, bool> TestPurchaseApproval { get; set; }

        public static void init(string androidPublicKey) { }

        /// <summary>Answers at once with one unpriced product per requested Android id.</summary>
        public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus,
            Action<List<IAPProduct>> completionHandler)
        {
            var products = (androidSkus ?? new string[0]).Select(id => new IAPProduct(id)).ToList();
            completionHandler?.Invoke(products);
        }

        public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completionHandler)
        {
            if (TestPurchaseApproval != null && TestPurchaseApproval(productId))
                completionHandler?.Invoke(true, string.Empty);
            else
                completionHandler?.Invoke(false, "Billing service unavailable");
        }

        /// <summary>Nothing is ever owned in the store.</summary>
        public static List<GooglePurchase> androidPurchasedItems => new List<GooglePurchase>();
    }

    public static class GoogleIABManager
    {
        static GoogleIABManager()
        {
            StandIn.Engine.Resetting += () => purchaseFailedEvent = null;
        }

        /// <summary>Error message and billing response code; the stand-in's failures go to the purchase callback.</summary>
        public static event Action<string, int> purchaseFailedEvent;
    }

    public class IAPProduct
    {
        public IAPProduct(string productId)
        {
            this.productId = productId;
        }

        public string productId { get; }
        public string price { get; } = string.Empty;
        public string currencyCode { get; } = string.Empty;
    }

    public class GooglePurchase
    {
        public enum GooglePurchaseState { Purchased, Canceled, Refunded }

        public string productId { get; set; }
        public GooglePurchaseState purchaseState { get; set; }
    }
}
