using System.ComponentModel;
using QuizApp.ViewModels;
using Xamarin.Forms;

namespace QuizApp.Views
{
    [DesignTimeVisible(false)]
    public partial class DictionaryPage : ContentPage
    {
        public DictionaryPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reloads the entries every time the page appears, with the current filter.
            if (BindingContext is DictionaryViewModel vm)
                vm.LoadCommand.Execute(null);
        }
    }
}
