namespace SydaBex.Models
{
    /// <summary>
    /// One episode of a Drive ("6") list.
    /// </summary>
    public class SoapOpera
    {
        public string Chapter { get; set; }
        public string Image { get; set; }
        public string Description { get; set; }
        public string LinkVideo { get; set; }
    }
}
