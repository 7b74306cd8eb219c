// Stand-in for Xam.Plugins.DownloadManager, which no registry here serves: it really downloads
// the address with HttpClient into the folder that PathNameForDownloadedFile names (the
// platform sets it), and prints the outcome.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Plugin.DownloadManager.Abstractions;

namespace Plugin.DownloadManager.Abstractions
{
    public enum DownloadFileStatus
    {
        INITIALIZED,
        PENDING,
        RUNNING,
        PAUSED,
        COMPLETED,
        CANCELED,
        FAILED
    }

    public interface IDownloadFile
    {
        string Url { get; }
        DownloadFileStatus Status { get; }
    }
}

namespace Plugin.DownloadManager
{
    class DownloadFile : IDownloadFile
    {
        public string Url { get; set; }
        public DownloadFileStatus Status { get; set; }
        public CancellationTokenSource Cancel = new CancellationTokenSource();
    }

    public class DownloadManager
    {
        static readonly HttpClient client = new HttpClient();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Where a download is saved.
        /// </summary>
        public Func<IDownloadFile, string> PathNameForDownloadedFile { get; set; } =
            file => Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(file.Url).LocalPath));

        public IDownloadFile CreateDownloadFile(string url) => new DownloadFile { Url = url, Status = DownloadFileStatus.INITIALIZED };

        /// <summary>
        /// mobileNetworkAllowed is ignored here. In Xam.Plugins.DownloadManager it decides whether
        /// the download may use the mobile network.
        /// </summary>
        public void Start(IDownloadFile file, bool mobileNetworkAllowed = true)
        {
            var download = (DownloadFile)file;
            download.Status = DownloadFileStatus.RUNNING;
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, file));
            Task.Run(async () =>
            {
                try
                {
                    var path = PathNameForDownloadedFile(file);
                    using (var response = await client.GetAsync(download.Url, download.Cancel.Token))
                    {
                        response.EnsureSuccessStatusCode();
                        File.WriteAllBytes(path, await response.Content.ReadAsByteArrayAsync());
                    }
                    download.Status = DownloadFileStatus.COMPLETED;
                    Console.WriteLine($"[download] COMPLETED {download.Url} -> {path}");
                }
                catch (Exception ex)
                {
                    download.Status = download.Cancel.IsCancellationRequested ? DownloadFileStatus.CANCELED : DownloadFileStatus.FAILED;
                    Console.WriteLine($"[download] {download.Status} {download.Url}: {ex.Message}");
                }
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, file));
            });
        }

        public void Abort(IDownloadFile file)
        {
            var download = (DownloadFile)file;
            download.Cancel.Cancel();
            download.Status = DownloadFileStatus.CANCELED;
        }
    }

    public static class CrossDownloadManager
    {
        public static DownloadManager Current { get; } = new DownloadManager();
    }
}
