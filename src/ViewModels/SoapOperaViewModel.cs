/*
 * Loads a list of soap opera categories from DataService once, keeps an unfiltered copy, and
 * exposes a sorted, optionally filtered Movies collection that the Filter property drives. Tapping
 * a category runs GoToNovelaDetails. After a connection check, it reads the category's MediaLink
 * code and fetches episodes from a YouTube playlist, from the Dailymotion playlist API, or from
 * DataService's "GoogleDrive" source. A matching Load*Novelas method maps the episodes to
 * YoutubeItem, and the view model then opens SoapOperaView modally. The mapping methods read the
 * shared category and MediaLink fields that GoToNovelaDetails assigns, so they depend on being
 * called after that assignment. Failures end in an alert, and exceptions from the load are
 * reported to App Center Crashes.
 */
using MvvmHelpers;
using MvvmHelpers.Commands;
using Acr.UserDialogs;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System;
using System.Linq;
using Xamarin.Forms;
using SydaBex.Views;
using SydaBex.Services;
using YoutubeExplode;
using SydaBex.Service;
using SydaBex.Models;
using System.Web;
using YoutubeExplode.Playlists;
using YoutubeExplode.Common;
using YoutubeExplode.Videos.Streams;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using System.Collections;

namespace SydaBex.ViewModels
{
    /// <summary>
    /// View model for the soap opera list page; InitializeAsync has to run before Movies and the
    /// search list hold anything.
    /// </summary>
    public class SoapOperaViewModel : BaseViewModel, INotifyPropertyChanged
    {
		/// <summary>
		/// Injected service used both for the category list in LoadNovelas and for the Google Drive
		/// episode list.
		/// </summary>
		DataService dataService;
		/// <summary>
		/// Used for the connectivity check and the Dailymotion playlist requests.
		/// </summary>
		public ApiService apiService;
		public MvvmHelpers.Commands.Command<Category> GoToNovela { get; set; }
		protected string APIUrl = "https://api.dailymotion.com";
		public SoapOperaViewModel(DataService dataService)
		{

			Message = "";
			apiService = new ApiService();


			// Each execution goes through GoToNovelaDetails, whose IsClick guard drops taps made
			// while a load is running.
			GoToNovela = new MvvmHelpers.Commands.Command<Category>(async (Category category) => await GoToNovelaDetails(category));
			// Starts true so the first tap passes the guard in GoToNovelaDetails.
			IsClick = true;
			this.dataService = dataService;
			Movies = new ObservableRangeCollection<Category>();
			// Master list that Search filters and sorts; LoadNovelas fills it, and Search never
			// modifies it.
			items = new List<Category>();

		}

		string _message;

		/// <summary>
		/// Search replaces this collection as a whole instead of editing it, so the setter must
		/// raise change notification for the bound list to refresh.
		/// </summary>
		public ObservableRangeCollection<Category> Movies { get { return _movies; } set { SetProperty(ref _movies, value); } }
		/// <summary>
		/// Set at the end of InitializeAsync so that later calls return without reloading.
		/// </summary>
		bool _alreadyInitialized;

		public string Message { get { return _message; } set { SetProperty(ref _message, value); } }

        /// <summary>
        /// Copied from the tapped category; used as the YouTube playlist id, the Dailymotion
        /// playlist id in the URL, or the DataService key, depending on MediaLink.
        /// </summary>
        public string PlayList { get; set; }
        /// <summary>
        /// Copied from the tapped category and stamped onto every YoutubeItem built by the mapping
        /// methods.
        /// </summary>
        public string MediaLink { get; set; }

        ObservableRangeCollection<Category> _movies;
        bool _IsLoading;
        bool _Click;

