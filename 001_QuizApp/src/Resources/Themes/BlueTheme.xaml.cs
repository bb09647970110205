/*
 * Resource dictionary whose content is loaded from its XAML by InitializeComponent.
 */
using Xamarin.Forms;

namespace QuizApp.Resources.Themes
{
    public partial class BlueTheme : ResourceDictionary
    {
        public BlueTheme()
        {
            InitializeComponent();
        }
    }
}
