namespace SydaBex.DependencyService
{
    /// <summary>
    /// Opens the platform's own player for a YouTube or Dailymotion video id.
    /// </summary>
    public interface IOpenYoutubeNaviteView
    {
        void Open(string id);
        void OpenDailymotion(string id);
    }
}
