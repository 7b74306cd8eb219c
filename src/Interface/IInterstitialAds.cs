/*
 * Lets shared code ask the platform to show an interstitial ad.
 */
namespace SydaBex.Interface
{
    public interface IInterstitialAds
    {
        void ShowAds();
    }
}
