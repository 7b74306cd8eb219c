/*
 * Code-behind for a XAML-compiled cast page; the constructor only loads its layout.
 */
using Xamarin.Forms.Xaml;

namespace SydaBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CastVideoView : Xamarin.Forms.ContentPage
    {
        public CastVideoView()
        {
            InitializeComponent();

        }
    }
}
