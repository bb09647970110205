/*
 * Passes a URL-escaped "finished" query value to the page's view model and runs its load command
 * on every appearance, skipping both steps unless the binding context is a
 * RepeatHardQuestionsOverviewViewModel.
 */
using QuizApp.ViewModels;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace QuizApp.Views
{
    [DesignTimeVisible (false)]
	[QueryProperty("Finished", "finished")]
	public partial class HardQuestionsOverviewPage : ContentPage
    {
		public string Finished
		{
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					if (BindingContext is RepeatHardQuestionsOverviewViewModel viewModel)
					{
						// bool.Parse accepts only "true" or "false", ignoring case, and throws
						// otherwise.
						viewModel.Finished = bool.Parse(Uri.UnescapeDataString(value));
					}
				}
			}
		}

		public HardQuestionsOverviewPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext is RepeatHardQuestionsOverviewViewModel viewModel)
			{
				viewModel.LoadOverviewCommand.Execute(null);
			}
        }
    }
}
