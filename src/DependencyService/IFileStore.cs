namespace SydaBex.DependencyService
{
    /// <summary>
    /// Where the platform keeps the app's files.
    /// </summary>
    public interface IFileStore
    {
        string GetFilePath(string fileName);
    }
}
