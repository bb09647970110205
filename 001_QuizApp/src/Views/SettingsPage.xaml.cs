/*
 * Code-behind for a Xamarin.Forms page whose layout is declared in XAML and compiled at build
 * time.
 */
using System.ComponentModel;

using QuizApp.Resources.Strings;
using QuizApp.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuizApp.Views
{
    /// <summary>
    /// Gestione impostazioni utente
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible (false)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
