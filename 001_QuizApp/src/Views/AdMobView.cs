/*
 * Declares an empty Xamarin.Forms view with no members of its own.
 */
using Xamarin.Forms;

namespace QuizApp.Views
{
    public class AdMobView : View
    {
        public AdMobView()
        {
        }
    }
}
