namespace SydaBex.Models
{
    /// <summary>
    /// An item of the summaries tab.
    /// </summary>
    public class Extra
    {
    }
}
