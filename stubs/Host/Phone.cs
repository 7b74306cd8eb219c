// Stand-in for the phone: does what Xamarin.Forms' platform project does for the app, and no
// more. It sets up the platform, starts the stand-in server and points the app at it,
// registers the device stand-ins, creates App and shows its pages (main page, modal stack,
// popups), and carries out a person's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using Plugin.DownloadManager;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SydaBex.Controls.FormsVideoLibrary;
using SydaBex.Service;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SydaBex.Host
{
    public class Phone : INavigation
    {
        readonly UiLoop ui = new UiLoop();
        readonly Screen screen = new Screen();
        readonly List<Page> modalStack = new List<Page>();
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly HashSet<CarouselView> carousels = new HashSet<CarouselView>();
        readonly Dictionary<VideoPlayer, Page> players = new Dictionary<VideoPlayer, Page>();
        Page mainPage;

        public App App { get; private set; }

        public StandInServer Server { get; private set; }

        /// <summary>
        /// Set once the app has closed itself.
        /// </summary>
        public bool Closed { get; private set; }

        /// <summary>
        /// The page on top: the last popup, else the last modal page, else the main page.
        /// </summary>
        public Page Top => (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? modalStack.LastOrDefault() ?? mainPage;

        public void Start()
        {
            var dataFolder = Environment.GetEnvironmentVariable("SYDABEX_DATA");
            if (string.IsNullOrEmpty(dataFolder))
                dataFolder = Path.Combine(Path.GetTempPath(), "SydaBex");
            Directory.CreateDirectory(dataFolder);
            FileStore.Folder = dataFolder;
            CrossDownloadManager.Current.PathNameForDownloadedFile = file => Path.Combine(dataFolder, Path.GetFileName(new Uri(file.Url).LocalPath));

            int.TryParse(Environment.GetEnvironmentVariable("SYDABEX_PORT"), out var port);
            Server = new StandInServer(Path.Combine(AppContext.BaseDirectory, "Data"), port);
            HttpClient.DefaultProxy = new WebProxy(Server.Address) { BypassProxyOnLocal = true };
            ApiService.Client = new HttpClient(new DailymotionRouting(new Uri(Server.Address)));
            App.BaseUrl = Server.Address + "api/";
            Console.WriteLine($"[phone] stand-in server at {Server.Address}, data in {dataFolder}");

            ui.Invoke(() =>
            {
                Device.PlatformServices = new PlatformServices(ui);
                Device.SetIdiom(TargetIdiom.Phone);
                Xamarin.Forms.DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                Xamarin.Forms.DependencyService.Register<SydaBex.DependencyService.IFileStore, FileStore>();
                Xamarin.Forms.DependencyService.Register<SydaBex.DependencyService.IOpenYoutubeNaviteView, NativePlayers>();
                Xamarin.Forms.DependencyService.Register<SydaBex.DependencyService.IFullscreenService, Fullscreen>();
                Xamarin.Forms.DependencyService.Register<SydaBex.DependencyService.IOrientation, Orientation>();
                Xamarin.Forms.DependencyService.Register<SydaBex.DependencyService.ICloseApplication, CloseApplication>();
                Xamarin.Forms.DependencyService.Register<SydaBex.Interface.IOpenApp, OpenApp>();
                Xamarin.Forms.DependencyService.Register<SydaBex.Interface.IInterstitialAds, InterstitialAds>();
                Xamarin.Forms.DependencyService.Register<SydaBex.Interface.IUnityAndroidAds, UnityAds>();
                CloseApplication.Closed += () => Closed = true;

                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
                {
                    alerts.Add(alert);
                    var buttons = string.Join("/", new[] { alert.Accept, alert.Cancel }.Where(b => b != null));
                    Console.WriteLine($"[alert] {alert.Title} | {alert.Message} | {buttons}");
                });
                PopupNavigation.Instance.Pushed += (sender, popup) => Show(popup, null);
                PopupNavigation.Instance.Popped += (sender, popup) => Hide(popup);

                App = new App();
                App.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                        SetMainPage(App.MainPage);
                };
                SetMainPage(App.MainPage);
                App.SendStart();
            });
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it.
        /// </summary>
        public void OnUi(Action action) => ui.Invoke(action);

        void SetMainPage(Page page)
        {
            if (page == mainPage)
                return;
            var previous = Top;
            modalStack.Clear();
            mainPage = page;
            Show(page, previous);
        }

        /// <summary>
        /// Puts a page on screen, as a renderer does, and prints it.
        /// </summary>
        void Show(Page page, Page below)
        {
            below?.SendDisappearing();
            page.IsPlatformEnabled = true;
            page.NavigationProxy.Inner = this;
            Attach(page);
            page.SendAppearing();
            // Where a renderer would draw the page, this writes the top page to the console as
            // text.
            Print();
        }

        void Hide(Page page)
        {
            page.SendDisappearing();
            foreach (var player in players.Where(p => p.Value == page).Select(p => p.Key).ToList())
                players.Remove(player);
            Top?.SendAppearing();
            Print();
        }

        void Print() => Console.Write(screen.Print(Top));

        /// <summary>
        /// The renderers' part for the controls that need one: a CarouselView shows its current
        /// item and scrolls on request; a VideoPlayer plays.
        /// </summary>
        void Attach(Page page)
        {
            foreach (var (element, _) in screen.Walk(page))
            {
                if (element is CarouselView carousel && carousels.Add(carousel))
                {
                    // ScrollTo here jumps at once, with no animation, by setting Position and
                    // CurrentItem itself. On a device, the renderer scrolls and those properties
                    // follow.
                    carousel.ScrollToRequested += (sender, e) =>
                    {
                        var items = carousel.ItemsSource.Cast<object>().ToList();
                        var index = e.Item != null ? items.IndexOf(e.Item) : e.Index;
                        carousel.Position = index;
                        carousel.CurrentItem = items[index];
                    };
                    if (carousel.CurrentItem == null && carousel.ItemsSource?.Cast<object>().FirstOrDefault() is object first)
                        carousel.CurrentItem = first;
                }
                if (element is VideoPlayer player && players.TryAdd(player, page))
                    VideoRenderer.Attach(player, () => players.ContainsKey(player));
            }
        }

        // INavigation: the modal stack the app pushes onto.
        public IReadOnlyList<Page> ModalStack => modalStack;

        public IReadOnlyList<Page> NavigationStack => new List<Page> { mainPage };

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        /// <summary>
        /// The animated flag is ignored, and the returned task is already complete. On a device,
        /// the task ends after the page transition.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated)
        {
            var below = modalStack.LastOrDefault() ?? mainPage;
            modalStack.Add(page);
            Show(page, below);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            if (modalStack.Count == 0)
                throw new InvalidOperationException("No modal page to pop.");
            var page = modalStack.Last();
            modalStack.RemoveAt(modalStack.Count - 1);
            Hide(page);
            return Task.FromResult(page);
        }

        public void InsertPageBefore(Page page, Page before) => throw new NotSupportedException();
        public Task<Page> PopAsync() => throw new NotSupportedException();
        public Task<Page> PopAsync(bool animated) => throw new NotSupportedException();
        public Task PopToRootAsync() => throw new NotSupportedException();
        public Task PopToRootAsync(bool animated) => throw new NotSupportedException();
        public Task PushAsync(Page page) => throw new NotSupportedException();
        public Task PushAsync(Page page, bool animated) => throw new NotSupportedException();
        public void RemovePage(Page page) => throw new NotSupportedException();

        /// <summary>
        /// Carries out one command line; false once the phone should stop.
        /// </summary>
        public bool Run(string line)
        {
            line = line.Trim();
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "":
                    break;
                case "tap":
                    ui.Invoke(() => Tap(argument));
                    break;
                case "type":
                    ui.Invoke(() => Type(argument));
                    break;
                case "back":
                    ui.Invoke(Back);
                    break;
                case "answer":
                    ui.Invoke(() => Answer(argument));
                    break;
                case "network":
                    ui.Invoke(() => Connectivity.SetNetworkAccess(argument == "off" ? NetworkAccess.None : NetworkAccess.Internet));
                    break;
                case "notify":
                    ui.Invoke(() => OneSignal.Current.Receive(new OSNotification
                    {
                        payload = new OSNotificationPayload { additionalData = new Dictionary<string, object> { ["body"] = argument } }
                    }));
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(argument, System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                case "screen":
                    ui.Invoke(Print);
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine($"[phone] unknown command: {command} (tap, type, back, answer, network, notify, wait, screen, quit)");
                    break;
            }
            return !Closed;
        }

        void Tap(string target)
        {
            var (element, ancestors) = screen.Find(Top, target);
            if (element == null)
            {
                Console.WriteLine($"[tap] nothing shows \"{target}\"");
                return;
            }
            var chain = new[] { element }.Concat(ancestors.Reverse()).ToList();
            if (chain.OfType<VisualElement>().Any(v => !v.IsEnabled))
            {
                Console.WriteLine($"[tap] \"{target}\" is disabled");
                return;
            }
            foreach (var candidate in chain)
            {
                if (candidate is Button button)
                {
                    button.SendClicked();
                    return;
                }
                if (candidate is ImageButton imageButton)
                {
                    imageButton.SendClicked();
                    return;
                }
                if (candidate is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is var taps && taps.Count > 0)
                {
                    foreach (var tap in taps)
                        tap.SendTapped(view);
                    return;
                }
            }
            Console.WriteLine($"[tap] \"{target}\" does nothing");
        }

        void Type(string argument)
        {
            var entries = screen.Walk(Top).Select(e => e.Element).OfType<Entry>();
            foreach (var entry in entries)
            {
                foreach (var key in new[] { Screen.Name(entry), entry.Placeholder }.Where(k => !string.IsNullOrEmpty(k)))
                {
                    if (argument == key || argument.StartsWith(key + " "))
                    {
                        entry.Text = argument.Substring(key.Length).Trim();
                        return;
                    }
                }
            }
            Console.WriteLine($"[type] no entry for \"{argument}\"");
        }

        void Back()
        {
            var page = Top;
            if (page.SendBackButtonPressed())
                return;
            if (page is PopupPage)
                PopupNavigation.Instance.PopAsync();
            else if (modalStack.Count > 0)
                PopModalAsync();
            else
            {
                // On a device, back on the last page leaves the app. Here it only sets Closed, so
                // Run returns false.
                Console.WriteLine("[app] closed by back");
                Closed = true;
            }
        }

        void Answer(string button)
        {
            var alert = alerts.LastOrDefault(a => a.Accept == button || a.Cancel == button);
            if (alert == null)
            {
                Console.WriteLine($"[answer] no open alert has \"{button}\"");
                return;
            }
            alerts.Remove(alert);
            alert.SetResult(alert.Accept == button);
        }
    }
}