        public bool IsLoading
        {
            get => _IsLoading;

            set
            {
                SetProperty(ref _IsLoading, value);
            }
        }
        public bool IsClick
        {
            get => _Click;

            set
            {
                SetProperty(ref _Click, value);
            }
        }
        /// <summary>
        /// Debounces taps: while a load is running, IsClick is false, so a further tap returns
        /// without loading again. Every path, success or failure, sets IsClick back to true when
        /// the load ends.
        /// </summary>
        public async Task GoToNovelaDetails(Category category)
        {
            if (!IsClick)
            {
                return;
            }
            IsClick = false;
            // The loading dialog opens before the try block; each branch below closes it with
            // HideLoading before navigating or alerting.
            UserDialogs.Instance.Loading("Estamos carregando a sua novela, aguarda um momentinho :)", null, null, true, MaskType.Black);
            try
            {
                PlayList = category.PlayList;
                MediaLink = category.MediaLink;
                this.category = category;
                // Page counter for the Dailymotion requests; it is incremented inline inside the
                // format arguments of each later request.
                var page = 1;
                // Connectivity is checked before any source is contacted; when offline, the else
                // branch alerts without fetching anything.
                if ((await apiService.CheckConnection()).IsSuccess)
                {
                        // Code "0": the YouTube path, which resolves the playlist through
                        // GetPlayList and maps it with LoadYoutubeNovelas.
                        if (category.MediaLink == "0")
                        {
                            UserDialogs.Instance.Loading("Estamos carregando a sua novela, aguarda um momentinho :)", null, null, true, MaskType.Black);
                            var listvideos = await GetPlayList();
                            var clipvideos = await LoadYoutubeNovelas(listvideos);
                            await Task.Delay(500);
                            // ShowLoading followed at once by HideLoading leaves no dialog open
                            // before the page is pushed or the alert is shown.
                            UserDialogs.Instance.ShowLoading("Aguarde um instante", MaskType.Black);
                            UserDialogs.Instance.HideLoading();
                            if (clipvideos.Count > 0 && clipvideos != null)
                            {
                                await Application.Current.MainPage.Navigation.PushModalAsync(new SoapOperaView(category, clipvideos));
                                return;
                                }
                            else
                            {
                                UserDialogs.Instance.ShowLoading("Essa novela está indisponível!", MaskType.Black);
                                UserDialogs.Instance.HideLoading();
                                await Application.Current.MainPage.DisplayAlert("Erro!", "Não está disponível no momento, tente daqui a 10 minutos. :(", "OK");
                                return;
                            }
                    }
                    // Code "3": Dailymotion. Pages of 100 are requested, and a next page is
                    // requested only when the previous one returned exactly 100, with at most four
                    // pages (400 videos). For example, a 250-video playlist gives page 1 = 100,
                    // page 2 = 100, page 3 = 50, then stops with 250 videos.
                    if (category.MediaLink == "3")
                    {
                        var videodailymotion = new List<VideoInfo>();

                        UserDialogs.Instance.Loading("Estamos carregando a sua novela, aguarda um momentinho :)", null, null, true, MaskType.Black);
                        var listdailymotionvideos = await apiService.SearchAsync(string.Format
                            ("https://api.dailymotion.com/playlist/{0}/videos?fields=duration,id%2Cowner.created_time%2Cowner.username%2Ctitle%2Curl&page={1}&limit=100", PlayList,page));

                        foreach (var item in listdailymotionvideos)
                        {
                            videodailymotion.Add(item);
                        }
                        if (listdailymotionvideos.Count == 100)
                        {
                           
                                // page=page+1 runs before formatting, so this request asks for
                                // page 2; the later ones ask for pages 3 and 4.
                                var listdailymotionvideos2 = await apiService.SearchAsync(string.Format
                                  ("https://api.dailymotion.com/playlist/{0}/videos?fields=duration,id%2Cowner.created_time%2Cowner.username%2Ctitle%2Curl&page={1}&limit=100", PlayList, page=page+1));

                                if (listdailymotionvideos2.Count > 0 && listdailymotionvideos2 != null)
                                {
                                    foreach (var item in listdailymotionvideos2)
                                    {
                                        videodailymotion.Add(item);
                                    }
                                }
                                if (listdailymotionvideos2.Count == 100)
                                {

                                    var listdailymotionvideos3 = await apiService.SearchAsync(string.Format
                                      ("https://api.dailymotion.com/playlist/{0}/videos?fields=duration,id%2Cowner.created_time%2Cowner.username%2Ctitle%2Curl&page={1}&limit=100", PlayList, page=page+1));

                                    if (listdailymotionvideos3.Count > 0 && listdailymotionvideos3 != null)
                                    {
                                        foreach (var item in listdailymotionvideos3)
                                        {
                                            videodailymotion.Add(item);
                                        }
                                    }
                                    if (listdailymotionvideos3.Count == 100)
                                    {

                                        var listdailymotionvideos4 = await apiService.SearchAsync(string.Format
                                          ("https://api.dailymotion.com/playlist/{0}/videos?fields=duration,id%2Cowner.created_time%2Cowner.username%2Ctitle%2Curl&page={1}&limit=100", PlayList, page=page+1));

                                        if (listdailymotionvideos4.Count > 0 && listdailymotionvideos4 != null)
                                        {
                                            foreach (var item in listdailymotionvideos4)
                                            {
                                                videodailymotion.Add(item);
                                            }
                                        }



                                    }


                                }

                           
                        }
                        // The combined pages are mapped in request order, so episode order follows
                        // the API's page order.
                        var clipvideos = await LoadDailymotionNovelas(videodailymotion);
                        await Task.Delay(500);
                        UserDialogs.Instance.ShowLoading("Aguarde um instante", MaskType.Black);
                        UserDialogs.Instance.HideLoading();
                        if (clipvideos.Count > 0 && clipvideos != null)
                        {
                            await Application.Current.MainPage.Navigation.PushModalAsync(new SoapOperaView(category, clipvideos));
                            return;
                        }
                        else
                        {
                            UserDialogs.Instance.ShowLoading("Essa novela está indisponível!", MaskType.Black);
                            UserDialogs.Instance.HideLoading();
                            await Application.Current.MainPage.DisplayAlert("Erro!", "Não está disponível no momento, tente daqui a 10 minutos. :(", "OK");
                            return;
                        }
                    }
                 
                    // Code "6": episodes come from DataService using PlayList as the key. If
                    // Result is not a List<SoapOpera>, the cast throws and the catch below shows
                    // the error alert.
                    if (category.MediaLink == "6")
                    {
                        
                            UserDialogs.Instance.Loading("Estamos carregando a sua novela, aguarda um momentinho :)", null, null, true, MaskType.Black);
                            List<SoapOpera> soapopera = (List<SoapOpera>)(await dataService.GetAsync<SoapOpera>(PlayList, "GoogleDrive", 100, false)).Result;
                            var clipvideos = await LoadGoogleDriveNovelas(soapopera);
                            await Task.Delay(500);
                            UserDialogs.Instance.ShowLoading("Aguarde um instante", MaskType.Black);
                            UserDialogs.Instance.HideLoading();
                            if (clipvideos.Count > 0 && clipvideos != null)
                            {
                                await Application.Current.MainPage.Navigation.PushModalAsync(new SoapOperaView(category, clipvideos));
                                return;
                            }
                            else
                            {
                                UserDialogs.Instance.ShowLoading("Essa novela está indisponível!", MaskType.Black);
                                UserDialogs.Instance.HideLoading();
                                await Application.Current.MainPage.DisplayAlert("Erro!", "Não está disponível no momento, tente daqui a 10 minutos. :(", "OK");
                                return;
                            }
                        
                    }
                    // Reached only when MediaLink matches none of the handled codes, because every
                    // handled branch returns.
                    UserDialogs.Instance.ShowLoading("Essa novela está indisponível!", MaskType.Black);
                    UserDialogs.Instance.HideLoading();
                    await Application.Current.MainPage.DisplayAlert("Erro!", "Essa novela está indisponível, atualize o app :(", "OK");
                    return;


                }
                else
                {
                    // Offline path: the dialog is closed and the user is told there is no
                    // internet.
                    UserDialogs.Instance.ShowLoading("Essa novela está indisponível!", MaskType.Black);
                    UserDialogs.Instance.HideLoading();
                    await Application.Current.MainPage.DisplayAlert("Erro!", "Acho que você está sem internet :(", "OK");
                }
            }
            catch (Exception ex)
			{
				// Tagged "LoadNovelas", the same tag LoadNovelas uses, so errors from both methods
				// share one category in App Center.
				IDictionary<string, string> eventProperties = new Dictionary<string, string>
							{
								{ "Category", "LoadNovelas" }
							};
				Crashes.TrackError(ex, eventProperties);
                UserDialogs.Instance.ShowLoading("Essa novela está indisponível!", MaskType.Black);
                UserDialogs.Instance.HideLoading();
                await Application.Current.MainPage.DisplayAlert("Erro!", "Essa novela esta com problemas, informe ao administrador nos comentários do Google Play. :(", "OK");
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try, so the command
                // accepts taps again.
                IsClick = true;
            }
           
        }

