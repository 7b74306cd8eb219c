/*
 * Backs a detail page for one video. It copies a YoutubeItem's fields into bindable properties,
 * resolves a playable URL according to the category's MediaLink code, and uses that URL to watch,
 * download, cast to a Chromecast receiver or hand off to an external app. CastUrl is the shared
 * state: Init, OpenApp and Download each write it, and StartCasting sends whatever it holds at
 * that moment, so one of them has to run before casting. The constructor builds the commands and
 * starts receiver discovery and the favorite check without waiting for either. Favorites and watch
 * history go through App.Database. Failures are sent to App Center Crashes and shown to the user
 * as Portuguese dialogs.
 */
using System;
using MvvmHelpers;
using Acr.UserDialogs;
using System.Threading.Tasks;
using Xamarin.Forms;
using MvvmHelpers.Commands;
using GoogleCast;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using SydaBex.Service;
using SydaBex.Models;
using System.Linq;
using System.Collections.Generic;
using YoutubeExplode;
using YoutubeExplode.Channels;
using YoutubeExplode.Playlists;
using YoutubeExplode.Videos;
using YoutubeExplode.Videos.Streams;
using YoutubeExplode.Search;
using YoutubeExplode.Common;
using SydaBex.Interface;
using GoogleCast.Channels;
using GoogleCast.Models.Media;
using GoogleCast.Models;
using Xamarin.Forms.Internals;
using Plugin.DownloadManager.Abstractions;
using Plugin.DownloadManager;
using System.IO;
using SydaBex.Views;
using Rg.Plugins.Popup.Services;
using Command = MvvmHelpers.Commands.Command;

namespace SydaBex.ViewModels
{
    public class SoapOperaDetailsViewModel : BaseViewModel
    {
        public ApiService apiService;
        /// <summary>
        /// Backing field for IconFavorite. ExistFavorite sets it to one of two icon resource names:
        /// "ic_favorite2" when the item is stored and "ic_no_favorite" when it is not.
        /// </summary>
        private string _IconFavorite;
        /// <summary>
        /// Target of StartDownloading and AbortDownloading. DownloadFile does not use this field;
        /// it creates and tracks its own local file object.
        /// </summary>
        public IDownloadFile File;
        /// <summary>
        /// The item passed to the constructor. Favorites and history are stored and looked up from
        /// this object, while the copied properties below serve the bindings.
        /// </summary>
        private YoutubeItem youtubeItem;
        private DataService dataService;
        public string Author { get; set; }
        public string Title { get; set; }
        public string ChannelId { get; set; }
        public string Description { get; set; }
        public string Thumbnails { get; set; }
        public string Id { get; set; }
        public string Duration { get; set; }
        public long ViewCount { get; set; }
        public long LikeCount { get; set; }
        public long DislikeCount { get; set; }
        public string UploadDate { get; set; }
        public double AverageRating { get; set; }
        /// <summary>
        /// Comes from the category, not from the video. It is a code string that chooses the source
        /// in every switch below: "0" reads a YouTube stream manifest, "3" asks apiService for
        /// download URLs, and "6" uses Id itself as the URL.
        /// </summary>
        public string MediaLink { get; set; }
        public string IconFavorite
        {
            get { return _IconFavorite; }
            set
            {
                SetProperty(ref _IconFavorite, value);
            }
        }

        /// <summary>
        /// Stays null until InitCast's discovery finishes, and is then replaced by a fresh
        /// collection rather than filled in place.
        /// </summary>
        public ObservableRangeCollection<IReceiver> CastDevices { get; set; }
        public IReceiver SelectedCastDevice { get; set; }

        public Command WatchCommand { get; private set; }
        public Command DownloadCommand { get; private set; }
        public Command FavoriteCommand { get; private set; }
        public Command OpenCommand { get; private set; }
        /// <summary>
        /// Receives the receiver chosen in the view as its parameter and passes it to StartCasting.
        /// </summary>
        public MvvmHelpers.Commands.Command<IReceiver> StartCastCommand { get; set; }

