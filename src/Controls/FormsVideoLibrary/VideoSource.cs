/*
 * Describes a video to play. FromUri wraps an address string in a UriVideoSource without checking
 * it.
 */
namespace SydaBex.Controls.FormsVideoLibrary
{
    /// <summary>
    /// What a VideoPlayer plays.
    /// </summary>
    public abstract class VideoSource
    {
        public static VideoSource FromUri(string uri) => new UriVideoSource { Uri = uri };
    }

    public class UriVideoSource : VideoSource
    {
        public string Uri { get; set; }
    }
}
