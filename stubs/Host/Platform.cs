// Stand-in for the phone's platform layer (what Xamarin.Forms' Android project provides): one UI
// loop thread with a SynchronizationContext, Device.PlatformServices (timers, assemblies, named
// sizes, RuntimePlatform "Android"), an animation ticker and the system resources.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SydaBex.Host
{
    /// <summary>
    /// The UI thread: runs posted work one item at a time.
    /// </summary>
    public class UiLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;

        public UiLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsUiThread => Thread.CurrentThread == thread;

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // An exception from posted work is printed and the loop takes the next item,
                    // whereas on Android an unhandled exception on the main thread ends the app.
                    Console.WriteLine($"[crash] unhandled on the UI thread: {ex}");
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public void Post(Action action) => queue.Add(action);

        /// <summary>
        /// Runs the action on the UI thread and waits for it.
        /// </summary>
        public void Invoke(Action action)
        {
            if (IsUiThread)
            {
                action();
                return;
            }
            var done = new TaskCompletionSource<bool>();
            queue.Add(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            done.Task.GetAwaiter().GetResult();
        }
    }

    class PlatformServices : IPlatformServices
    {
        static readonly HttpClient client = new HttpClient();
        readonly UiLoop ui;

        public PlatformServices(UiLoop ui) => this.ui = ui;

        public bool IsInvokeRequired => !ui.IsUiThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Dark here, while Android reports the theme from the system's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Dark;

        public void BeginInvokeOnMainThread(Action action) => ui.Post(action);

        public Ticker CreateTicker() => new UiTicker(ui);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>
        /// Every name gives Color.Default here; on Android a named color is looked up among the
        /// platform's colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Header: return 14;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        /// <summary>
        /// Nothing is measured here: the size is the constraints capped at 100 by 40, where Android
        /// measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => client.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new Store(Path.Combine(Path.GetTempPath(), "SydaBex-store"));

        /// <summary>
        /// Only prints the address; Android starts an activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[browser] {uri}");

        public void QuitApplication() => Console.WriteLine("[app] quit");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            var stopped = false;
            timer = new Timer(_ => ui.Post(() =>
            {
                if (stopped || callback())
                    return;
                stopped = true;
                timer.Dispose();
            }), null, interval, interval);
        }
    }

    /// <summary>
    /// Drives Xamarin.Forms animations at about 60 frames a second.
    /// </summary>
    class UiTicker : Ticker
    {
        readonly UiLoop ui;
        Timer timer;

        public UiTicker(UiLoop ui) => this.ui = ui;

        protected override void EnableTimer() =>
            timer = new Timer(_ => ui.Post(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>
    /// The app's private storage (Xamarin.Forms caches downloaded images there): a folder.
    /// </summary>
    class Store : IIsolatedStorageFile
    {
        readonly string root;

        public Store(string root) => this.root = root;

        string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary, so styles such as Device.Styles.TitleStyle find nothing here,
        /// unlike Android's, which supplies them.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
