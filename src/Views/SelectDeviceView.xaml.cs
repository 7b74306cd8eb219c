/*
 * A popup page that builds a details view model from the given video item and category; tapping
 * the tap target closes the popup and then runs the model's open command, while the button only
 * closes it.
 */
using FFImageLoading.Svg.Forms;
using SydaBex.Models;
using SydaBex.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
namespace SydaBex.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectDeviceView : Rg.Plugins.Popup.Pages.PopupPage {

        readonly SoapOperaDetailsViewModel vm;
        public SelectDeviceView(YoutubeItem youtube, Category category) {
            vm = new SoapOperaDetailsViewModel(youtube, category);
            InitializeComponent();
        }

        async void Button_Clicked(object sender, EventArgs e) {
            await PopupNavigation.Instance.PopAsync(true);
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e) {
            // Disabling the control while the close is awaited keeps a second tap from closing and
            // opening again.
            webvideocast.IsEnabled = false;
            await PopupNavigation.Instance.PopAsync(true);
            // Runs only after the popup has been removed.
            vm.OpenCommand.Execute(null);
            webvideocast.IsEnabled = true;

        }

    }
}
