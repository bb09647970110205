// Stand-in for Plugin.InAppBilling, the phone's app store. It answers unpaid: no purchases, no
// products, and a purchase never completes (it fails with a PurchaseError). Only a test's own call
// to the Store* members may give it a purchase or a product, refuse the connection or pick the error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseState
    {
        Unknown,
        Purchased,
        Canceled,
        Refunded,
        Pending
    }

    public enum PurchaseError
    {
        BillingUnavailable,
        DeveloperError,
        ItemUnavailable,
        GeneralError,
        UserCancelled,
        AppStoreUnavailable,
        PaymentNotAllowed,
        PaymentInvalid,
        InvalidProduct,
        ProductRequestFailed,
        RestoreFailed,
        ServiceUnavailable,
        AlreadyOwned,
        NotOwned
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }

        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }

        public DateTime TransactionDateUtc { get; set; }

        public PurchaseState State { get; set; }

        public string PurchaseToken { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString()) => PurchaseError = error;

        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingImplementation
    {
        public List<InAppBillingPurchase> StorePurchases { get; } = new List<InAppBillingPurchase>();

        public List<InAppBillingProduct> StoreProducts { get; } = new List<InAppBillingProduct>();

        public bool StoreRefusesConnection { get; set; }

        public PurchaseError StorePurchaseError { get; set; } = PurchaseError.BillingUnavailable;

        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(!StoreRefusesConnection);

        public Task DisconnectAsync() => Task.CompletedTask;

        /// <summary>
        /// itemType is ignored in this stub, while the library asks the platform store for products
        /// of that type.
        /// </summary>
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
            Task.FromResult<IEnumerable<InAppBillingProduct>>(StoreProducts.Where(p => productIds.Contains(p.ProductId)).ToArray());

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) =>
            Task.FromResult<IEnumerable<InAppBillingPurchase>>(StorePurchases.ToArray());

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null) =>
            Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException(StorePurchaseError));

        /// <summary>
        /// Here consuming only removes the entries that match both product id and token from
        /// StorePurchases, while the library sends the request to the platform store.
        /// </summary>
        public Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier) =>
            Task.FromResult(StorePurchases.RemoveAll(p => p.ProductId == productId && p.PurchaseToken == transactionIdentifier) > 0);
    }

    public static class CrossInAppBilling
    {
        /// <summary>
        /// Fixed to true here, while the library reports whether the platform has an
        /// implementation.
        /// </summary>
        public static bool IsSupported => true;

        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();
    }
}
