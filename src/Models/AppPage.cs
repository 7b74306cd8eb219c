/*
 * Describes HomeView's tabs. AppPageType chooses the tab's view in AppPageDataTemplateSelector,
 * and ViewModel stays untyped so each tab can carry its own.
 */
namespace SydaBex.Models
{
    public enum AppPageType
    {
        SoapOpera,
        Lives,
        Shows,
        Extras
    }

    /// <summary>
    /// One tab of HomeView.
    /// </summary>
    public class AppPage
    {
        public string Name { get; set; }
        public string Icon { get; set; }
        public AppPageType Type { get; set; }
        public object ViewModel { get; set; }
    }
}
