/*
 * Chooses the view HomeView shows for each AppPage. SoapOpera, Lives and Shows each map to their
 * own content view. Any other type, Extras included, gets a CollectionView bound to the page's
 * ViewModel.Categories.
 */
using SydaBex.Models;
using Xamarin.Forms;

namespace SydaBex.Views.Template
{
    /// <summary>
    /// Picks HomeView's tab view by the page's AppPageType.
    /// </summary>
    public class AppPageDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each template is built once per selector and returned for every matching item, rather
        /// than a new DataTemplate being made on each call.
        /// </summary>
        readonly DataTemplate soapOperaTemplate = new DataTemplate(typeof(SoapOperaContentView));
        readonly DataTemplate livesTemplate = new DataTemplate(typeof(LiveContentView));
        readonly DataTemplate showsTemplate = new DataTemplate(typeof(ShowContentView));
        readonly DataTemplate extrasTemplate = new DataTemplate(() =>
        {
            var extras = new CollectionView();
            // The path is resolved against the AppPage given as binding context. ViewModel is
            // typed object, so a missing Categories only shows up at run time as a failed binding.
            extras.SetBinding(ItemsView.ItemsSourceProperty, "ViewModel.Categories");
            return extras;
        });

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast throws if the item is not an AppPage, and a null item throws as well.
            switch (((AppPage)item).Type)
            {
                case AppPageType.SoapOpera:
                    return soapOperaTemplate;
                case AppPageType.Lives:
                    return livesTemplate;
                case AppPageType.Shows:
                    return showsTemplate;
                default:
                    return extrasTemplate;
            }
        }
    }
}
