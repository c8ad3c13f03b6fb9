// Stand-in for Plugin.InAppBilling, a billing service that is not rebuilt: the store connects,
// holds no product and sells nothing, unless a test's own call adds a product or a purchase.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        InAppPurchaseConsumable,
        Subscription
    }

    public enum PurchaseState
    {
        Unknown,
        Purchased,
        Canceled,
        Pending
    }

    public class InAppBillingPurchaseException : Exception
    {
    }

    public class InAppBillingProductAndroidExtras
    {
        public string OriginalPrice { get; set; }
    }

    public class InAppBillingProduct
    {
        public string Name { get; set; }
        public string LocalizedPrice { get; set; }
        public string ProductId { get; set; }
        public string CurrencyCode { get; set; }
        public InAppBillingProductAndroidExtras AndroidExtras { get; set; } = new InAppBillingProductAndroidExtras();
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public PurchaseState State { get; set; }
    }

    public static class CrossInAppBilling
    {
        public static bool IsSupported => true;

        public static InAppBillingImplementation Current { get; private set; } = new InAppBillingImplementation();
    }

    public class InAppBillingImplementation
    {
        public bool IsConnected { get; private set; }

        /// <summary>
        /// What the store sells; empty unless a test adds to it.
        /// </summary>
        public List<InAppBillingProduct> Products { get; } = new List<InAppBillingProduct>();

        /// <summary>
        /// What the next purchase returns; null (nothing bought) unless a test sets it.
        /// </summary>
        public InAppBillingPurchase NextPurchase { get; set; }

        public Task<bool> ConnectAsync(bool enablePendingPurchases = true)
        {
            IsConnected = true;
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            IsConnected = false;
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            return Task.FromResult(Products.Where(x => productIds.Contains(x.ProductId)).ToList().AsEnumerable());
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null)
        {
            if (!IsConnected)
            {
                throw new InAppBillingPurchaseException();
            }
            return Task.FromResult(NextPurchase);
        }
    }
}
