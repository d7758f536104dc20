using System.Reflection;
using Microsoft.Maui.Controls;
using Plugin.InAppBilling;
using Xunit;

namespace BelsaBex.Tests
{
    // The store as Views/Account/Subscriptions reaches it: its calls are made here the way the page makes them,
    // and the page itself is shown where it meets a failing store. The store stand-in answers unpaid. In the
    // AppDatabase collection, as the page needs the app, so a test that swaps the store runs alone.
    [Collection("AppDatabase")]
    public class BillingTests
    {
        // Subscriptions.xaml.cs productIds.
        static readonly string[] productIds = { "3_month_subscription_gbp_20_with_7_day_free_trial_18.04.2018", "monthly_subscription_plan" };

        [Fact]
        public async Task BuyingAListedSubscriptionEndsUnpaid()
        {
            var billing = CrossInAppBilling.Current;
            Assert.True(await billing.ConnectAsync(true));
            try
            {
                // GetProducts: the page lists what the store offers.
                var products = (await billing.GetProductInfoAsync(ItemType.Subscription, productIds)).ToList();
                Assert.Equal(productIds, products.Select(p => p.ProductId));

                // Purchase: the page treats a thrown store error, a null or a state other than Purchased as not
                // bought, and only then would it finalize and send the purchase to the server.
                InAppBillingPurchase purchase = null;
                var error = await Record.ExceptionAsync(async () =>
                    purchase = await billing.PurchaseAsync(products[0].ProductId, ItemType.Subscription, null, null, null));
                Assert.True(error is InAppBillingPurchaseException || purchase == null || purchase.State != PurchaseState.Purchased);
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        [Fact]
        public async Task RestoreFindsNoPurchase()
        {
            // RestoreClick: with no purchase of one of its products, the page says none was found and sends nothing.
            var billing = CrossInAppBilling.Current;
            Assert.True(await billing.ConnectAsync(true));
            try
            {
                var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);
                Assert.False(purchases != null && purchases.Any(p => productIds.Contains(p.ProductId)));
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        [Fact]
        public async Task AStoreThatCannotBeReachedIsToldWhenThePageOpens()
        {
            TestUi.Start();
            CrossInAppBilling.Current = DispatchProxy.Create<IInAppBilling, Offline>();
            try
            {
                ((App)Application.Current).Page = new Views.Account.Subscriptions();
                await TestUi.Answer("OK");
            }
            finally
            {
                CrossInAppBilling.Current = null;
            }
        }

        /// <summary>A store with no network: connecting fails.</summary>
        public class Offline : DispatchProxy
        {
            protected override object Invoke(MethodInfo method, object[] args) =>
                method.Name == nameof(IInAppBilling.ConnectAsync) ? Task.FromException<bool>(new HttpRequestException("No network")) : Task.CompletedTask;
        }
    }
}
