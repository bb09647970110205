/*
 * Shows an overview page whose image is switched on by a "finished" query value, and turns the
 * first back navigation into hiding that image. The overview reloads every time the page appears.
 */
using System.ComponentModel;
using QuizApp.Resources.Strings;
using QuizApp.ViewModels;
using Xamarin.Forms;

namespace QuizApp.Views
{
  [QueryProperty(nameof(Finished), "finished")]
    [DesignTimeVisible(false)]
    public partial class QuestionsOverviewPage : ContentPage
    {
    public string Finished
    {
      set
      {
        // An empty query value leaves the flag unchanged, and a value that is not "true" or
        // "false" makes bool.Parse throw.
        if (!string.IsNullOrEmpty(value))
        {
          if (BindingContext is QuestionsOverviewViewModel model)
            model.ImageIsVisible = bool.Parse(System.Uri.UnescapeDataString(value));
        }
      }
    }
    public QuestionsOverviewPage()
        {
            InitializeComponent();
        }

    private void ShellNavigating(object sender, ShellNavigatingEventArgs e)
    {
      // Only back (pop) navigations away from this page are checked.
      if (e.Source == ShellNavigationSource.Pop && e.Current.Location.ToString().EndsWith("/questionsOverviewPage"))
      {
        if (BindingContext is QuestionsOverviewViewModel model && model.ImageIsVisible)
        {
          model.ImageIsVisible = false;
          // Cancelling keeps the page open, and the next back press leaves because the image is
          // now hidden.
          e.Cancel();
        }
      }
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      // Listens to the shell only while shown, so a page that is gone keeps no handler on it.
      Shell.Current.Navigating += ShellNavigating;
      if (BindingContext is QuestionsOverviewViewModel model)
        model.LoadOverviewCommand.Execute(null);
    }

    protected override void OnDisappearing()
    {
      base.OnDisappearing();
      Shell.Current.Navigating -= ShellNavigating;
    }
  }
}
