// Stand-in for Android.Gms.Ads, an ad service: no ad is fetched; a banner line is printed instead.
using System;
using Android.Content;

namespace Android.Gms.Ads
{
    public class AdSize
    {
        public static AdSize SmartBanner { get; } = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdView : Android.Views.View
    {
        public AdView(Context context) : base(context)
        {
        }

        public AdSize AdSize { get; set; }

        public string AdUnitId { get; set; }

        public void LoadAd(AdRequest request) => Console.WriteLine($"[ad] banner requested for {AdUnitId}");

        public override string ToString() => "[ad banner]";
    }
}
