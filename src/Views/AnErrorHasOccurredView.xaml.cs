/*
 * Code-behind for an error page whose layout is compiled from XAML; the constructor only loads
 * that layout.
 */
using Xamarin.Forms.Xaml;

namespace SydaBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnErrorHasOccurredView : Xamarin.Forms.ContentPage
    {
        public AnErrorHasOccurredView()
        {
            InitializeComponent();
        }
    }
}
