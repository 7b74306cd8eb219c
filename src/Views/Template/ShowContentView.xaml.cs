/*
 * Each time its binding context changes, this view runs the base handling, records a "Shows" App
 * Center analytics event, and then reads a bound AppPage's view model as a ShowViewModel.
 */
using SydaBex.Models;
using SydaBex.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaBex.Views.Template
{
    /// <summary>
    /// Show Conteudo Visualização Grid
    /// </summary>
    public partial class ShowContentView : ContentView
    {
     
        public ShowContentView()
        {
            
            InitializeComponent();

        }

        /// <summary>
        /// The override is async void so it can await the Task-returning helper.
        /// </summary>
        protected async override void OnBindingContextChanged()
        {
            await OnBindingContextChangedAsync();
        }

        async Task OnBindingContextChangedAsync()
        {
            // The base call is made inside the helper, so it still runs on every binding context
            // change.
            base.OnBindingContextChanged();

            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Shows");
            // When the binding context is not an AppPage, the cast yields null and the view model
            // step is skipped.
            var page = BindingContext as AppPage;
            if (page != null)
            {
                var viewModel = page.ViewModel as ShowViewModel;
            }
        }
    }
}
