using SQLite;

namespace SydaBex.Models
{
    /// <summary>
    /// An episode that was watched, saved by SoapOperaDetailsViewModel.Watch.
    /// </summary>
    public class History
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Author { get; set; }
        public string Thumbnails { get; set; }
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string MediaLink { get; set; }
        public string Duration { get; set; }
        public double AverageRating { get; set; }
        public long LikeCount { get; set; }
        public long ViewCount { get; set; }
        public long DislikeCount { get; set; }
    }
}
