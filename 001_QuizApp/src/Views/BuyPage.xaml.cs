/*
 * Code-behind for a Xamarin.Forms page that runs its BuyViewModel's load command each time the
 * page appears.
 */
using QuizApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuyPage : ContentPage
    {
        public BuyPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // With no binding context or one of another type, nothing is loaded.
            if (this.BindingContext is BuyViewModel vm)
            {
                vm.LoadCommand.Execute(null);
            }
        }
    }
}
