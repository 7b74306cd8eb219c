/*
 * Fills an observable collection with details of each video in one fixed YouTube playlist, using
 * the YoutubeExplode client. The constructor starts Load. Load calls GetPlayList, which lists the
 * playlist and then fetches each video's full details in turn. Load maps each non-null result into
 * a YoutubeItem and appends it to YoutubeItems. A failure while loading is reported to App Center
 * Crashes with the category LoadYoutube.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using YoutubeExplode;
using YoutubeExplode.Playlists;
using YoutubeExplode.Videos;
using YoutubeExplode.Channels;
using YoutubeExplode.Common;
using SydaBex.Models;
using Microsoft.AppCenter.Crashes;

namespace SydaBex.ViewModels
{
    public class YoutubeViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<YoutubeItem> _youtubeItems;
        public ObservableCollection<YoutubeItem> YoutubeItems
        {
            get => _youtubeItems;
            set
            {
                // The event is raised only when a different collection reference is assigned;
                // assigning the same one is silent.
                if (_youtubeItems != value)
                {
                    _youtubeItems = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(YoutubeItems)));
                }
            }
        }

        public YoutubeViewModel()
        {
            YoutubeItems = new ObservableCollection<YoutubeItem>();
            // The task is not awaited, so items are added after construction returns and appear as
            // they arrive; a failure is reported to App Center.
            Load().ContinueWith(task => Crashes.TrackError(task.Exception.InnerException, new Dictionary<string, string>
            {
                { "Category", "LoadYoutube" }
            }), TaskContinuationOptions.OnlyOnFaulted);

        }

        public async Task Load()
        {
            // GetPlayList returns only after every video has been fetched, so the loop below
            // starts with the complete list.
            var youtubeListClient = await GetPlayList();
            foreach (var item in youtubeListClient)
            {
                if (item != null)
                {
                    // First throws InvalidOperationException if a video has no 320x180 thumbnail;
                    // that faults Load, and items added before it stay in the collection.
                    var youtubeItem = new YoutubeItem
                    {
                        Author = item.Author.ChannelTitle,
                        Thumbnails = item.Thumbnails.First(t => t.Resolution == new Resolution(320, 180)).Url,
                        ChannelId = item.Author.ChannelId,
                        Title = item.Title,
                        Description = item.Description,
                        Id = item.Id.Value
                    };
                    // Each Add raises CollectionChanged, so the bound view updates item by item.
                    YoutubeItems.Add(youtubeItem);
                }
            }
        }

        async Task<List<YoutubeExplode.Videos.Video>> GetPlayList() {

            var youtubeListClient = new YoutubeClient();

            var playlistId = "PL3Hpjpr56ZlovlPejiNeZjzU5L8Oumphi";

            var playlist = new List<YoutubeExplode.Videos.Video>();
            // Requests run one after another: a playlist of 20 videos means 20 GetAsync calls on
            // top of the playlist listing.
            foreach (var playlistVideo in await youtubeListClient.Playlists.GetVideosAsync(playlistId))
                playlist.Add(await youtubeListClient.Videos.GetAsync(playlistVideo.Id));

            return playlist;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The YoutubeItems setter raises PropertyChanged directly instead of calling this helper.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
