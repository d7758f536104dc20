// Stands in for the Plugin.InAppBilling package (not served here): the app store that Views/Account/Subscriptions
// buys and restores subscriptions through (Subscriptions.xaml names this assembly). No store and no payment can be
// reached from here, so this one answers unpaid: the products the app asks for can be listed, no purchase succeeds
// (PurchaseAsync fails as the store does when it cannot take a payment), and restore finds no purchase. Only a
// test's own call (setting CrossInAppBilling.Current) can make it answer otherwise.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        InAppPurchaseConsumable,
        Subscription,
    }

    /// <summary>The plugin's numbering: the app sends (int)State to its server.</summary>
    public enum PurchaseState
    {
        Purchased = 0,
        Canceled = 1,
        Refunded = 2,
        Purchasing,
        Failed,
        Restored,
        Deferred,
        FreeTrial,
        PaymentPending,
        Pending,
        Unknown,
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
        NotOwned,
        FeatureNotSupported,
        ServiceDisconnected,
        ServiceTimeout,
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : this(error, error.ToString())
        {
        }

        public InAppBillingPurchaseException(PurchaseError error, string message) : base(message)
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);

        Task DisconnectAsync();

        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);

        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null);

        Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);

        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
    }

    public static class CrossInAppBilling
    {
        static IInAppBilling current;

        /// <summary>The store. Setting it (a test's own call) replaces the unpaid stand-in store.</summary>
        public static IInAppBilling Current
        {
            get => current ??= new InAppBillingImplementation();
            set => current = value;
        }
    }

    /// <summary>
    /// The stand-in store. Its catalogue lists whatever product the app asks for, described from what the product id
    /// says (its words, and a price where the id states one in GBP). It holds no payment method and no purchase.
    /// </summary>
    public sealed class InAppBillingImplementation : IInAppBilling
    {
        bool connected;

        public Task<bool> ConnectAsync(bool enablePendingPurchases = true)
        {
            connected = true;
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            connected = false;
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            EnsureConnected();
            IEnumerable<InAppBillingProduct> products = (productIds ?? Array.Empty<string>())
                .Where(id => !string.IsNullOrWhiteSpace(id))
                .Distinct()
                .Select(Describe)
                .ToList();
            return Task.FromResult(products);
        }

        /// <summary>No payment can be taken here, so the purchase flow ends unpaid, as the store ends it.</summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null)
        {
            EnsureConnected();
            throw new InAppBillingPurchaseException(PurchaseError.PaymentNotAllowed, "No payment method can be used on this device; nothing was bought.");
        }

        /// <summary>There is no purchase to acknowledge, so no token is finalized.</summary>
        public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
        {
            EnsureConnected();
            IEnumerable<(string, bool)> results = (transactionIdentifier ?? Array.Empty<string>()).Select(t => (t, false)).ToList();
            return Task.FromResult(results);
        }

        /// <summary>The account has bought nothing, so restore finds no purchase.</summary>
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            EnsureConnected();
            return Task.FromResult(Enumerable.Empty<InAppBillingPurchase>());
        }

        void EnsureConnected()
        {
            if (!connected)
                throw new InAppBillingPurchaseException(PurchaseError.ServiceUnavailable, "You are not connected to the app store.");
        }

        /// <summary>"monthly_subscription_plan" → "Monthly Subscription Plan"; "..._gbp_20_..." gives the price "£20.00".</summary>
        static InAppBillingProduct Describe(string productId)
        {
            var words = productId.Split('_', StringSplitOptions.RemoveEmptyEntries);
            var gbp = Regex.Match(productId, @"(?:^|_)gbp_(\d+(?:\.\d+)?)(?:_|$)", RegexOptions.IgnoreCase);
            var nameWords = words.TakeWhile(w => !w.Equals("gbp", StringComparison.OrdinalIgnoreCase) && !w.Equals("with", StringComparison.OrdinalIgnoreCase));
            var name = string.Join(" ", nameWords.Select(w => char.ToUpperInvariant(w[0]) + w.Substring(1)));
            var with = Array.FindIndex(words, w => w.Equals("with", StringComparison.OrdinalIgnoreCase));
            return new InAppBillingProduct
            {
                ProductId = productId,
                Name = name,
                Description = with >= 0 ? string.Join(" ", words.Skip(with).TakeWhile(w => !Regex.IsMatch(w, @"^\d+\.\d+\.\d+$"))) : "",
                LocalizedPrice = gbp.Success ? decimal.Parse(gbp.Groups[1].Value, CultureInfo.InvariantCulture).ToString("C", CultureInfo.GetCultureInfo("en-GB")) : "",
            };
        }
    }
}