        /// <summary>
        /// Written by Init, OpenApp and Download, and read by StartCasting and LaunchApp. It keeps
        /// its previous value whenever a branch leaves it untouched.
        /// </summary>
        public string CastUrl { get; set; }
        /// <summary>
        /// Backing field for MenuInvisible. It starts as true.
        /// </summary>
        public Boolean menuInvisible = true;
        /// <summary>
        /// The constructor copies the video's fields, then starts InitCast and CheckFavorite
        /// without awaiting them. It can therefore return before receiver discovery or the database
        /// lookup has finished.
        /// </summary>
        public SoapOperaDetailsViewModel(YoutubeItem video, Category category)
        {
            dataService = new DataService();
            IconFavorite = "ic_no_favorite";
            apiService = new ApiService();

            youtubeItem = video;
            MediaLink = category.MediaLink;
            Author = video.Author;
            Thumbnails = video.Thumbnails;
            ChannelId = video.ChannelId;
            Title = video.Title;
            Description = video.Description;
            Id = video.Id;
            Duration = video.Duration;
            AverageRating = video.AverageRating;
            LikeCount = video.LikeCount;
            ViewCount = video.ViewCount;
            DislikeCount = video.DislikeCount;
            // The returned Task is discarded, so discovery keeps running after construction and
            // nothing here observes its failure.
            InitCast();
            OpenCommand = new Command(() =>
            {
                OpenApp();
            });

            FavoriteCommand = new Command(async () =>
            {
                await Favorite();
            });

            WatchCommand = new Command(async () =>
            {
                await Watch();
            });

            DownloadCommand = new Command(async () =>
            {
                await Download();
            });

            StartCastCommand = new MvvmHelpers.Commands.Command<IReceiver>(async (IReceiver receiver) =>
            {
                await StartCasting(receiver);
            });
            CrossDownloadManager.Current.CollectionChanged += (sender, e) =>
            {
            };
            // CheckFavorite is async void, so IconFavorite changes whenever the database lookup
            // answers, after the constructor has already returned.
            CheckFavorite();
        }

