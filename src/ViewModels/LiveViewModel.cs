/*
 * Holds the favorite videos read from the app database and opens a modal details page when one is
 * tapped. InitializeAsync loads them once into the existing collection, while UpdateFavorite swaps
 * in a fresh collection on every call and refills it. Both pass the rows through
 * LoadFavoritesDataBase. IsClick limits navigation to one modal push at a time.
 */
using SydaBex.Models;
using SydaBex.Service;
using Rg.Plugins.Popup.Services;
using MvvmHelpers;
using MvvmHelpers.Commands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using SydaBex.Views;
using System.ComponentModel;

namespace SydaBex.ViewModels
{
    public class LiveViewModel : BaseViewModel
    {
        private DataService dataService;
        public ObservableRangeCollection<YoutubeItem> _Favorites;

        bool _alreadyInitialized;

        bool _Click;

        public ObservableRangeCollection<YoutubeItem> Favorites
        {
            get
            {
                return _Favorites;
            }
            // SetProperty notifies only when the reference changes; the explicit call raises
            // Favorites again, so assigning the same instance still notifies.
            set
            { 
                SetProperty(ref _Favorites, value);
                OnPropertyChanged("Favorites");
            }
        }
        public MvvmHelpers.Commands.Command<YoutubeItem> GoToNovela { get; private set; }
        public bool IsClick
        {
            get { return _Click; }
            set { SetProperty(ref _Click, value); }
        }
        public LiveViewModel(DataService dataService)
        {
            this.dataService = dataService;
            Favorites = new ObservableRangeCollection<YoutubeItem>();

            // The tapped item arrives as the command parameter and is handed to GoToNovelaDetails.
            GoToNovela = new MvvmHelpers.Commands.Command<YoutubeItem>(async youtube => GoToNovelaDetails(youtube));

            IsClick = true;
        }

        private bool UpdateList()
        {
            _ = UpdateFavorite();

            return true;
        }
        private async void GoToNovelaDetails(YoutubeItem youtubeItem)
        {
            // A tap that arrives while a push is running is dropped; the push re-enables taps.
            if (!IsClick)
            {
                return;
            }

            IsClick = false;

            // The details page receives a Category that carries only the item's MediaLink.
            var category = new Category
            {
                MediaLink = youtubeItem.MediaLink
            };

            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new SoapOperaDetailsView(youtubeItem, category));
             
             IsClick = true;

        }

        /// <summary>
        /// Loads once per instance; the flag is set only after the load returns, so it marks
        /// completed loads.
        /// </summary>
        public async Task InitializeAsync()
        {
            if (_alreadyInitialized)
                return;
           
            Favorites = new ObservableRangeCollection<YoutubeItem>();
            await LoadFavorites();

            _alreadyInitialized = true;
        }

        /// <summary>
        /// A new empty collection replaces the old one before the read, so bindings see an empty
        /// list until AddRange fills it. Any exception is caught, and a failed read leaves the list
        /// empty.
        /// </summary>
        public async Task UpdateFavorite()
        {
            try
            {
                Favorites = new ObservableRangeCollection<YoutubeItem>();

                var value = await App.Database.GetYoutubeItems();

                if (value.Count > 0 && value != null)
                {
                    var saveFavorites = LoadFavoritesDataBase(value);
                    Favorites.AddRange(saveFavorites);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unlike UpdateFavorite, adds to the current Favorites instance instead of a new one, so
        /// items already present are kept.
        /// </summary>
        private async Task LoadFavorites()
        {
            try
            {
                var value = await App.Database.GetYoutubeItems();

                if (value.Count > 0 && value != null)
                {
                    var saveFavorites = LoadFavoritesDataBase(value);
                    Favorites.AddRange(saveFavorites);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies each non-null entry into a new collection, so [a, null, b] gives [a, b]. On any
        /// exception the partial result is dropped and an empty collection is returned.
        /// </summary>
        public ObservableRangeCollection<YoutubeItem> LoadFavoritesDataBase(List<YoutubeItem> playlistVideos)
        {
            var LiveItemsList = new ObservableRangeCollection<YoutubeItem>();

            try
            {
                foreach (var video in playlistVideos)
                {
                    if (video != null)
                    {
                        LiveItemsList.Add(video);

                    }

                }

                return LiveItemsList;
            }
            catch (Exception)
            {
                
                return new ObservableRangeCollection<YoutubeItem>();
            }

        }


    }
}
