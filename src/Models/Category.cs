namespace SydaBex.Models
{
    /// <summary>
    /// A novela of the catalogue. MediaLink says where its episodes are ("0" YouTube, "3"
    /// Dailymotion, "6" Drive) and PlayList which list holds them.
    /// </summary>
    public class Category
    {
        public string Name { get; set; }
        public string Photo { get; set; }
        public string IconParental { get; set; }
        public string IconEmissora { get; set; }
        public string MediaLink { get; set; }
        public string PlayList { get; set; }
    }
}
