/*
 * Keeps the app's settings in static fields that any class can read directly. Each property of
 * CategoryAppSetting has a field here with the same name and type, and Message, IsUnityAds and
 * Ad_Unit_ADS are added to them.
 */
namespace SydaBex
{
    /// <summary>
    /// App-wide settings. SplashScreenViewModel.LoadSettings fills them from the media service;
    /// until then keys and ids stay empty.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// A Portuguese message saying the novelas could not be loaded. Unlike the other strings,
        /// it has a real value from the start.
        /// </summary>
        public static string Message = "Não foi possível carregar as novelas, tente novamente mais tarde. :(";
        public static bool IsUnityAds = false;
        public static string Ad_Unit_ADS = "";
        public static string DomainApp = "";
        public static string PackageName = "";
        public static string Name = "";
        public static string VersionApp = "";
        /// <summary>
        /// IsBlock, Maintenance and FixedMessage start false, the default for bool fields.
        /// </summary>
        public static bool IsBlock;
        public static bool Maintenance;
        public static bool FixedMessage;
        public static string TimeMaintenance = "";
        public static string LinkApp = "";
        public static string MessageFix = "";
        public static string AdMobBanner = "";
        public static string AdMobInterstitial = "";
        public static string AdMobRewardedVideo = "";
        public static string FacebookBanner = "";
        public static string FacebookInterstitial = "";
        public static string OneSignalAppId = "";
        public static string OneSignalRestApiKey = "";
        public static string AppCenterKey = "";
        public static string FlurryKey = "";
        public static string DriveKey = "";
    }
}
