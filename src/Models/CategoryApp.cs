/*
 * Shapes the settings record: CategoryApp wraps a list of CategoryAppSetting. Each
 * CategoryAppSetting property matches an AppSettings field of the same name and type.
 */
using System.Collections.Generic;

namespace SydaBex.Models
{
    /// <summary>
    /// The app's settings record on the media service; its strings are stored encrypted.
    /// </summary>
    public class CategoryApp
    {
        public List<CategoryAppSetting> AppSettings { get; set; }
    }

    public class CategoryAppSetting
    {
        public string DomainApp { get; set; }
        public string PackageName { get; set; }
        public string Name { get; set; }
        public string VersionApp { get; set; }
        /// <summary>
        /// IsBlock, Maintenance and FixedMessage are bools, not strings, so unlike the text
        /// properties they cannot hold encrypted text.
        /// </summary>
        public bool IsBlock { get; set; }
        public bool Maintenance { get; set; }
        public bool FixedMessage { get; set; }
        public string TimeMaintenance { get; set; }
        public string LinkApp { get; set; }
        public string MessageFix { get; set; }
        public string AdMobBanner { get; set; }
        public string AdMobInterstitial { get; set; }
        public string AdMobRewardedVideo { get; set; }
        public string FacebookBanner { get; set; }
        public string FacebookInterstitial { get; set; }
        public string OneSignalAppId { get; set; }
        public string OneSignalRestApiKey { get; set; }
        public string AppCenterKey { get; set; }
        public string FlurryKey { get; set; }
        public string DriveKey { get; set; }
    }
}
