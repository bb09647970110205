/*
 * Checks the pro version purchase through the text-mode phone, and the billing rules through the
 * app's InAppBilling class, both against the store object CrossInAppBilling.Current. BuyTests
 * starts a fresh Phone for each test and fills the store through the constructor callback before
 * the app starts. BillingRulesTests shares one running Phone through a class fixture. Its
 * constructor empties the store's purchases and resets the refusal flag, and each test adds only
 * the transactions it needs. A test that opens an alert closes it again, so the shared phone stays
 * usable.
 */
using System;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using QuizApp.Services;
using Xamarin.Forms;
using Xunit;

namespace QuizApp.Tests
{
    public class BuyTests
    {
        [Fact]
        public void AnUnpaidUserSeesThePriceAndAPurchaseEndsInTheStoresAlert()
        {
            // The Buy tab prints the product's localized price; with no purchase the user is
            // unpaid, so tab 4 is listed.
            using var phone = new Phone(store => store.StoreProducts.Add(new InAppBillingProduct { ProductId = "pro_version", LocalizedPrice = "2,99 €" }));
            Assert.Contains("| 4 Get Pro version", phone.Screen);

            var buy = phone.Do("tab 4");
            Assert.Contains("==== Get Pro version ====", buy);
            Assert.Contains("    2,99 €\n", buy);
            // tap 2 starts the purchase. The store fails it with BillingUnavailable, the error the
            // Phone constructor sets, and the app shows that as an alert.
            Assert.Contains("Billing unavailable", phone.Do("tap 2"));
            Assert.Contains("4 [Get Pro version]", phone.Do("yes"));
        }

        [Fact]
        public void APaidUserHasNoBuyTabAndNoAdsAndMayPassTwenty()
        {
            // Phone.Paid runs as the store callback, so the purchase exists before the app first
            // checks.
            using var phone = new Phone(Phone.Paid);
            Assert.Contains("Tabs: 1 [Today] | 2 Repeat | 3 Dictionary\n", phone.Screen);
            Assert.DoesNotContain("[ad banner]", phone.Screen);

            phone.Do("tap 1");
            // A daily goal of 50 is accepted and stored in settings under
            // Settings_DailyQuestionsGoal.
            Assert.Contains("[1] choose 50:", phone.Do("pick 1 50"));
            Assert.Equal(50, phone.Settings.Get("Settings_DailyQuestionsGoal", 0));
        }

        [Fact]
        public void AnOwnerOpeningBuyIsSentToTodayAndLosesTheTab()
        {
            using var phone = new Phone();
            // The purchase is added only after startup, so tab 4 is still listed; opening it must
            // send the user to Today and drop the tab.
            Phone.Paid(CrossInAppBilling.Current);

            var today = phone.Do("tab 4");
            Assert.Contains("==== Today ====", today);
            Assert.Contains("Tabs: 1 [Today] | 2 Repeat | 3 Dictionary\n", today);
        }

        [Fact]
        public void AStoreThatRefusesToConnectIsUnavailableForPriceAndPurchase()
        {
            // A refused connection leaves the user unpaid, so the tab is listed, but the price and
            // the purchase both end in a Store unavailable alert.
            using var phone = new Phone(store => store.StoreRefusesConnection = true);
            Assert.Contains("| 4 Get Pro version", phone.Screen);

            Assert.Contains("Store unavailable", phone.Do("tab 4"));
            phone.Do("yes");
            Assert.Contains("Store unavailable", phone.Do("tap 2"));
        }
    }

    public class BillingRulesTests : IClassFixture<BillingRulesTests.RunningApp>
    {
        public sealed class RunningApp : IDisposable
        {
            public readonly Phone Phone = new Phone();

            public void Dispose() => Phone.Dispose();
        }

        readonly Phone _phone;
        /// <summary>
        /// This is the same store object the shared app uses, so changes here reach it.
        /// </summary>
        readonly InAppBillingImplementation _store = CrossInAppBilling.Current;

        public BillingRulesTests(RunningApp app)
        {
            _phone = app.Phone;
            _store.StorePurchases.Clear();
            _store.StoreRefusesConnection = false;
        }

        /// <summary>
        /// The token joins state and age, such as Purchased1, so the two transactions a test adds
        /// differ.
        /// </summary>
        void Bought(PurchaseState state, int daysAgo, string productId = "pro_version") => _store.StorePurchases.Add(new InAppBillingPurchase
        {
            ProductId = productId, State = state, TransactionDateUtc = DateTime.UtcNow.AddDays(-daysAgo), PurchaseToken = $"{state}{daysAgo}"
        });

