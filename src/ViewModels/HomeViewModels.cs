/*
 * Builds the main menu model: it creates the four section view models, pairs each with a name,
 * icon and page type in Pages, and exposes Submit and Reload commands that refresh their data.
 * Submit runs once from the constructor and loads the soap-opera list, favorites and history in
 * sequence, while Reload refreshes only favorites and history. Both commands read the IssBusy flag
 * in their CanExecute check.
 */
using MvvmHelpers;
using MvvmHelpers.Commands;
using MvvmHelpers.Interfaces;
using SydaBex.Models;
using SydaBex.Service;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;

namespace SydaBex.ViewModels
{
    using DependencyService = Xamarin.Forms.DependencyService;

    public class HomeViewModels : BaseViewModel
    {

        readonly LiveViewModel _liveViewModel;
        readonly SoapOperaViewModel _movieViewModel;
        readonly ShowViewModel _showViewModel;
        readonly ExtraViewModel _extraViewModel;

        DataService dataService;

        ObservableRangeCollection<AppPage> _pages;

        bool _isBusy;

        public IAsyncCommand Submit { get; private set; }
        public IAsyncCommand Reload { get; private set; }

        /// <summary>
        /// Each call replaces dataService with the instance DependencyService returns and hands
        /// that to the caller, so the section view models get the registered service rather than
        /// the one built just before.
        /// </summary>
        public SydaBex.Service.DataService DataService()
        {
            return dataService = DependencyService.Get<SydaBex.Service.DataService>();
        }

    public HomeViewModels()
        {
            dataService = new SydaBex.Service.DataService();

            _liveViewModel = new LiveViewModel(DataService());
            _movieViewModel = new SoapOperaViewModel(DataService());
            _showViewModel = new ShowViewModel(DataService());
            _extraViewModel = new ExtraViewModel(DataService());

            Submit = new AsyncCommand(
                ExecuteSubmitAsync,
                CanExecuteSubmit);

            Reload = new AsyncCommand(
                ExecuteReload,
                CanExecuteSubmit);

            // Starts the first load without awaiting it; the constructor goes on and sets Pages
            // whether or not that load has finished.
            Submit.Execute(null);

            Pages = GetPages();
        }

        public ObservableRangeCollection<AppPage> Pages
        {
            get { return _pages; }
            set { SetProperty(ref _pages, value); }
        }

        /// <summary>
        /// Each entry ties a label and icon to an AppPageType and to the view model that serves
        /// that section, for example the FAVORITOS entry with the live view model.
        /// </summary>
        ObservableRangeCollection<AppPage> GetPages()
        {
            var pages = new ObservableRangeCollection<AppPage>();

            pages.Add(new AppPage
            {
                Name ="NOVELAS",
                Icon = "menu_novela",
                Type = AppPageType.SoapOpera,
                ViewModel = _movieViewModel
            });

            pages.Add(new AppPage
            {
                Name ="FAVORITOS",
                Icon = "menu_heart",
                Type = AppPageType.Lives,
                ViewModel = _liveViewModel
            });

            pages.Add(new AppPage
            {
                Name ="HISTÓRICO",
                Icon = "menu_history",
                Type = AppPageType.Shows,
                ViewModel = _showViewModel
            });

            pages.Add(new AppPage
            {
                Name ="RESUMO",
                Icon = "menu_resume",
                Type = AppPageType.Extras,
                ViewModel = _extraViewModel
            });

            return pages;
        }


        public bool IssBusy
        {
            get { return _isBusy; }
            private set { SetProperty(ref _isBusy, value); }
        }


        /// <summary>
        /// Runs the three loads one after another. The finally block clears IssBusy even when one
        /// throws, and UpdateHistories can throw because it has no catch of its own.
        /// </summary>
        async Task ExecuteSubmitAsync()
        {
            
            try
            {
                IssBusy = true;
                await _movieViewModel.InitializeAsync();
                await _liveViewModel.UpdateFavorite();
                await _showViewModel.UpdateHistories();

            }
            finally
            {
                IssBusy = false;
            }
        }

        /// <summary>
        /// Works like Submit but skips the soap-opera initialization, refreshing only favorites and
        /// history.
        /// </summary>
        async Task ExecuteReload()
        {

            try
            {
                IssBusy = true;
                await _liveViewModel.UpdateFavorite();
                await _showViewModel.UpdateHistories();
            }
            finally
            {
                IssBusy = false;
            }
        }

        /// <summary>
        /// The parameter is ignored; the result depends only on IssBusy.
        /// </summary>
        public bool CanExecuteSubmit(object parameter)
        {
            return !IssBusy;
        }


    }
}
