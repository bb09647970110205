/*
 * Applies the light or dark resource dictionary chosen by the stored theme setting, falling back
 * to the device theme and then to light.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Essentials;
using QuizApp.Services;
using QuizApp.Resources.Themes;
using QuizApp.Resources.Strings;

namespace QuizApp.Services
{
    public class ThemeService
    {
        private readonly Settings _settings = DependencyService.Get<Settings>();
        /// <summary>
        /// Listed in the order of the ids 0, 1 and 2 that SetAppTheme reads from the setting.
        /// </summary>
        public List<string> Themes { get; } = new List<string> { AppResources.Settings_Theme_System, AppResources.Settings_Theme_Light, AppResources.Settings_Theme_Dark };

        public static void SetTheme()
        {
            new ThemeService().SetAppTheme();
        }
        public void SetAppTheme()
        {
            // 0 means follow the system. AppInfo.RequestedTheme maps Unspecified to 0, Light to 1
            // and Dark to 2, and an unspecified system theme falls back to light (1).
            var themeId = _settings.Get("Settings_Theme", 0);
            if (themeId == 0) themeId = (int)AppInfo.RequestedTheme;
            if (themeId == 0) themeId = 1;

            var appRes = Application.Current.Resources.MergedDictionaries;
            if (appRes != null)
            {
                // Clearing removes every merged dictionary, not just a previous theme, before the
                // chosen one is added.
                appRes.Clear();
                switch (themeId)
                {
                    case 1:
                        Application.Current.UserAppTheme = OSAppTheme.Light;
                        appRes.Add(new BlueTheme());
                        break;
                    case 2:
                        Application.Current.UserAppTheme = OSAppTheme.Dark;
                        appRes.Add(new DarkTheme());
                        break;
                    default:
                        Application.Current.UserAppTheme = OSAppTheme.Light;
                        appRes.Add(new BlueTheme());
                        break;
                }
            }
        }
    }
}
