/*
 * Reads the question id and quiz mode from navigation query parameters, unescapes them and hands
 * them to the page's AnswersViewModel, then has that view model load answers whenever the page
 * appears. Each step does nothing unless the binding context is an AnswersViewModel.
 */
using QuizApp.Models;
using QuizApp.ViewModels;
using System.ComponentModel;
using Xamarin.Forms;

namespace QuizApp.Views
{
    [DesignTimeVisible(false)]
    [QueryProperty("Mode", "mode")]
    [QueryProperty("QuestionId", "id")]
    public partial class AnswersPage : ContentPage
    {
        public string QuestionId
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    var vm = BindingContext as AnswersViewModel;
                    if (vm != null)
                    {
                        // A non-numeric id makes long.Parse throw; null or empty values are
                        // skipped above.
                        vm.QuestionID = long.Parse(System.Uri.UnescapeDataString(value));
                    }
                }
            }
        }

        public string Mode
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    var vm = BindingContext as AnswersViewModel;
                    if (vm != null)
                    {
                        // This Enum.Parse overload is case-sensitive, so the text must exactly
                        // match a QuizMode member name or it throws.
                        vm.Mode = (QuizMode)System.Enum.Parse(typeof(QuizMode), System.Uri.UnescapeDataString(value));
                    }
                }
            }
        }

        public AnswersPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var vm = BindingContext as AnswersViewModel;
            if (vm != null)
            {
                // Runs on every appearance, so answers reload when the user returns to the page.
                vm.LoadAnswersCommand.Execute(null);
            }
        }
    }
}
