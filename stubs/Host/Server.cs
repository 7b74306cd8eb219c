// Stand-in for the servers the app talks to, on 127.0.0.1: the app's media-service API
// (GET /api/<path> answers Data/api/<path>.json) and Dailymotion's API (a playlist's videos
// paged by page and limit from Data/dailymotion/<playlist>.json, each video's player metadata,
// and the video files those name). Anything else, such as YouTube reached through the proxy,
// is refused with 502.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace SydaBex.Host
{
    public class StandInServer
    {
        readonly HttpListener listener = new HttpListener();
        readonly string dataFolder;

        public int Port { get; }

        public string Address => $"http://127.0.0.1:{Port}/";

        public StandInServer(string dataFolder, int port)
        {
            this.dataFolder = dataFolder;
            Port = port != 0 ? port : FreePort();
            listener.Prefixes.Add(Address);
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "server" }.Start();
        }

        static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var (status, type, body) = Route(context.Request);
                response.StatusCode = status;
                response.ContentType = type;
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception ex)
            {
                response.StatusCode = 500;
                var body = Encoding.UTF8.GetBytes(ex.Message);
                response.OutputStream.Write(body, 0, body.Length);
            }
            finally
            {
                response.Close();
            }
        }

        (int, string, byte[]) Route(HttpListenerRequest request)
        {
            var url = request.Url;
            var path = Uri.UnescapeDataString(url.AbsolutePath).Trim('/');
            var local = url.Host == "127.0.0.1" || url.Host == "localhost";
            // Only GET is served; any other method, like a host other than this one, gets 502
            // rather than a real server's answer.
            if (!local || request.HttpMethod != "GET" || path.Contains(".."))
                return Text(502, $"no route to {url.Host} here");

            if (path.StartsWith("api/"))
                return File(Path.Combine(dataFolder, "api", path.Substring(4) + ".json"));

            var parts = path.Split('/');
            if (parts.Length == 3 && parts[0] == "playlist" && parts[2] == "videos")
                return PlaylistPage(parts[1], request.QueryString["page"], request.QueryString["limit"]);

            if (parts.Length == 4 && path.StartsWith("player/metadata/video/"))
                return Metadata(parts[3]);

            // Every media file, including the .m3u8 that the metadata names for auto, comes back
            // as video/mp4 with a one-line text body.
            if (parts.Length == 2 && parts[0] == "media")
                return (200, "video/mp4", Encoding.UTF8.GetBytes($"stand-in video {parts[1]}\n"));

            return Text(404, "not found");
        }

        static (int, string, byte[]) Text(int status, string text) => (status, "text/plain", Encoding.UTF8.GetBytes(text));

        static (int, string, byte[]) Json(JToken json) => (200, "application/json", Encoding.UTF8.GetBytes(json.ToString()));

        static (int, string, byte[]) File(string file) =>
            System.IO.File.Exists(file) ? (200, "application/json", System.IO.File.ReadAllBytes(file)) : Text(404, "not found");

        JArray Playlist(string id)
        {
            var file = Path.Combine(dataFolder, "dailymotion", id + ".json");
            return System.IO.File.Exists(file) ? JArray.Parse(System.IO.File.ReadAllText(file)) : null;
        }

        (int, string, byte[]) PlaylistPage(string id, string pageText, string limitText)
        {
            var videos = Playlist(id);
            if (videos == null)
                return Text(404, "no such playlist");
            var page = int.TryParse(pageText, out var p) && p > 0 ? p : 1;
            var limit = int.TryParse(limitText, out var l) && l > 0 ? Math.Min(l, 100) : 10;
            Console.WriteLine($"[dailymotion] playlist {id} page {page}");
            return Json(new JObject
            {
                ["page"] = page,
                ["limit"] = limit,
                ["total"] = videos.Count,
                ["has_more"] = page * limit < videos.Count,
                ["list"] = new JArray(videos.Skip((page - 1) * limit).Take(limit))
            });
        }

        (int, string, byte[]) Metadata(string videoId)
        {
            var video = Directory.GetFiles(Path.Combine(dataFolder, "dailymotion"), "*.json")
                .SelectMany(file => JArray.Parse(System.IO.File.ReadAllText(file)))
                .FirstOrDefault(v => (string)v["id"] == videoId);
            if (video == null)
                return Text(404, "no such video");
            JArray Source(string type, string name) => new JArray(new JObject { ["type"] = type, ["url"] = $"{Address}media/{name}" });
            // Each video gets the same three qualities and only id and title beside them, whereas
            // Dailymotion's metadata lists the qualities each video has and many more fields.
            return Json(new JObject
            {
                ["id"] = videoId,
                ["title"] = video["title"],
                ["qualities"] = new JObject
                {
                    ["auto"] = Source("application/x-mpegURL", videoId + ".m3u8"),
                    ["380"] = Source("video/mp4", videoId + "-380.mp4"),
                    ["720"] = Source("video/mp4", videoId + "-720.mp4")
                }
            });
        }
    }

    /// <summary>
    /// Sends the app's Dailymotion requests to the stand-in server, as a routed network would.
    /// </summary>
    public class DailymotionRouting : DelegatingHandler
    {
        readonly Uri server;

        public DailymotionRouting(Uri server) : base(new HttpClientHandler()) => this.server = server;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var host = request.RequestUri.Host;
            if (host == "api.dailymotion.com" || host == "www.dailymotion.com")
                request.RequestUri = new Uri(server, request.RequestUri.PathAndQuery);
            return base.SendAsync(request, cancellationToken);
        }
    }
}
