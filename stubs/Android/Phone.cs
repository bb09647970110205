// Stand-in for the phone itself: it loads the app's package, creates the MainLauncher activity and
// calls OnCreate, then shows the app on the text screen until the user quits.
using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms.Platform.Android;

namespace Android.App
{
    public static class Phone
    {
        public static int Run(Assembly app)
        {
            foreach (var reference in app.GetReferencedAssemblies())
                Assembly.Load(reference);
            var launcher = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            return TextScreen.Run(() => ((Activity)Activator.CreateInstance(launcher)).Create());
        }
    }
}
