/*
 * Builds the app's tab shell, registers four navigation routes and keeps a purchase tab in step
 * with the billing state. Each billing update message runs AddBuyPageIfNotPro on the main thread.
 * That method adds a fourth tab while the pro version is unpurchased and removes it once it is
 * bought.
 */
using QuizApp.Services;
using QuizApp.Views;
using QuizApp.Resources.Strings;
using System;
using Xamarin.Forms;

namespace QuizApp
{
    public partial class AppShell : Shell
    {
        private readonly InAppBilling _inAppBilling = DependencyService.Get<InAppBilling>();
        private static readonly object _lockObject = new object();

        public AppShell()
        {
            InitializeComponent();

            Routing.RegisterRoute("QuestionPage", typeof(QuestionPage));
            Routing.RegisterRoute("ContextPage", typeof(ContextPage));
            Routing.RegisterRoute("AnswersPage", typeof(AnswersPage));
            Routing.RegisterRoute("SettingsPage", typeof(SettingsPage));

            MessagingCenter.Subscribe<InAppBilling>(this, InAppBilling.UpdateShellItemBuyPro, (page) =>
            {
                // Tab edits touch the UI, so the handler hands them to the main thread.
                Device.BeginInvokeOnMainThread(AddBuyPageIfNotPro);
            });
        }

        public void AddBuyPageIfNotPro()
        {
            // Serializes calls so one call's count check and add or remove cannot interleave with
            // another's and add two tabs.
            lock (_lockObject)
            {
                try
                {
                    if (_inAppBilling.WasProVersionPurchased)
                    {
                        // A count of four means the purchase tab is present, and it is taken to be
                        // the last item.
                        if (MainTabBar.Items.Count == 4)
                            MainTabBar.Items.RemoveAt(MainTabBar.Items.Count - 1);
                    }
                    else
                    {
                        // Adding only at exactly three tabs makes repeated update messages
                        // harmless, because the second call sees four.
                        if (MainTabBar.Items.Count == 3)
                        {
                            MainTabBar.Items.Add(new Tab
                            {
                                Title = AppResources.Shell_Buy,
                                Icon = new FontImageSource { Glyph = (string)Application.Current.Resources["IconBuy"], FontFamily = "FAS" },
                                Items = { new ShellContent { ContentTemplate = new DataTemplate(typeof(BuyPage)) } }
                            });
                        }
                    }
                }
                catch { }
            }
        }
    }
}
