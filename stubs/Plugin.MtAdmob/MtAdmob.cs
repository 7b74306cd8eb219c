// Stand-in for MarcTron.Admob (assembly Plugin.MtAdmob), which no registry here serves: the ad
// settings and an empty banner view; no ad is shown here.
using Xamarin.Forms;

namespace MarcTron.Plugin
{
    public class CrossMTAdmob
    {
        public static CrossMTAdmob Current { get; } = new CrossMTAdmob();

        public bool UserPersonalizedAds { get; set; }
        public string AdsId { get; set; }
    }
}

namespace MarcTron.Plugin.Controls
{
    /// <summary>
    /// Where a banner ad would be.
    /// </summary>
    public class MTAdView : View
    {
    }
}
