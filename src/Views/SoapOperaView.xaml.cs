/*
 * Shows a page for one category's videos, bound to a view model built from the category and video
 * list, and shows an ad through one of two ad services each time it appears. The hardware back
 * button and a tap gesture both close the page by popping the modal stack.
 */
using FFImageLoading.Forms;
using MarcTron.Plugin;
using MarcTron.Plugin.Controls;
using MvvmHelpers;
using SydaBex.DependencyService;
using SydaBex.Interface;
using SydaBex.Models;
using SydaBex.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoapOperaView : ContentPage
    {
        WatchSoapOperaViewModel vm;
        public SoapOperaView(Category category,ObservableRangeCollection<YoutubeItem> video)
        {
            InitializeComponent();
           
            vm = new WatchSoapOperaViewModel(category, video);
            BindingContext = vm;
        }
        protected override void OnAppearing()
        {
            // The choice is made on every appearance, so an ad shows again whenever the page
            // returns to view.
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

            // Returning true suppresses default back handling; the pop is started but not awaited.
            App.Current.MainPage.Navigation.PopModalAsync();
            return true;
        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Disabling the control first keeps a second tap from starting another pop.
            backcommand.IsEnabled = false;
            await App.Current.MainPage.Navigation.PopModalAsync();
            await Task.Delay(1000);
        }
    }
}
