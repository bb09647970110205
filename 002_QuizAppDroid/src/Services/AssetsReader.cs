/*
 * Registered with DependencyService for IAssetsReader, it returns a stream over the named file in
 * the app's Android assets.
 */
using Android.App;
using QuizApp.Services;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(QuizApp.Droid.Services.AssetsReader))]
namespace QuizApp.Droid.Services
{
    public class AssetsReader : IAssetsReader
    {
        public Stream Open(string name)
        {
            return Application.Context.Assets.Open(name);
        }
    }
}
