/*
 * Shows the shared AdMobView on Android as a native AdMob banner. When a shared view is attached
 * and no native control exists yet, a full-size smart banner is built, its ad request is sent, and
 * the banner becomes the native control.
 */
using Android.Content;
using Android.Gms.Ads;
using Android.Widget;
using QuizApp.Droid.CustomRenderer;
using QuizApp.Views;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(AdMobView), typeof(AdMobViewRenderer))]
namespace QuizApp.Droid.CustomRenderer
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class AdMobViewRenderer : ViewRenderer<AdMobView, AdView>
    {
        private readonly string _adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

        public AdMobViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdMobView> e)
        {
            base.OnElementChanged(e);

            // The Control check keeps a re-attached element from creating a second banner and a
            // second ad request.
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(CreateAdView());
            }
        }

        private AdView CreateAdView()
        {
            var adView = new AdView(Context)
            {
                AdSize = AdSize.SmartBanner,
                AdUnitId = _adUnitId,
                LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent)
            };

            // The request goes out here, before SetNativeControl attaches the view.
            adView.LoadAd(new AdRequest.Builder().Build());

            return adView;
        }
    }
}
