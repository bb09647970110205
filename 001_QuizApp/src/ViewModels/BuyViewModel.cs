/*
 * Backs the purchase page. Load asks the billing service whether the pro version is already
 * bought: if so, it leaves for the learn tab, otherwise it shows the product's localized price.
 * Buy starts the purchase and leaves for the same tab only when PurchasePro reports success.
 */
using System.Windows.Input;
using Xamarin.Forms;

using QuizApp.Services;
using QuizApp.ViewModels.Base;

namespace QuizApp.ViewModels
{
    internal class BuyViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved from DependencyService once, when the view model is constructed.
        /// </summary>
        readonly InAppBilling _inAppBilling = DependencyService.Get<InAppBilling>();

        string _price = "";

        public ICommand LoadCommand { get; }
        public ICommand BuyCommand { get; }

        public string Price
        {
            get => _price;
            set
            {
                SetProperty(ref _price, value);
            }
        }

        public BuyViewModel()
        {
            LoadCommand = new Command(Load);
            BuyCommand = new Command(Buy);
        }

        private async void Buy()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                if (await _inAppBilling.PurchasePro())
                {
                    await Shell.Current.GoToAsync($"//Main/tabLearn?finished={false}");
                }
            },
            nameof(Buy));
        }

        /// <summary>
        /// The purchase state is refreshed before WasProVersionPurchased is read, so the branch
        /// uses the current value.
        /// </summary>
        public async void Load()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                await _inAppBilling.CheckProVersionWasPurchased(false);
                if (_inAppBilling.WasProVersionPurchased)
                {
                    await Shell.Current.GoToAsync($"//Main/tabLearn?finished={false}");
                }
                else
                {
                    var product = await _inAppBilling.GetProductInfoAsync();
                    Price = product.LocalizedPrice;
                }
            },
            nameof(Load));
        }
    }
}
