using Newtonsoft.Json.Linq;
using SydaBex.Models;
using SydaBex.Services;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SydaBex.Service
{
    /// <summary>
    /// Connectivity and Dailymotion's API.
    /// </summary>
    public class ApiService
    {
        /// <summary>
        /// The client for Dailymotion; the platform may hand in its own.
        /// </summary>
        public static HttpClient Client { get; set; } = new HttpClient();

        public Task<Response> CheckConnection()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return Task.FromResult(new Response { IsSuccess = false, Message = "Sem conexão com a internet." });
            }
            return Task.FromResult(new Response { IsSuccess = true });
        }

        /// <summary>
        /// Reads one page of a Dailymotion video list (fields duration, id, owner.username, title).
        /// </summary>
        public async Task<List<VideoInfo>> SearchAsync(string url)
        {
            var page = JObject.Parse(await Client.GetStringAsync(url));
            return page["list"].Select(video => new VideoInfo
            {
                VideoId = (string)video["id"],
                Title = (string)video["title"],
                DurationInMinutes = ((int?)video["duration"] ?? 0) / 60,
                Uploader = (string)video["owner.username"]
            }).ToList();
        }

        /// <summary>
        /// The video's MP4 addresses from Dailymotion's player metadata, best quality first.
        /// </summary>
        public async Task<VideoInfo> GetDownloadUrlsAsync(string id)
        {
            var metadata = JObject.Parse(await Client.GetStringAsync("https://www.dailymotion.com/player/metadata/video/" + id));
            return new VideoInfo
            {
                VideoId = id,
                Title = (string)metadata["title"],
                DownloadUrls = ((JObject)metadata["qualities"]).Properties()
                    .Where(quality => int.TryParse(quality.Name, out _))
                    .OrderByDescending(quality => int.Parse(quality.Name))
                    .SelectMany(quality => quality.Value)
                    .Where(source => (string)source["type"] == "video/mp4")
                    .Select(source => new DownloadUrl { Url = (string)source["url"] })
                    .ToList()
            };
        }
    }
}
