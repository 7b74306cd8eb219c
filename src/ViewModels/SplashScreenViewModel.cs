/*
 * Shows a splash screen for a fixed time and then replaces the main view with HomeView. It can
 * also load app settings from a remote service into the static AppSettings. The constructor builds
 * its own NavigationService and DataService and queues GoToView on the main thread, which waits
 * 8000 ms before switching views. LoadSettings fetches the CategoryApps/1 record and decrypts most
 * of its string fields through the platform IDecrypt service. It copies three fields unchanged and
 * then calls GoToView. If any step throws, it switches to HomeView after 5000 ms instead.
 */
using MvvmHelpers;
using SydaBex.Interface;
using SydaBex.Models;
using SydaBex.Service;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaBex.ViewModels
{
    using DependencyService = Xamarin.Forms.DependencyService;

    public class SplashScreenViewModel : BaseViewModel
    {
        /// <summary>
        /// Key passed with every Decrypt call in LoadSettings.
        /// </summary>
        const string PasswordHash = "YOUR_DECRYPT_PASSWORD";

        public SplashScreenViewModel()
        {
            _navigationService = new NavigationService();
            _dataService = new DataService();
            // BeginInvokeOnMainThread returns without waiting, so the constructor finishes at once
            // and the 8-second wait starts from construction.
            MainThread.BeginInvokeOnMainThread(async () => await GoToView());
        }

        #region Métodos

        /// <summary>
        /// The delay is awaited, not blocking, so the main thread keeps drawing the splash screen
        /// while it waits.
        /// </summary>
        public async Task GoToView()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Task.Delay(8000);
                _navigationService.SetMainView("HomeView");
            });
        }
        public async Task LoadSettings() 
        {
            try
            {
                // Awaited, so a failed request, an empty list or a failed decryption reaches the
                // catch below.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    string url = "CategoryApps/1";
                    Response response = await _dataService.GetAsync<CategoryApp>(url, "CategoryApps", 100, false);
                    // The cast throws InvalidCastException if Result holds another type; like
                    // other failures here, it is handled by the catch below.
                    List<CategoryApp> settings = (List<CategoryApp>)response.Result;

                    // Only the first category and the first entry of its AppSettings are read; any
                    // further entries are ignored.
                    AppSettings.DomainApp = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].DomainApp, PasswordHash);

                    AppSettings.PackageName = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].PackageName, PasswordHash);
                    AppSettings.Name = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].Name, PasswordHash);
                    AppSettings.VersionApp = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].VersionApp, PasswordHash);
                    // IsBlock, Maintenance and FixedMessage are copied as received, without
                    // decryption.
                    AppSettings.IsBlock = settings[0].AppSettings[0].IsBlock;

                    AppSettings.Maintenance = settings[0].AppSettings[0].Maintenance;
                    AppSettings.FixedMessage = settings[0].AppSettings[0].FixedMessage;

                    AppSettings.TimeMaintenance = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].TimeMaintenance, PasswordHash);

                    AppSettings.LinkApp = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].LinkApp, PasswordHash);
                    AppSettings.MessageFix = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].MessageFix, PasswordHash);

                    AppSettings.AdMobBanner = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].AdMobBanner, PasswordHash);
                    AppSettings.AdMobInterstitial = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].AdMobInterstitial, PasswordHash);
                    AppSettings.AdMobRewardedVideo = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].AdMobRewardedVideo, PasswordHash);

                    AppSettings.FacebookBanner = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].FacebookBanner, PasswordHash);
                    AppSettings.FacebookInterstitial = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].FacebookInterstitial, PasswordHash);

                    AppSettings.OneSignalAppId = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].OneSignalAppId, PasswordHash);
                    AppSettings.OneSignalRestApiKey = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].OneSignalRestApiKey, PasswordHash);

                    AppSettings.AppCenterKey = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].AppCenterKey, PasswordHash);
                    AppSettings.FlurryKey = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].FlurryKey, PasswordHash);

                    AppSettings.DriveKey = await DependencyService.Get<IDecrypt>().Decrypt(settings[0].AppSettings[0].DriveKey, PasswordHash);
                    // On success the view switches through GoToView, so a further 8000 ms pass
                    // after the settings are stored.
                    await GoToView();
                });
            }
            catch (System.Exception) 
            {

                    // The failure path waits 5000 ms, shorter than the success path, and still
                    // ends on HomeView, so the user always leaves the splash screen.
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                    await Task.Delay(5000);
                    _navigationService.SetMainView("HomeView");
                });
                
            }
            
        }
        
        #endregion

        #region Atributos

        NavigationService _navigationService;
        DataService _dataService;
        IDecrypt _decrypt;
        #endregion
    }
}
