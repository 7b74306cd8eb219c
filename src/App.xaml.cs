/*
 * Sets up the application: at construction it configures ads, push notifications and crash and
 * analytics reporting, then shows the splash view through NavigationService. The OnStart, OnSleep
 * and OnResume lifecycle overrides, and the connectivity handler, repeat parts of that setup.
 * Connectivity changes swap the main page between a no-internet view and the home view. A lazily
 * created shared database and static helpers that turn byte counts into decimal or binary units
 * are exposed for other code.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MarcTron.Plugin;
using Xamarin.Forms;
using System;
using Xamarin.Essentials;
using SydaBex.Controls;
using Xamarin.Forms.Xaml;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using SydaBex.Service;

namespace SydaBex
{
    public partial class App : Application
    {
        public static string BaseUrl = "https://www.media-service.example/api/";
        /// <summary>
        /// Backing field for Database; because it is public, other code can read or replace it
        /// without going through the lazy creation below.
        /// </summary>
        public static NoveleirosDataBase database;
        NavigationService navigationService; 

        /// <summary>
        /// Created on first access from the platform file store's path for "SydaBex.db". If
        /// construction throws, the exception is swallowed and null is returned, and the field
        /// stays null, so the next access tries again.
        /// </summary>
        public static NoveleirosDataBase Database
        {
            get
            {
                if (database == null)
                {
                    try
                    {
                        database = new NoveleirosDataBase(
                           Xamarin.Forms.DependencyService.Get<DependencyService.IFileStore>().GetFilePath("SydaBex.db"));
                    }
                    catch (Exception)
                    {

                    }
                }
                return database;
            }
        }
        public class StorageInfo
        {
            public long TotalSpace;
            public long AvailableSpace;
            public long FreeSpace;
            /// <summary>
            /// Total minus available, not total minus free, so space that exists but is unavailable
            /// also counts as used.
            /// </summary>
            public long UsedSpace => TotalSpace - AvailableSpace;
            /// <summary>
            /// A ratio from 0 to 1, not multiplied by 100. Both sides are first rounded to 4 digits
            /// in GB: with Total 500,000,000,000 and Available 125,000,000,000 on a non-UWP
            /// platform, 375 / 500 = 0.75. A total that rounds to 0 GB gives NaN or infinity.
            /// </summary>
            public double UsedProcentage => ConvertBytesToGB(UsedSpace, 4) / ConvertBytesToGB(TotalSpace, 4);
        }
        public static double ConvertBytesToGB(long bytes, int digits = 2) => ConvertBytesToAny(bytes, digits, 3);
        /// <summary>
        /// Divides by the divisor raised to the power steps (1 gives KB, 2 gives MB, 3 gives GB),
        /// then rounds. For example, 1,500,000,000 bytes at 3 steps gives 1.5 with 1000, or 1.4
        /// with 1024 on UWP.
        /// </summary>
        public static double ConvertBytesToAny(long bytes, int digits = 2, int steps = 3)
        {
            var divisor = GetSizeOfJumpOnSystem();
            return Math.Round(bytes / Math.Pow(divisor, steps), digits);
        }
        public static int GetSizeOfJumpOnSystem()
        {
            // UWP uses binary units (1024); every other platform uses decimal units (1000).
            return Device.RuntimePlatform == "UWP" ? 1024 : 1000;
        }

        public App()
        {
            InitializeComponent();

            CrossMTAdmob.Current.UserPersonalizedAds = true;
            CrossMTAdmob.Current.AdsId = AppSettings.Ad_Unit_ADS;

            // Registers this class's handlers for notifications received while running and for
            // notifications the user opens.
            OneSignal.Current.StartInit(AppSettings.OneSignalAppId)
                .HandleNotificationReceived(OnNotificationReceived)
                .HandleNotificationOpened(OnNotificationOpened)
                .EndInit();
            OneSignal.Current.IdsAvailable(IdsAvailable);
            OneSignal.Current.RegisterForPushNotifications();

            AppCenter.Start(AppSettings.AppCenterKey, typeof(Crashes), typeof(Analytics), typeof(Crashes));
          
            // Views are selected by type name, so the splash view is the first page shown.
            navigationService = new NavigationService();
            navigationService.SetMainView(nameof(Views.SplashScreenView)); 
        }
        
        private void OnNotificationOpened(OSNotificationOpenedResult result)
        {
            var actionID = result.notification?.payload?.additionalData;

            
        }
        void IdsAvailable(string userID, string pushToken)
        {
        }
        private void OnNotificationReceived(OSNotification notification)
        {
            // The null-conditional on payload means that a missing payload and missing additional
            // data both end here; a null notification would still throw.
            if (notification.payload?.additionalData == null) return;
            if (notification.payload.additionalData.ContainsKey("body"))
            {
                // Only the "body" entry is used, and only to write debug output; the main-thread
                // callback is empty.
                var body = notification.payload.additionalData["body"].ToString();
                System.Diagnostics.Debug.WriteLine("body " + body);
                Device.BeginInvokeOnMainThread(() =>
                {
                });
            }
        }
        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);
        }

        /// <summary>
        /// Subscribes once per start so connectivity changes drive the main page while the app
        /// runs. It ends by calling OnResume, so on launch push setup and AppCenter.Start run from
        /// the constructor, here and from OnResume.
        /// </summary>
        protected override void OnStart()
        {
            // Handle when your app starts
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            OneSignal.Current.StartInit(AppSettings.OneSignalAppId)
                    .HandleNotificationReceived(OnNotificationReceived)
                    .HandleNotificationOpened(OnNotificationOpened)
                    .EndInit();
            OneSignal.Current.IdsAvailable(IdsAvailable);

            AppCenter.Start(AppSettings.AppCenterKey, typeof(Crashes), typeof(Analytics), typeof(Crashes));

            OnResume();
        }

        protected override void OnSleep()
        {
            OneSignal.Current.StartInit(AppSettings.OneSignalAppId)
                   .HandleNotificationReceived(OnNotificationReceived)
                   .HandleNotificationOpened(OnNotificationOpened)
                   .EndInit();
            OneSignal.Current.IdsAvailable(IdsAvailable);
            OneSignal.Current.RegisterForPushNotifications();
        }
        protected override void OnResume()
        {
            OneSignal.Current.StartInit(AppSettings.OneSignalAppId)
                  .HandleNotificationReceived(OnNotificationReceived)
                  .HandleNotificationOpened(OnNotificationOpened)
                  .EndInit();
            OneSignal.Current.IdsAvailable(IdsAvailable);
            OneSignal.Current.RegisterForPushNotifications();
            AppCenter.Start(AppSettings.AppCenterKey, typeof(Crashes), typeof(Analytics), typeof(Crashes));
        }
        void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Any state other than full internet access, such as none or local-only, replaces the
            // main page with NoInternetView.
            if (e.NetworkAccess != NetworkAccess.Internet)
            {
               Application.Current. MainPage = new Views.NoInternetView();
            }
            else 
            {

                // When access returns, ad and push settings are applied again and HomeView
                // replaces whatever page was showing, not the page the user was on before the
                // loss.
                try
                {
                    CrossMTAdmob.Current.UserPersonalizedAds = true;
                    CrossMTAdmob.Current.AdsId = AppSettings.Ad_Unit_ADS;

                    OneSignal.Current.StartInit(AppSettings.OneSignalAppId)
                        .HandleNotificationReceived(OnNotificationReceived)
                        .HandleNotificationOpened(OnNotificationOpened)
                        .EndInit();
                    OneSignal.Current.IdsAvailable(IdsAvailable);
                    OneSignal.Current.RegisterForPushNotifications();

                    Application.Current.MainPage = new Views.HomeView(); 
                }
                catch(Exception)
                {
                    // Any exception in the setup above shows the error page wrapped in a
                    // NavigationPage; this MainPage belongs to this App instance.
                    MainPage = new NavigationPage(new Views.AnErrorHasOccurredView());
                }
            }
        }
    }
}