        /// <summary>
        /// Runs from OpenCommand as async void. It resolves CastUrl the same way Init does, warns
        /// that the external player is needed, and then passes the URL, thumbnail and title to the
        /// platform's IOpenApp service.
        /// </summary>
        private async void OpenApp()
        {
            try
            {
                // The whole lookup and the external launch run inside the main-thread callback, so
                // the alert and LaunchApp come only after the URL has been resolved. It is awaited,
                // so a failed lookup reaches the catch below.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    switch (MediaLink)
                    {
                        case "0":
                            var youtube = new YoutubeClient();
                            StreamManifest streamManifest = await youtube.Videos.Streams.GetManifestAsync(Id);
                            // The first stream is preferred, and the second is used only when the
                            // first has no Url. If the manifest has too few streams, the indexing
                            // throws and the exception reaches the catch below.
                            if (streamManifest.Streams[0].Url != null)
                            {
                                CastUrl = streamManifest.Streams[0].Url;
                            }
                            else
                            {
                                CastUrl = streamManifest.Streams[1].Url;
                            }

                            break;
                        case "3":
                            var videoInfoDaily = await apiService.GetDownloadUrlsAsync(Id);

                            // When the list is empty, FirstOrDefault yields null and reading Url
                            // throws. When the first entry's Url is null, CastUrl keeps its
                            // earlier value and that value is what gets launched.
                            var UrlDailyMotion = videoInfoDaily.DownloadUrls.FirstOrDefault().Url;
                            if (UrlDailyMotion != null)
                            {
                                CastUrl = UrlDailyMotion;
                            }
                            break;
                        case "6":
                            CastUrl = Id;

                            break;
                        // Any other code leaves CastUrl unchanged, possibly null, and the alert
                        // and launch still follow.
                        default:

                            break;
                    }


                    await Application.Current.MainPage.DisplayAlert("Atenção!", "Se você não tiver o WebVideoCast instalado, primeiro vai precisar baixa-lo para poder transmitir os vídeos.", "OK");
                    Xamarin.Forms.DependencyService.Get<IOpenApp>().LaunchApp(CastUrl, Thumbnails, Title);

                });
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>
                    {
                        { "SoapOperaDetailsViewModel.cs", "OpenApp" }
                    };
                Crashes.TrackError(ex, properties);
                await Application.Current.MainPage.DisplayAlert("Atenção!", "Ocorreu um erro ao transmitir, tente novamente mais tarde.", "OK");
            }
        }



        /// <summary>
        /// Builds the collection only after FindReceiversAsync completes. If discovery finds no
        /// receivers, the result is an empty collection, not null.
        /// </summary>
        async Task InitCast()
        {
            IEnumerable<IReceiver> receivers = await new DeviceLocator().FindReceiversAsync();

            CastDevices = new ObservableRangeCollection<IReceiver>();
            foreach (var receiver in receivers) CastDevices.Add(receiver);
        }
        /// <summary>
        /// Overwrites the field created in the constructor with the DependencyService instance and
        /// returns it. The method has the same name as its return type.
        /// </summary>
        public DataService DataService()
        {
            return dataService = Xamarin.Forms.DependencyService.Get<DataService>();

        }

        /// <summary>
        /// Adapter that lets the constructor start the asynchronous check as fire-and-forget.
        /// </summary>
        private async void CheckFavorite()
        {
            await ExistFavorite();
        }

        //Method for insert new favorite or delete created

        public async Task<Boolean> ExistFavorite()
        {
            if (await App.Database.CheckExistentYoutubeItem(youtubeItem.Id) != null)
            {
                IconFavorite = "ic_favorite2";
                return true;
            }
            else
            {
                IconFavorite = "ic_no_favorite";
                return false;
            }
        }
        /// <summary>
        /// Toggles the favorite. The first check decides between delete and save, and the last call
        /// reads the database again so the icon reflects the new state. Any failure, including one
        /// in the alerts, shows the error dialog.
        /// </summary>
        public async Task Favorite()
        {
            try
            {
                if (await ExistFavorite())
                {
                    await App.Database.DeleteYoutubeItem(youtubeItem);

                    await Application.Current.MainPage.DisplayAlert("Sucesso!", "Removido com sucesso", "OK");
                }
                else
                {
                    await App.Database.SaveYoutubeItem(youtubeItem);
                    await Application.Current.MainPage.DisplayAlert("Sucesso!", "Adicionado com sucesso", "OK");
                }
                await ExistFavorite();
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>
                {
                    { "Category", "Favorite" }
                };
                Crashes.TrackError(ex, properties);
                await Application.Current.MainPage.DisplayAlert("Erro!", "Não foi possível atualizar os favoritos, tente novamente mais tarde. :(", "OK");
            }
        }

        public async Task Download()
        {
            // Nothing happens unless the user answers "Sim". The loader, analytics event and
            // success alert are all inside this branch.
            var download = await Application.Current.MainPage.DisplayAlert("Atenção!", "Você realmente quer baixar esse vídeo?", "Sim", "Não");
            if (download)
            {
                // Set once a download has been started; only then is the user told it is on its way.
                var started = false;
                try
                {

                    UserDialogs.Instance.Loading("Estamos preparando seu vídeo para download :)", null, null, true, MaskType.Black);

                    switch (MediaLink)
                    {
                        case "0":
                            var youtube = new YoutubeClient();
                            StreamManifest streamManifest = await youtube.Videos.Streams.GetManifestAsync(Id);
                            // Unlike OpenApp and Init, this takes the first stream with no
                            // fallback to the second one.
                            CastUrl = streamManifest.Streams[0].Url;
                            // DownloadFile is async void, so this call returns at its first await.
                            // started becomes true before the download is created, and errors
                            // inside DownloadFile never reach this catch.
                            DownloadFile(CastUrl);
                            started = true;
                            break;
                        case "3":
                            var videoInfoDaily = await apiService.GetDownloadUrlsAsync(Id);
                            var UrlDailyMotion = videoInfoDaily.DownloadUrls.FirstOrDefault().Url;
                            if (UrlDailyMotion != null)
                            {
                                CastUrl = UrlDailyMotion;
                            }
                            // UrlDailyMotion is passed on even when it is null. The if above only
                            // guards the CastUrl assignment.
                            DownloadFile(UrlDailyMotion);
                            started = true;

                            break;
                        case "6":
                            CastUrl = Id;
                            // Google Drive items cannot be downloaded. started stays false, so no
                            // success alert appears.
                            UserDialogs.Instance.Alert("Indisponível para esse vídeo", "Erro!", "OK");
                            break;
                        default:

                            break;
                    }

                    // The second ShowLoading call replaces this text with a blank at once. The
                    // loader stays up until the HideLoading after the finally block.
                    UserDialogs.Instance.ShowLoading("Já carregamos o vídeo agora estamos baixando no seu celular, espera só mais um pouquinho :)");

                    UserDialogs.Instance.ShowLoading(" ");
                }
                catch (Exception exc)
                {
                    var properties = new Dictionary<string, string>
                {
                    { "Category", "DownloadVideo" }
                };
                    Crashes.TrackError(exc, properties);
                    UserDialogs.Instance.ShowLoading("");
                    UserDialogs.Instance.HideLoading();
                }
                finally
                {
                    // Runs on both the success and the error path, so the event is tracked for
                    // every confirmed download attempt. The success alert depends only on started.
                    Analytics.TrackEvent("VideoDownload");
                    if (started)
                        await Application.Current.MainPage.DisplayAlert("Sucesso!", "Seu vídeo está sendo baixado e ficará disponível para você na galeria :)", "OK");
                }

                // Clears the loader on the normal path. The catch path has already run the same
                // pair of calls.
                UserDialogs.Instance.ShowLoading("");
                UserDialogs.Instance.HideLoading();

            }

        }

        /// <summary>
        /// Task.Yield hands control back to the caller first. Task.Run then creates the download,
        /// starts it, and polls its status on a thread-pool thread with no delay between checks
        /// until IsDownloading reports a finished state.
        /// </summary>
        public async void DownloadFile(string FileName)
        {
            await Task.Yield();
            await Task.Run(() =>
            {
                #region =================== Starting Download ============================
                var downloadManager = CrossDownloadManager.Current;
                var file = downloadManager.CreateDownloadFile(FileName);
                downloadManager.Start(file);
                #endregion

                // isDownloading belongs to this call, so each download is polled until its own
                // file ends.
                Boolean isDownloading = true;
                while (isDownloading)
                {
                    isDownloading = IsDownloading(file);
                }
            });

        }

        #region =================== Starting Downloads ============================
        /// <summary>
        /// Acts on the public File field, not on any file started by DownloadFile.
        /// </summary>
        public void StartDownloading(bool mobileNetworkAllowed)
        {
            CrossDownloadManager.Current.Start(File, mobileNetworkAllowed);
        }
        #endregion

        #region ==================== Stoping Download ==============================
        /// <summary>
        /// Also acts only on the File field.
        /// </summary>
        public void AbortDownloading()
        {
            CrossDownloadManager.Current.Abort(File);
        }
        #endregion

        // Validating 
        public Boolean IsDownloading(IDownloadFile File)
        {
            if (File == null)
                return false;

            switch (File.Status)
            {
                case DownloadFileStatus.INITIALIZED:
                case DownloadFileStatus.PENDING:
                case DownloadFileStatus.RUNNING:
                case DownloadFileStatus.PAUSED:
                    return true;
                case DownloadFileStatus.COMPLETED:
                case DownloadFileStatus.CANCELED:
                case DownloadFileStatus.FAILED:
                    return false;
            }

            throw new ArgumentOutOfRangeException();
        }

        // Saving history
        private async Task Watch()
        {
            var history = new History()
            {
                Author = youtubeItem.Author,
                Thumbnails = youtubeItem.Thumbnails,
                ChannelId = youtubeItem.ChannelId,
                Title = youtubeItem.Title,
                Description = youtubeItem.Description,
                MediaLink = youtubeItem.MediaLink,
                Id = youtubeItem.Id,
                Duration = youtubeItem.Duration,
                AverageRating = 0,
                LikeCount = 0,
                ViewCount = 0,
                DislikeCount = 0
            };
            await App.Database.SaveHistories(history);
            switch (MediaLink)
            {
                case "0":
                    Xamarin.Forms.DependencyService.Get<DependencyService.IOpenYoutubeNaviteView>().Open(Id);
                    break;
                case "3":
                    Xamarin.Forms.DependencyService.Get<DependencyService.IOpenYoutubeNaviteView>().OpenDailymotion(Id);
                    break;
                case "6":
                    // Drive videos play in a popup page that receives the Id, instead of going to
                    // a native player.
                    await PopupNavigation.Instance.PushAsync(new DrivePlayerView(Id));

                    break;
            }
        }
        #region ==================== Start Media notification controls ==============================
        /// <summary>
        /// Connects to the chosen receiver, launches the media application on it, and loads CastUrl
        /// with the title as metadata. The URL must already have been resolved by Init, OpenApp or
        /// Download, otherwise ContentId is whatever CastUrl holds, possibly null.
        /// </summary>
        private async Task StartCasting(IReceiver receiver)
        {
            try
            {
                UserDialogs.Instance.Loading("O vídeo está carregando, aguarda um momentinho :)", null, null, true, MaskType.Black);

                var sender = new Sender();
                await sender.ConnectAsync(receiver);

                var mediaChannel = sender.GetChannel<IMediaChannel>();
                await sender.LaunchAsync(mediaChannel);

                var mediaInformation = new MediaInformation
                {
                    ContentId = CastUrl,
                    Metadata = new GenericMediaMetadata
                    {
                        Title = Title,
                    }
                };

                await mediaChannel.LoadAsync(mediaInformation, true);

                // Each exit path from this method first blanks the loader and then hides it, both
                // on success and in the catch.
                UserDialogs.Instance.ShowLoading("");
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("Aproveite agora os vídeos também na sua tv.", "Sucesso!", "OK");
                Analytics.TrackEvent("ChromecastOK");
            }
            catch (Exception e)
            {
                UserDialogs.Instance.ShowLoading("");
                UserDialogs.Instance.HideLoading();
                var properties = new Dictionary<string, string>
                {
                    { "Chromecast", "StartCasting" }
                };
                Crashes.TrackError(e, properties);
                UserDialogs.Instance.Alert("Ocorreu um erro ao transmitir, tente novamente mais tarde.", "Atenção!", "OK");
            };
        }
        #endregion ==================== End Media notification controls ==============================

        /// <summary>
        /// Resolves CastUrl without starting playback. Code "6" sets the Id as the URL and still
        /// shows the unavailable alert, and any unknown code only shows that alert.
        /// </summary>
        public async Task Init()
        {
            try
            {
                switch (MediaLink)
                {
                    case "0":
                        var youtube = new YoutubeClient();
                        StreamManifest streamManifest = await youtube.Videos.Streams.GetManifestAsync(Id);
                        if (streamManifest.Streams[0].Url != null)
                        {
                            CastUrl = streamManifest.Streams[0].Url;
                        }
                        else
                        {
                            CastUrl = streamManifest.Streams[1].Url;


                        }
                        break;
                    case "3":
                        var videoInfoDaily = await apiService.GetDownloadUrlsAsync(Id);

                        // Unlike OpenApp and Download, a null Url is assigned here as is. An empty
                        // list throws and falls to the catch.
                        CastUrl = videoInfoDaily.DownloadUrls.FirstOrDefault().Url;
                        break;
                    case "6":
                        CastUrl = Id;
                        UserDialogs.Instance.Alert("Indisponível para esse vídeo", "Erro!", "OK");
                        break;
                    default:
                        UserDialogs.Instance.Alert("Indisponível para esse vídeo", "Erro!", "OK");
                        break;
                }
            }
            catch (Exception e)
            {
                // Every failure in URL resolution is reported as a Chromecast problem, both in
                // analytics and in the message the user sees.
                Analytics.TrackEvent("Erro no chromecast");
                var properties = new Dictionary<string, string>
                {
                    { "Category", "ChromecastStartErrorInit"}
                };
                Crashes.TrackError(e, properties);
                UserDialogs.Instance.Alert("Há um problema com o Chromecast, entre em contato com o administrador do aplicativo.", "Erro!", "OK");
            }
        }

        /// <summary>
        /// Raises change notification through SetProperty, unlike the plain auto-properties above,
        /// which only take their values in the constructor.
        /// </summary>
        public bool MenuInvisible
        {
            get { return menuInvisible; }
            set
            {
                SetProperty(ref menuInvisible, value);
            }
        }


    }
}