        string _Filter;
        /// <summary>
        /// Each change of the bound text reruns Search immediately, so Movies follows every
        /// keystroke.
        /// </summary>
        public string Filter
        {
            get => _Filter;
            set
            {
                SetProperty(ref _Filter, value);
                Search(_Filter);
            }
        }

        private void Search(string filter)
        {
            // Matching is case-insensitive: names are lowercased and trimmed, and the filter is
            // lowercased but not trimmed. For example, filter "Amor" matches the name " Amor Real
            // " because "amor real" contains "amor". Matches are sorted by Name.
            if (filter != null && filter.Length > 0)
            {
                Movies = new ObservableRangeCollection<Category>(items.Where(c => c.Name.ToLower().Trim().Contains(filter.ToLower())).OrderBy(c => c.Name));
                if (Movies.Count == 0)
                {
                    // Message is set here when nothing matches; Search never sets it back to
                    // empty.
                    Message = "NENHUMA NOVELA FOI ENCONTRADA";
                }

            }
            else
            {
                // A null or empty filter restores the full list, sorted by Name.
                Movies = new ObservableRangeCollection<Category>(items.OrderBy(p => p.Name));

            }
        }

        List<Category> items;

		/// <summary>
		/// Maps Dailymotion VideoInfo entries to YoutubeItem. The thumbnail URL is built from the
		/// video id, Description is empty, ratings and counts are zero, and UploadDate takes
		/// Uploader. Null entries are skipped, and any exception yields an empty collection, which
		/// GoToNovelaDetails treats as unavailable.
		/// </summary>
		public async Task<ObservableRangeCollection<YoutubeItem>> LoadDailymotionNovelas(List<VideoInfo> playlistVideos)
		{
			var clipvideos = new ObservableRangeCollection<YoutubeItem>();


			try
			{
				
				foreach (VideoInfo item in playlistVideos)
				{
                    if (item != null)
					{
						// Author and ChannelId come from the tapped category's icons, not from the
						// video, so every item shares them.
						var videoitem = new YoutubeItem
						{

                            Author = category.IconParental,
                            Thumbnails = "https://www.dailymotion.com/thumbnail/video/" + item.VideoId,
                            ChannelId = category.IconEmissora,
							Title = item.Title,
							Description = "",
                            MediaLink = MediaLink,
							Id = item.VideoId,
							Duration = item.DurationInMinutes + " Minutos",
							AverageRating = 0.0,
							LikeCount = 0,
							ViewCount = 0,
							DislikeCount = 0,
                            UploadDate = item.Uploader
						};
						clipvideos.Add(videoitem);
					}
					
				}
				return clipvideos;

			}
			catch (System.Exception)
			{
				return new ObservableRangeCollection<YoutubeItem>();
			}
		}
		/// <summary>
		/// Maps SoapOpera records to YoutubeItem: the title is "Capítulo - " plus Chapter, Id holds
		/// LinkVideo, and Duration is always "0 Minutos". Null records are skipped, and an
		/// exception yields an empty collection.
		/// </summary>
		public async Task<ObservableRangeCollection<YoutubeItem>> LoadGoogleDriveNovelas(List<SoapOpera> playlistVideos)
		{
			var clipvideos = new ObservableRangeCollection<YoutubeItem>();


			try
			{

				foreach (SoapOpera item in playlistVideos)
				{
					if (item != null)
					{
						var videoitem = new YoutubeItem
						{

							Author = category.IconParental,
							Thumbnails = item.Image,
							ChannelId = category.IconEmissora,
							Title = "Capítulo - " + item.Chapter,
							Description = item.Description,
							Id = item.LinkVideo,
                            MediaLink = MediaLink,
                            Duration = "0 Minutos",
							AverageRating = 0.0,
							LikeCount = 0,
							ViewCount = 0,
							DislikeCount = 0,
						};
						clipvideos.Add(videoitem);
					}

				}
				return clipvideos;

			}
			catch (System.Exception)
			{
				return new ObservableRangeCollection<YoutubeItem>();
			}
		}
		/// <summary>
		/// Maps YouTube videos to YoutubeItem. First throws when a video has no 320x180 thumbnail;
		/// the catch then discards the whole list and returns it empty.
		/// </summary>
		public async Task<ObservableRangeCollection<YoutubeItem>> LoadYoutubeNovelas(List<YoutubeExplode.Videos.Video> playlistVideos)
		{
			var clipvideos = new ObservableRangeCollection<YoutubeItem>();


			try
			{
				foreach (var item in playlistVideos)
				{
					if (item != null)
					{
						var videoitem = new YoutubeItem
						{
							Author = category.IconParental,
                            Thumbnails = item.Thumbnails.First(t => t.Resolution == new Resolution(320, 180)).Url,
                            ChannelId = category.IconEmissora,
							Title = item.Title,
							Description = item.Description,
							Id = item.Id.Value,
							MediaLink = MediaLink,
                            Duration = item.Duration?.Minutes + " Minutos",
							AverageRating = item.Engagement.AverageRating,
							LikeCount = item.Engagement.LikeCount,
							ViewCount = item.Engagement.ViewCount,
							DislikeCount = item.Engagement.DislikeCount
						};
						clipvideos.Add(videoitem);
					}

				}
				return clipvideos;

			}
			catch (System.Exception)
			{
				return new ObservableRangeCollection<YoutubeItem>();
			}
		}
		/// <summary>
		/// Resolves each playlist entry to a full Video with one request per entry, made one after
		/// another, so the list keeps playlist order. The full Video is needed for the description
		/// and engagement figures.
		/// </summary>
		private async Task<List<YoutubeExplode.Videos.Video>> GetPlayList()
		{
			var youtube = new YoutubeClient();
			var videos = new List<YoutubeExplode.Videos.Video>();
			foreach (var playlistVideo in await youtube.Playlists.GetVideosAsync(PlayList))
				videos.Add(await youtube.Videos.GetAsync(playlistVideo.Id));
			 
			return videos;

		}
		/// <summary>
		/// Runs once per view model instance. It waits 3 s before loading, then 1 s and 2 s after,
		/// for 6 s of fixed delay around LoadNovelas.
		/// </summary>
		public async Task InitializeAsync()
		{
			if (_alreadyInitialized)
			{
				return;
			}
            IsLoading = true;
            await Task.Delay(3000);
			UserDialogs.Instance.Loading("Estamos carregando suas novelas, aguarde um instante", null, null, true, MaskType.Black);
			await LoadNovelas();
			// IsBusy and IsLoading are cleared after LoadNovelas returns, whether it succeeded or
			// handled its own error.
			IsBusy = false;
			IsLoading = false;
            await Task.Delay(1000);
			UserDialogs.Instance.ShowLoading("Aguarde um instante", MaskType.Black);
            UserDialogs.Instance.HideLoading();
            // Set only after the load finishes, so later calls return at the guard above.
            _alreadyInitialized = true;
            await Task.Delay(2000);
        }
        /// <summary>
        /// Fetches the category list through DataService, appends it to Movies, and copies Movies
        /// into items so Search has the master list. On failure it reports the exception, shows
        /// AppSettings.Message, and leaves Movies unchanged.
        /// </summary>
        private async Task LoadNovelas()
        {

            try
            {
                var categorySoapOperas = (List<Category>)(await dataService.GetAsync<Category>("CategorySoapOperas", "Movies", 460, true)).Result;

                Movies.AddRange(categorySoapOperas);
                // items is filled from Movies after AddRange, so it holds whatever Movies contains
                // at this point, in that order.
                foreach (var item in Movies)
                {
                    items.Add(item);
                }
                return;
            }
            catch (Exception ex)
            {
                IDictionary<string, string> eventProperties = new Dictionary<string, string>
							{
								{ "Category", "LoadNovelas" }
							};
                Crashes.TrackError(ex, eventProperties);
                Message = AppSettings.Message;
                // Adding an empty range leaves Movies as it was.
                Movies.AddRange(new List<Category>());
                
            }
        }

		/// <summary>
		/// Set by GoToNovelaDetails before any mapping method runs; the mappers read IconParental
		/// and IconEmissora from it.
		/// </summary>
		Category category;
    }
}
