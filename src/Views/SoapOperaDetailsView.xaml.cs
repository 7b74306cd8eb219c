/*
 * Code-behind for a details page that shows a video item with its category, bound to a view model
 * built from both. Scrolling shifts the backdrop elements for a parallax effect. The cast button
 * looks for receivers on the network, fills CastDevices, initialises the view model and slides the
 * device menu in; if none are found it shows an alert instead. The view model's MenuInvisible flag
 * tracks whether the menu panel is on screen or moved down by 390 units. Ads are shown each time
 * the page appears.
 */
using Acr.UserDialogs;
using Flurl;
using GoogleCast;
using GoogleCast.Channels;
using GoogleCast.Models;
using MvvmHelpers;
using Newtonsoft.Json;
using SydaBex.DependencyService;
using SydaBex.Interface;
using SydaBex.Models;
using SydaBex.Services;
using SydaBex.ViewModels;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoapOperaDetailsView : ContentPage
    {
        /// <summary>
        /// Built in the constructor and set as BindingContext; the handlers read and set its
        /// MenuInvisible flag and call its Init and Download.
        /// </summary>
        SoapOperaDetailsViewModel vm;
        YoutubeItem youtube;
        Category category;
        /// <summary>
        /// Stays null until InitCast first runs; each later call replaces it with a new collection.
        /// </summary>
        public ObservableRangeCollection<IReceiver> CastDevices { get; set; }
        public SoapOperaDetailsView(YoutubeItem youtube, Category category)
        {
            InitializeComponent();
            this.youtube = youtube;
            this.category = category;
            vm = new SoapOperaDetailsViewModel(youtube, category);
            BindingContext = vm;
        }
        /// <summary>
        /// Replaces CastDevices with whatever receivers DeviceLocator finds, so each open of the
        /// menu shows a fresh list.
        /// </summary>
        async Task InitCast()
        {
            var locator = new DeviceLocator();

            var devices = await locator.FindReceiversAsync();
            CastDevices = new ObservableRangeCollection<IReceiver>();

            foreach (var d in devices)
            {
                CastDevices.Add(d);
            }
        }
        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            // Each element shifts down by 60% of the scroll offset; at ScrollY 100 they move down
            // 60 units.
            BackdropPathImg.TranslationY = (e.ScrollY * 0.6);

            ic_backbar_dark.TranslationY = (e.ScrollY * 0.6);
            BackdropPath.TranslationY = (e.ScrollY * 0.6);
        }

        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // Disabled so repeated taps cannot start more pops; the page is leaving, so it is not
            // re-enabled.
            back.IsEnabled = false;
            await Application.Current.MainPage.Navigation.PopModalAsync();
            await Task.Delay(1000);
        }

        private async void ShowOrHideMenu(object sender, EventArgs e)
        {
            // Disabled while discovery or the animation runs, so a second tap cannot start
            // another; both branches reach the re-enable at the end.
            chrome.IsEnabled = false;

            // True means the panel sits at its hidden offset, so this tap opens it.
            if (vm.MenuInvisible)
            {
                UserDialogs.Instance.Loading("Estamos carregando o seu Chromecast, aguarda um momentinho :)", null, null, true, MaskType.Clear);

                await InitCast();
                if (CastDevices.Count > 0 && CastDevices != null)
                {
                    await vm.Init();
                    chrome.IsEnabled = true;
                    UserDialogs.Instance.ShowLoading("", MaskType.Clear);
                    UserDialogs.Instance.HideLoading();
                    vm.MenuInvisible = false;
                    ChromecastSelect.ItemsSource = CastDevices;
                    // Slides the panel to its resting place over 400 ms.
                    await pancakeViewMenu.TranslateTo(0, 0, 400, Easing.SinIn);
                }
                else
                {
                    UserDialogs.Instance.ShowLoading("", MaskType.Clear);
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert("Que pena, não há CHROMECAST conectado na sua internet.", "Não encontrado!", "OK");
                }

            }
            else
            {
                vm.MenuInvisible = true;
                await pancakeViewMenu.TranslateTo(0, 390, 550, Easing.SinOut);
            }
            chrome.IsEnabled = true;
        }

        protected override void OnAppearing()
        {
            // Picks the ad provider from AppSettings.IsUnityAds.
            if (!AppSettings.IsUnityAds)
            {
                Xamarin.Forms.DependencyService.Get<IInterstitialAds>().ShowAds();
            }
            else
            {
                Xamarin.Forms.DependencyService.Get<IUnityAndroidAds>().ShowAds();
            }
            base.OnAppearing();
        }
        protected override bool OnBackButtonPressed()
        {
            Application.Current.MainPage.Navigation.PopModalAsync();
            // Returning true marks the back press as handled, so only the modal pop above runs.
            return true;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Disabled while the download call is awaited, preventing overlapping downloads.
            download.IsEnabled = false;
            await vm.Download();
            download.IsEnabled = true;
        }

        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            // Hides the menu with the same offset and timing as the hide branch of ShowOrHideMenu.
            vm.MenuInvisible = true;
            await pancakeViewMenu.TranslateTo(0, 390, 550, Easing.SinOut);
        }

        private async void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            download.IsEnabled = false;
            // Re-enabled once PushAsync returns, which is when the popup has been pushed.
            await PopupNavigation.Instance.PushAsync(new SelectDeviceView(youtube, category), true);
            download.IsEnabled = true;
        }
    }
}
