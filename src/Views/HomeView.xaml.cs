/*
 * Code-behind for a home page that pairs a carousel of pages from HomeViewModels with a row of
 * footer tabs, keeping their highlighted state in step through visual states. Tapping a footer tab
 * scrolls the carousel, and a carousel change re-marks the tabs, so footer child i must stand for
 * VM.Pages[i]. The page also opens a share sheet, asks for confirmation before the back button
 * closes the app, and tells the view model to reload on some later appearances.
 */
using SydaBex.DependencyService;
using SydaBex.Models;
using SydaBex.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaBex.Views
{
    [DesignTimeVisible(true)]
    public partial class HomeView : ContentPage
    {
        /// <summary>
        /// Appearance counter and first-appearance flag that OnAppearing uses to decide when to
        /// reload.
        /// </summary>
        private int update;
        private bool started;

        HomeViewModels vm;
        public HomeViewModels VM
        {
            get { return vm; }
            set
            {
                vm = value;
            }
        }

        public HomeView()
        {
            InitializeComponent();
            // The view model must be set before any carousel event, because the handlers below
            // look up indexes in VM.Pages.
            BindingContext = VM = new HomeViewModels();
            // Marks footer entry 0 as Selected so a tab is highlighted before the carousel reports
            // any change.
            SelectFirstItem();
        }

        private void SelectFirstItem()
        {
            var initialItem = Footer.Children.FirstOrDefault() as StackLayout;
            if (initialItem != null)
            {
                ChangeState(initialItem, "Selected");
            }
        }

        private void CarouselView_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            var currentItem = e.CurrentItem as AppPage;
            if (currentItem != null)
            {
                var index = VM.Pages.IndexOf(currentItem);
                // The carousel page's position in VM.Pages is reused as the footer index, so for
                // example the third page lights the third footer tab.
                var layout = Footer.Children[index] as StackLayout;
                if (layout != null)
                {
                    ChangeState(layout, "Selected");
                }   
            }

            // The tab of the page being left is set back to UnSelected, so only one tab stays
            // highlighted.
            var previousItem = e.PreviousItem as AppPage;
            if (previousItem != null)
            {
                var index = VM.Pages.IndexOf(previousItem);
                var layout = Footer.Children[index] as StackLayout;
                if (layout != null)
                {
                    ChangeState(layout, "UnSelected");
                }
            }
        }

        private void ChangeState(StackLayout stackLayout, string stateName)
        {
            // Expects each footer entry to hold its icon as the first child and its caption as the
            // last, and moves both to the same named state.
            var image = stackLayout.Children.FirstOrDefault() as Image;
            if (image != null)
                VisualStateManager.GoToState(image, stateName);

            var label = stackLayout.Children.LastOrDefault() as Label;
            if (label != null)
                VisualStateManager.GoToState(label, stateName);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var layout = sender as StackLayout;
            if (layout != null)
            {
                var index = Footer.Children.IndexOf(layout);
                // The tapped entry's position in the footer is used as the carousel index.
                CarouselView.ScrollTo(index, position: ScrollToPosition.MakeVisible);
            }
        }

        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // Both share controls stay disabled until the share sheet returns and one more second
            // has passed, so repeated taps cannot open a second request.
            title_share.IsEnabled = false;
            title_share_tablet.IsEnabled = false;
            var request = new ShareTextRequest
            {
                Text = "Olha esse app de novelas que incrível! https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID",
                Title = "Compartilhe o APP com os seus amigos"
            };
            await Share.RequestAsync(request);
            await Task.Delay(1000);
            title_share.IsEnabled = true;
            title_share_tablet.IsEnabled = true;
        }


        #region BACK ANDROID
        protected override bool OnBackButtonPressed()
        {
            // The confirmation runs asynchronously, so the override returns true at once and the
            // default back navigation does not happen while the alert is shown.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var answer = await DisplayAlert("Atenção!", "Você quer mesmo sair do aplicativo?", "Sim", "Não");
                if (answer)
                {
                    base.OnBackButtonPressed();
                    // The app is closed only if a platform implementation of ICloseApplication is
                    // registered; otherwise Get returns null and nothing happens.
                    var closeApplication = Xamarin.Forms.DependencyService.Get<ICloseApplication>();
                    closeApplication?.CloseApp();
                }
            });
            return true;

        }
        #endregion


        protected override void OnAppearing()
        {
            try
            {
                // The first appearance only starts the count. After that, every third appearance
                // reloads: update reaches 2, the reload runs, and the count restarts from 0.
                if (started && update == 2)
                {
                    VM.Reload.Execute(null);
                    update = 0;
                }
                else
                {
                    update++;
                }
                started = true;
            }
            catch (Exception)
            {
                
            }
         
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }
    }
}
