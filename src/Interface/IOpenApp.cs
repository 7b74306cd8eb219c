namespace SydaBex.Interface
{
    /// <summary>
    /// Hands a video to an outside casting app (WebVideoCast).
    /// </summary>
    public interface IOpenApp
    {
        void LaunchApp(string url, string thumbnail, string title);
    }
}
