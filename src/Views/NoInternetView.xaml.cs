using Xamarin.Forms.Xaml;

namespace SydaBex.Views
{
    /// <summary>
    /// Shown while the phone has no Internet; App puts HomeView back when it returns.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoInternetView : Xamarin.Forms.ContentPage
    {
        public NoInternetView()
        {
            InitializeComponent();
        }
    }
}
