/*
 * Holds the viewing history read from the app database, converted to video items, and opens a
 * modal details page for a tapped entry. UpdateHistories replaces Histories with a fresh
 * collection and refills it on every call, while InitializeAsync does the same load once into the
 * current collection. Initialize and InitializeAsync set the same once-only flag, so whichever
 * runs first decides whether the other does anything. IsClick limits navigation to one modal push
 * at a time.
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

namespace SydaBex.ViewModels
{
    using DependencyService = Xamarin.Forms.DependencyService;

    public class ShowViewModel : BaseViewModel
    {

        DataService dataService;
        public ObservableRangeCollection<YoutubeItem> _Histories;

        bool _alreadyInitialized;

        bool _Click;

        public ObservableRangeCollection<Category> Shows { get; private set; }
        public ObservableRangeCollection<YoutubeItem> Histories
        {
            get
            {
                return _Histories;
            }
            set
            {
                // SetProperty notifies only on a new reference; the explicit call raises Histories
                // even when the same instance is assigned.
                SetProperty(ref _Histories, value);
                OnPropertyChanged("Histories");
            }
        }
        public Xamarin.Forms.Command<YoutubeItem> GoToNovela { get; private set; }

        public bool IsClick
        {
            get { return _Click; }
            set { SetProperty(ref _Click, value); }
        }
        public ShowViewModel(DataService dataService)
        {
            this.dataService = dataService;
            Histories = new ObservableRangeCollection<YoutubeItem>();


            // Uses the Xamarin.Forms Command type and passes the tapped item to GoToNovelaDetails.
            GoToNovela = new Xamarin.Forms.Command<YoutubeItem>(async youtube => GoToNovelaDetails(youtube));

            IsClick = true;
        }


        /// <summary>
        /// Each call replaces dataService with the instance from DependencyService and returns it.
        /// </summary>
        public DataService DataService()
        {
            return dataService = DependencyService.Get<DataService>();
        }

        /// <summary>
        /// Only sets the shared flag, so once it has run, InitializeAsync returns without loading
        /// histories.
        /// </summary>
        public void Initialize()
        {
            if (_alreadyInitialized)
                return;

         

            _alreadyInitialized = true;
        }


        private async void GoToNovelaDetails(YoutubeItem youtubeItem)
        {

            // A tap during a push is dropped; taps are re-enabled once the push completes.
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
        /// Loads once per instance; the flag is set after the load completes.
        /// </summary>
        public async Task InitializeAsync()
        {
            if (_alreadyInitialized)
                return;

            Histories = new ObservableRangeCollection<YoutubeItem>();
            await LoadHistories();

            _alreadyInitialized = true;
        }

        /// <summary>
        /// Resets Histories to an empty collection, then reads and converts the stored entries.
        /// There is no catch here, so a database failure reaches the caller and leaves Histories
        /// empty.
        /// </summary>
        public async Task UpdateHistories()
        {
            Histories = new ObservableRangeCollection<YoutubeItem>();

            var value = await App.Database.GetHistories();

            if (value.Count > 0 && value != null)
            {
                var savedHistories = LoadHistoriesDataBase(value);
                Histories.AddRange(savedHistories);
            }
        }

        /// <summary>
        /// Appends to the current Histories instance instead of replacing it, so earlier entries
        /// stay.
        /// </summary>
        private async Task LoadHistories()
        {
            var value = await App.Database.GetHistories();

            if (value.Count > 0 && value != null)
            {
                var savedHistories = LoadHistoriesDataBase(value);
                Histories.AddRange(savedHistories);
            }
        }

        /// <summary>
        /// Converts each non-null History into a YoutubeItem, copying author, thumbnails, channel,
        /// title, description, link, id and duration, and setting the rating and the three counts
        /// to 0. For example, three histories with one null yield two items. Any exception discards
        /// the partial result and returns an empty collection.
        /// </summary>
        public ObservableRangeCollection<YoutubeItem> LoadHistoriesDataBase(List<History> playlistVideos)
        {
            var historyItems = new ObservableRangeCollection<YoutubeItem>();

            try
            {
                foreach (var video in playlistVideos)
                {
                    if (video != null)
                    {
                        var youtubeItem = new YoutubeItem
                        {
                            Author = video.Author,
                            Thumbnails = video.Thumbnails,
                            ChannelId = video.ChannelId,
                            Title = video.Title,
                            Description = video.Description,
                            MediaLink = video.MediaLink,
                            Id = video.Id,
                            Duration = video.Duration,
                            AverageRating = 0,
                            LikeCount = 0,
                            ViewCount = 0,
                            DislikeCount = 0
                        };

                        historyItems.Add(youtubeItem);
                    }

                }

                return historyItems;
            }
            catch (Exception)
            {
                
                return new ObservableRangeCollection<YoutubeItem>();
            }

        }


    }
}
