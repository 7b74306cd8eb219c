namespace SydaBex.Models
{
    /// <summary>
    /// An episode that was watched, saved by SoapOperaDetailsViewModel.Watch in a table of its
    /// own.
    /// </summary>
    public class History : YoutubeItem
    {
    }
}