        /// <summary>
        /// Rows: a newer purchase after a cancel means paid, and a newer cancel after a purchase
        /// means unpaid. A newer purchase of another product does not make the user paid.
        /// </summary>
        [Theory]
        [InlineData(PurchaseState.Canceled, PurchaseState.Purchased, "pro_version", true)]
        [InlineData(PurchaseState.Purchased, PurchaseState.Canceled, "pro_version", false)]
        [InlineData(PurchaseState.Canceled, PurchaseState.Purchased, "another_product", false)]
        public async Task TheNewestProTransactionDecides(PurchaseState older, PurchaseState newer, string newerProduct, bool paid)
        {
            Bought(older, 2);
            Bought(newer, 1, newerProduct);
            var billing = new InAppBilling();

            await billing.CheckProVersionWasPurchased();

            Assert.Equal(paid, billing.WasProVersionPurchased);
        }

        [Fact]
        public async Task ResettingConsumesThePurchaseAndReportsUnpaid()
        {
            Bought(PurchaseState.Purchased, 1);
            var billing = new InAppBilling();

            // Passing true asks for a reset: the purchase is consumed, its store entry is removed,
            // and the result is unpaid.
            await billing.CheckProVersionWasPurchased(true);

            Assert.False(billing.WasProVersionPurchased);
            Assert.Empty(_store.StorePurchases);
        }

        [Fact]
        public async Task ARefusedConnectionCountsAsUnpaid()
        {
            Bought(PurchaseState.Purchased, 1);
            var billing = new InAppBilling();
            await billing.CheckProVersionWasPurchased();
            Assert.True(billing.WasProVersionPurchased);

            // An earlier paid result is not kept: once the store refuses the connection, the next
            // check reports unpaid.
            _store.StoreRefusesConnection = true;
            await billing.CheckProVersionWasPurchased();

            Assert.False(billing.WasProVersionPurchased);
        }

        [Theory]
        [InlineData(PurchaseError.AppStoreUnavailable, "Store unavailable")]
        [InlineData(PurchaseError.BillingUnavailable, "Billing unavailable")]
        [InlineData(PurchaseError.PaymentInvalid, "Invalid payment")]
        [InlineData(PurchaseError.PaymentNotAllowed, "Payment not allowed")]
        [InlineData(PurchaseError.UserCancelled, null)]
        public void EachPurchaseErrorShowsItsMessageOrNone(PurchaseError error, string message)
        {
            _phone.Do("tab 4");
            _store.StorePurchaseError = error;

            var answer = _phone.Do("tap 2");

            // A cancel by the user shows no alert at all.
            if (message == null)
            {
                Assert.DoesNotContain("***", answer);
                return;
            }
            Assert.Contains($"*** Alert ***\n{message}\n", answer);
            // The alert is dismissed so that none stays open on the shared phone.
            _phone.Do("yes");
        }

        [Fact]
        public async Task TheBuyTabIsAddedOnceWhileUnpaidAndRemovedOnceWhenPaid()
        {
            // Works on the shared phone's live shell; its first item starts with four tabs because
            // the user is unpaid.
            var shell = (AppShell)Shell.Current;
            var tabs = shell.CurrentItem.Items;
            shell.AddBuyPageIfNotPro();
            shell.AddBuyPageIfNotPro();
            // Two calls while unpaid still leave four tabs, so the Buy tab is not added twice.
            Assert.Equal(4, tabs.Count);

            Bought(PurchaseState.Purchased, 1);
            await DependencyService.Get<InAppBilling>().CheckProVersionWasPurchased();
            shell.AddBuyPageIfNotPro();
            shell.AddBuyPageIfNotPro();
            // Once the user has paid, two calls remove the Buy tab once, leaving Dictionary as the
            // third and last tab.
            Assert.Equal(3, tabs.Count);
            Assert.Equal("Dictionary", tabs[2].Title);

            _store.StorePurchases.Clear();
            await DependencyService.Get<InAppBilling>().CheckProVersionWasPurchased();
            shell.AddBuyPageIfNotPro();
            // With the purchase gone the tab comes back.
            Assert.Equal(4, tabs.Count);
        }
    }
}
