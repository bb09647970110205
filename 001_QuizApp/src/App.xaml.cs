/*
 * Starts the Xamarin.Forms app by registering a license, a device flag, XAML, services and the
 * theme, then shows the shell. On every start or resume it waits ten seconds and then has the
 * logger send and clear its logs.
 */
using QuizApp.Models;
using QuizApp.Services;
using Syncfusion.Licensing;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace QuizApp
{
    public partial class App : Application
    {
        private readonly Logger _logger = DependencyService.Get<Logger>();

        public App()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            Device.SetFlags(new[] { "AppTheme_Experimental" });
            InitializeComponent();

            DependencyService.Register<Settings>();
            DependencyService.Register<QuestionsStore>();
            DependencyService.Register<DailyImage>();
            DependencyService.Register<InAppBilling>();

            ThemeService.SetTheme();
            MainPage = new AppShell();
        }

        protected override void OnStart()
        {
            SendLogsIn10Seconds();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            SendLogsIn10Seconds();
        }

        /// <summary>
        /// Being async void, callers never await this. Two resumes within ten seconds each schedule
        /// their own send.
        /// </summary>
        private async void SendLogsIn10Seconds()
        {
            await Task.Delay(TimeSpan.FromSeconds(10));
            _logger.SendAndCleanLogs();
        }
    }
}
