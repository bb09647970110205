/*
 * Resource dictionary whose content is loaded from its XAML by InitializeComponent.
 */
using Xamarin.Forms;

namespace QuizApp.Resources.Themes
{
    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme()
        {
            InitializeComponent();
        }
    }
}
