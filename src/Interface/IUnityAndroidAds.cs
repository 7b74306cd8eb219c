/*
 * Lets shared code ask the platform to show a Unity ad.
 */
namespace SydaBex.Interface
{
    public interface IUnityAndroidAds
    {
        void ShowAds();
    }
}
