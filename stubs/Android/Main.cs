// Stand-in for the phone's launcher, compiled into the app's head: switching the phone on opens the app.
static class PhoneLauncher
{
    static int Main() => Android.App.Phone.Run(typeof(PhoneLauncher).Assembly);
}
