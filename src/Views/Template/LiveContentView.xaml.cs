/*
 * Reacts to each binding-context change by running the base handling, sending a "Live" analytics
 * event and reading the bound page's view model as a LiveViewModel.
 */
using SydaBex.Models;
using SydaBex.ViewModels;
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaBex.Views.Template
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveContentView : ContentView
    {

        public LiveContentView()
        {
          
            InitializeComponent();
        }


        /// <summary>
        /// The async void override exists so it can await the Task-returning method.
        /// </summary>
        protected override async void OnBindingContextChanged()
        {
            await OnBindingContextChangedAsync();
        }


        async Task OnBindingContextChangedAsync()
        {


            base.OnBindingContextChanged();

             Analytics.TrackEvent("Live");
            // This is null for a non-AppPage context, which skips the view-model read.
            var itemBindingContext = BindingContext as AppPage;
            if (itemBindingContext != null)
            {
                var vm = itemBindingContext.ViewModel as LiveViewModel;
            }
        }
    }
}
