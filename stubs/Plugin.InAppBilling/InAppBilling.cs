// Stand-in for Plugin.InAppBilling (not served by the registry): a store that answers "not paid".
// Nothing is owned and a purchase fails with InAppBillingPurchaseException, unless a test has put
// product ids into CrossInAppBilling.TestOwnedProducts. Product info comes back for the ids asked,
// without prices.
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
        Pending,
        Canceled
    }

    public enum PurchaseError
    {
        BillingUnavailable,
        ItemUnavailable
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message) : base(message)
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    public static class CrossInAppBilling
    {
        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();

        /// <summary>
        /// Product ids that count as bought; only tests fill this.
        /// </summary>
        public static ISet<string> TestOwnedProducts { get; } = new HashSet<string>();
    }

    public class InAppBillingImplementation
    {
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Always reports success, whereas the real plugin contacts the store and can return false.
        /// </summary>
        public Task<bool> ConnectAsync()
        {
            IsConnected = true;
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            IsConnected = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Every id asked for comes back with LocalizedPrice left null; the real plugin returns
        /// only the products the store knows, with their prices.
        /// </summary>
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            IEnumerable<InAppBillingProduct> products = productIds
                .Select(id => new InAppBillingProduct { ProductId = id })
                .ToList();
            return Task.FromResult(products);
        }

        /// <summary>
        /// itemType is ignored, so the same owned ids come back for purchases and for
        /// subscriptions, unlike the real plugin.
        /// </summary>
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            IEnumerable<InAppBillingPurchase> purchases = CrossInAppBilling.TestOwnedProducts.Select(Owned).ToList();
            return Task.FromResult(purchases);
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
        {
            return CrossInAppBilling.TestOwnedProducts.Contains(productId)
                ? Task.FromResult(Owned(productId))
                : Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException(PurchaseError.BillingUnavailable, "No store on this machine."));
        }

        static InAppBillingPurchase Owned(string productId)
        {
            return new InAppBillingPurchase { Id = productId, ProductId = productId, PurchaseToken = productId, State = PurchaseState.Purchased };
        }
    }
}
