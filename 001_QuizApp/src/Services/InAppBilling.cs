/*
 * Wraps the in-app billing plugin for the pro_version product: buying it, reading its store
 * details and checking whether it is owned. Each public operation takes the static one-slot
 * semaphore, connects to the store, does its work and disconnects in a finally block, so store
 * sessions from separate calls never overlap. Failures become false, an empty product or a false
 * flag instead of exceptions. Some are shown to the user as alerts and some are sent to the
 * Logger. The ownership check stores its result in WasProVersionPurchased and then broadcasts
 * UpdateShellItemBuyPro through MessagingCenter.
 */
using Plugin.InAppBilling;
using QuizApp.Resources.Strings;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuizApp.Services
{
    public class InAppBilling
    {
        const string _productId = "pro_version";
        /// <summary>
        /// Message name sent after every ownership check; subscribers must listen for this same
        /// string.
        /// </summary>
        public const string UpdateShellItemBuyPro = "UpdateShellItemBuyPro";
        readonly Logger _logger = DependencyService.Get<Logger>();

        /// <summary>
        /// Returns true only when the store reports the purchase in the Purchased state. An
        /// unsupported platform, a failed connection, a null purchase, any other state or any
        /// exception all give false.
        /// </summary>
        public async Task<bool> PurchasePro()
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                if (!CrossInAppBilling.IsSupported)
                    return false;

                var billing = CrossInAppBilling.Current;
                try
                {
                    var connected = await billing.ConnectAsync();
                    if (!connected)
                    {
                        await Shell.Current.DisplayAlert(AppResources.Alert, AppResources.StoreUnavailable, AppResources.Ok);
                        return false;
                    }

                    var purchase = await billing.PurchaseAsync(_productId, ItemType.InAppPurchase, _productId);
                    if (purchase?.State == PurchaseState.Purchased)
                        return true;
                }
                catch (InAppBillingPurchaseException ex)
                {
                    // Only these four store errors produce an alert; every other purchase error
                    // maps to an empty string and ends silently with false.
                    string message = ex.PurchaseError switch
                    {
                        PurchaseError.AppStoreUnavailable => AppResources.StoreUnavailable,
                        PurchaseError.BillingUnavailable => AppResources.BillingUnavailable,
                        PurchaseError.PaymentInvalid => AppResources.InvalidPayment,
                        PurchaseError.PaymentNotAllowed => AppResources.NotAllowedPayment,
                        _ => string.Empty,
                    };

                    if (!string.IsNullOrEmpty(message))
                    {
                        await Shell.Current.DisplayAlert(AppResources.Alert, message, AppResources.Ok);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Log($"PurchasePro: {ex.Message}");
                }
                finally
                {
                    await billing.DisconnectAsync();
                }
            }
            finally
            {
                _semaphoreSlim.Release();
            }

            return false;
        }

        /// <summary>
        /// Returns the first product the store reports for the pro id. It returns a new empty
        /// InAppBillingProduct when billing is unsupported, the store is unreachable, nothing is
        /// found or any exception occurs, so callers check its fields rather than null.
        /// </summary>
        public async Task<InAppBillingProduct> GetProductInfoAsync()
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                if (!CrossInAppBilling.IsSupported)
                    return new InAppBillingProduct();

                var billing = CrossInAppBilling.Current;
                try
                {
                    var productIds = new string[] { _productId };
                    var connected = await billing.ConnectAsync(true);
                    if (!connected)
                    {
                        await Shell.Current.DisplayAlert(AppResources.Alert, AppResources.StoreUnavailable, AppResources.Ok);
                        return new InAppBillingProduct();
                    }

                    var productInfo = await billing.GetProductInfoAsync(ItemType.InAppPurchase, productIds);
                    if (productInfo.Any())
                        return productInfo.First();

                    return new InAppBillingProduct();
                }
                finally
                {
                    await billing.DisconnectAsync();
                }
            }
            catch(Exception ex)
            {
                _logger.Log($"GetProductInfoAsync: {ex.Message}");
                return new InAppBillingProduct();
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Set only by CheckProVersionWasPurchased, and left untouched when billing is unsupported.
        /// </summary>
        public bool WasProVersionPurchased { private set; get; }

        public async Task CheckProVersionWasPurchased(bool resetBuy = false)
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                if (!CrossInAppBilling.IsSupported)
                    return;

                var billing = CrossInAppBilling.Current;
                try
                {
                    var connected = await billing.ConnectAsync(true);
                    if (!connected)
                    {
                        WasProVersionPurchased = false;
                        return;
                    }

                    var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                    if(purchases == null)
                    {
                        WasProVersionPurchased = false;
                        return;
                    }

                    // Several records may exist for the product. Because they are sorted newest
                    // first, only the latest transaction decides ownership: an older Purchased
                    // record followed by a newer one in another state gives false.
                    var proPurchases = purchases.Where(p => p.ProductId == _productId)
                        .OrderByDescending(p => p.TransactionDateUtc).ToArray();
                    if (proPurchases.Length > 0 && proPurchases[0].State == PurchaseState.Purchased)
                    {
                        // With resetBuy the latest purchase is consumed through the plugin and
                        // ownership is reported as false.
                        if (resetBuy)
                        {
                            await billing.ConsumePurchaseAsync(proPurchases[0].ProductId, proPurchases[0].PurchaseToken);
                            WasProVersionPurchased = false;
                            return;
                        }

                        WasProVersionPurchased = true;
                        return;
                    }
                    WasProVersionPurchased = false;
                }
                finally
                {
                    await billing.DisconnectAsync();
                }
            }
            catch
            {
                WasProVersionPurchased = false;
            }
            finally
            {
                _semaphoreSlim.Release();

                // Sent from finally, after the semaphore is released, so listeners hear about
                // every check, including unsupported platforms and failures.
                MessagingCenter.Send(this, UpdateShellItemBuyPro);
            }
        }

        /// <summary>
        /// Static, so all instances share the single slot and the three billing operations run one
        /// at a time.
        /// </summary>
        static readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Runs the check with resetBuy set; the returned task is not awaited, so this returns
        /// before the consume finishes.
        /// </summary>
        internal void ResetBuyPro() => CheckProVersionWasPurchased(true);
    }
}
