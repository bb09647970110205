// Stand-in for Xamarin.Essentials (the served package is only a reference assembly on net10.0):
// the members the app calls, doing their work on this machine.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>
        /// The app's data folder on this machine: QuizApp under the user's local data folder, which
        /// follows XDG_DATA_HOME, so a test can point it elsewhere.
        /// </summary>
        public static string AppDataDirectory =>
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "QuizApp")).FullName;
    }

    public enum AppTheme
    {
        Unspecified,
        Light,
        Dark
    }

    public static class AppInfo
    {
        /// <summary>A terminal states no preference.</summary>
        public static AppTheme RequestedTheme => AppTheme.Unspecified;
    }

    public static class Browser
    {
        /// <summary>Prints the address a phone's browser would open.</summary>
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine($"[browser] opens {uri}");
            return Task.CompletedTask;
        }
    }
}
