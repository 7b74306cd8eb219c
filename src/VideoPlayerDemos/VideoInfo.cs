/*
 * Pairs a display name with a video source; ToString returns the name, so controls that show items
 * as text display it.
 */
namespace VideoPlayerDemos
{
    using SydaBex.Controls.FormsVideoLibrary;
    public class VideoInfo
    {
        public string DisplayName { get; set; }

        public VideoSource VideoSource { get; set; }

        public override string ToString() => DisplayName;
    }
}
