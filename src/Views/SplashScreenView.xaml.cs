using Xamarin.Forms.Xaml;

namespace SydaBex.Views
{
    /// <summary>
    /// The first page; its SplashScreenViewModel moves on to HomeView.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashScreenView : Xamarin.Forms.ContentPage
    {
        public SplashScreenView()
        {
            InitializeComponent();
        }
    }
}
