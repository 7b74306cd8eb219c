// Stand-ins for the phone's own services that the app asks DependencyService for: files live in
// the data folder; every other one prints one line naming what the phone would do.
using System;
using System.IO;
using SydaBex.DependencyService;
using SydaBex.Interface;

namespace SydaBex.Host
{
    class FileStore : IFileStore
    {
        public static string Folder;

        public string GetFilePath(string fileName) => Path.Combine(Folder, fileName);
    }

    class NativePlayers : IOpenYoutubeNaviteView
    {
        public void Open(string id) => Console.WriteLine($"[youtube] the native player plays {id}");

        public void OpenDailymotion(string id) => Console.WriteLine($"[dailymotion] the native player plays {id}");
    }

    class OpenApp : IOpenApp
    {
        public void LaunchApp(string url, string thumbnail, string title) =>
            Console.WriteLine($"[webvideocast] opens {url} | {thumbnail} | {title}");
    }

    class Fullscreen : IFullscreenService
    {
        bool isFullscreen;

        public void EnterFullscreen()
        {
            isFullscreen = true;
            Console.WriteLine("[fullscreen] on");
        }

        public void ExitFullscreen()
        {
            isFullscreen = false;
            Console.WriteLine("[fullscreen] off");
        }

        public bool IsFullscreen() => isFullscreen;
    }

    class Orientation : IOrientation
    {
        public void RotateToLandscape() => Console.WriteLine("[orientation] landscape");

        public void RotateToPortrait() => Console.WriteLine("[orientation] portrait");
    }

    class CloseApplication : ICloseApplication
    {
        /// <summary>
        /// Instead of ending the process, closing raises Closed, which Phone turns into its Closed
        /// flag so that Run returns false.
        /// </summary>
        public static event Action Closed;

        public void CloseApp()
        {
            Console.WriteLine("[app] closed");
            Closed?.Invoke();
        }
    }

    class InterstitialAds : IInterstitialAds
    {
        public void ShowAds() => Console.WriteLine("[ads] interstitial ad");
    }

    class UnityAds : IUnityAndroidAds
    {
        public void ShowAds() => Console.WriteLine("[ads] Unity ad");
    }
}
