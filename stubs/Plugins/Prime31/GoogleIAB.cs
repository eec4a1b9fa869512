// Stand-in for Prime31's Google in-app billing plugin: billing is there, but every purchase answers unpaid,
// unless a test's own call (PayNextPurchase) pays for the next one. Each answer arrives on the next frame, as
// the device's would.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class GooglePurchase
    {
        public enum GooglePurchaseState { Purchased = 0 }

        public string orderId { get; set; }
        public string packageName { get; set; }
        public string productId { get; set; }
        public long purchaseTime { get; set; }
        public GooglePurchaseState purchaseState { get; set; }
        public string purchaseToken { get; set; }
        public string signature { get; set; }
    }

    public class GoogleSkuInfo
    {
        public string productId { get; set; }
        public string price { get; set; }
        public string priceCurrencyCode { get; set; }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        static readonly List<Action> pending = new List<Action>();
        static bool hooked;

        /// <summary>Queues an answer for the start of the next frame.</summary>
        static void Later(Action answer)
        {
            if (!hooked)
            {
                hooked = true;
                Lifecycle.BeforeFrame += Deliver;
            }
            pending.Add(answer);
        }

        static void Deliver()
        {
            if (pending.Count == 0) return;
            Action[] batch = pending.ToArray();
            pending.Clear();
            foreach (Action answer in batch)
            {
                try { answer(); }
                catch (Exception e) { Lifecycle.Report(e); }
            }
        }

        internal static void BillingSupported() => Later(() => billingSupportedEvent?.Invoke());
        internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) =>
            Later(() => queryInventorySucceededEvent?.Invoke(purchases, skus));
        internal static void PurchaseFailed(string error, int response) => Later(() => purchaseFailedEvent?.Invoke(error, response));
        internal static void PurchaseSucceeded(GooglePurchase purchase) => Later(() => purchaseSucceededEvent?.Invoke(purchase));
        internal static void ConsumeSucceeded(GooglePurchase purchase) => Later(() => consumePurchaseSucceededEvent?.Invoke(purchase));
        internal static void ConsumeFailed(string error) => Later(() => consumePurchaseFailedEvent?.Invoke(error));
    }

    public static class GoogleIAB
    {
        /// <summary>What the game asked of billing, one entry a call, e.g. "purchaseProduct(coins_100)".</summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>The response code of a purchase that was not paid: the user cancelled.</summary>
        const int UserCancelled = -1005;

        /// <summary>The package that a receipt names.</summary>
        public const string PackageName = "com.example.cards";

        static bool payNext;
        /// <summary>Bought and not consumed yet, by product id.</summary>
        static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();

        /// <summary>For a test's own use only: the next purchase is paid, and answers with a receipt.</summary>
        public static void PayNextPurchase() => payNext = true;

        /// <summary>The service is there: billingSupportedEvent follows.</summary>
        public static void init(string publicKey)
        {
            Calls.Add("init");
            GoogleIABManager.BillingSupported();
        }

        public static void enableLogging(bool shouldEnable) => Calls.Add("enableLogging(" + shouldEnable + ")");

        /// <summary>Answers with no purchases and no sku details.</summary>
        public static void queryInventory(string[] skus)
        {
            Calls.Add("queryInventory(" + string.Join(", ", skus ?? new string[0]) + ")");
            GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
        }

        /// <summary>Unpaid: purchaseFailedEvent (user cancelled). Paid (after PayNextPurchase): the product is
        /// owned and purchaseSucceededEvent brings its receipt.</summary>
        public static void purchaseProduct(string sku)
        {
            Calls.Add("purchaseProduct(" + sku + ")");
            if (!payNext)
            {
                GoogleIABManager.PurchaseFailed("User canceled. (response: " + UserCancelled + ":User cancelled)", UserCancelled);
                return;
            }
            payNext = false;
            string token = Guid.NewGuid().ToString("N");
            var purchase = new GooglePurchase
            {
                orderId = "GPA." + token.Substring(0, 16),
                packageName = PackageName,
                productId = sku,
                purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                purchaseState = GooglePurchase.GooglePurchaseState.Purchased,
                purchaseToken = token,
                signature = Convert.ToBase64String(Guid.NewGuid().ToByteArray()),
            };
            owned[sku] = purchase;
            GoogleIABManager.PurchaseSucceeded(purchase);
        }

        /// <summary>An owned product is used up (consumePurchaseSucceededEvent); any other fails.</summary>
        public static void consumeProduct(string sku)
        {
            Calls.Add("consumeProduct(" + sku + ")");
            if (owned.Remove(sku, out GooglePurchase purchase)) GoogleIABManager.ConsumeSucceeded(purchase);
            else GoogleIABManager.ConsumeFailed("Item not owned: " + sku);
        }
    }

    public static class Utils
    {
        /// <summary>Logs the object as JSON.</summary>
        public static void logObject(object obj) => Debug.Log(Newtonsoft.Json.JsonConvert.SerializeObject(obj));
    }
}
