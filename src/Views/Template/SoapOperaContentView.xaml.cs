/*
 * Code-behind for a XAML view of soap-opera items. Whenever its binding context changes it logs an
 * analytics event and checks for a page whose view model is a SoapOperaViewModel. A tap on an item
 * briefly disables the collection view.
 */
using Microsoft.AppCenter.Analytics;
using SydaBex.Models;
using SydaBex.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaBex.Views.Template
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoapOperaContentView : ContentView
    {
        /// <summary>
        /// The override must return void, so it awaits a Task-returning method that holds the
        /// actual work.
        /// </summary>
        protected override async void OnBindingContextChanged() =>
            await OnBindingContextChangedAsync();

        private async Task OnBindingContextChangedAsync()
        {
            // Base handling runs first, before any analytics or type checks.
            base.OnBindingContextChanged();


            // Sent on every binding-context change, including repeated or null assignments.
            Analytics.TrackEvent("Movie");

            if (BindingContext is AppPage page && page.ViewModel is SoapOperaViewModel viewModel)
            {

            }
        }

        public SoapOperaContentView() =>
            InitializeComponent();

        private void moviescollectionview_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
        }

        private void moviescollectionview_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }


        //para abrir o filme
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Disabling for 700 ms swallows repeat taps: a second tap 200 ms after the first hits
            // a disabled view and is ignored.
            moviescollectionview.IsEnabled = false;
            await Task.Delay(700);
            moviescollectionview.IsEnabled = true;
        }
    }
}
