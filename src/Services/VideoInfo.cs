/*
 * Holds a Dailymotion video's details and the MP4 addresses found for it.
 */
using System.Collections.Generic;

namespace SydaBex.Services
{
    /// <summary>
    /// A Dailymotion video as ApiService reads it.
    /// </summary>
    public class VideoInfo
    {
        public string VideoId { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Whole minutes: the API's seconds divided by 60 with integer division, so 119 seconds
        /// gives 1.
        /// </summary>
        public int DurationInMinutes { get; set; }
        public string Uploader { get; set; }
        /// <summary>
        /// Starts as an empty list, so results from SearchAsync, which never sets it, have no
        /// addresses rather than null.
        /// </summary>
        public List<DownloadUrl> DownloadUrls { get; set; } = new List<DownloadUrl>();
    }

    public class DownloadUrl
    {
        public string Url { get; set; }
    }
}
