/*
 * Backs a page that lists a category's YouTube videos. It copies the given videos into a bindable
 * collection titled with the category name. Tapping a video opens a modal details page, and a
 * second command flips the list order. IsClick keeps a second details page from opening while one
 * is being pushed. Icon alternates between two image names to show which order is current.
 */
using MvvmHelpers;
using MvvmHelpers.Commands;
using SydaBex.Models;
using SydaBex.Views;
using System.Linq;

namespace SydaBex.ViewModels
{
    public class WatchSoapOperaViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as "filter", matching the list in its original order; OrderList compares against
        /// this exact string.
        /// </summary>
        private string _Icon = "filter";
        public WatchSoapOperaViewModel(Category category, ObservableRangeCollection<YoutubeItem> video)
        {
            Category = category;
            Title = category.Name;
            YoutubeItems = new ObservableRangeCollection<YoutubeItem>();

            GoToNovela = new Command<YoutubeItem>((youtube) => GoToNovelaDetails(youtube));
            GoToOrderList = new Command(OrderList);

            // Starts true so the first tap can open a details page.
            IsClick = true;
            YoutubeItems.AddRange(video);
        }

        void OrderList()
        {
            // Example: the first call sets "filter_selected" and reverses A,B,C to C,B,A; a second
            // call restores "filter" and A,B,C.
            if (Icon.Equals("filter"))
            {
                Icon = "filter_selected";
            }
            else
            {
                Icon = "filter";
            }
            // Reverse is lazy, but it still refers to the old collection, so the AddRange below
            // reads the old items after the property is replaced.
            var userList = YoutubeItems.Reverse();
            // A new collection, not an in-place reorder, makes the setter raise PropertyChanged
            // for YoutubeItems so the bound list reloads.
            YoutubeItems = new ObservableRangeCollection<YoutubeItem>();
            YoutubeItems.AddRange(userList);
        }

        #region Métodos

        /// <summary>
        /// IsClick is false while a details page is being pushed. A tap arriving then is dropped;
        /// the flag is set back to true once the push completes.
        /// </summary>
        async void GoToNovelaDetails(YoutubeItem youtubeItem)
        {

                if (!IsClick)
                {
                    return;

                }
                IsClick = false;
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new SoapOperaDetailsView(youtubeItem, Category));
                IsClick = true;
        }

        #endregion

        #region Propriedades

        private ObservableRangeCollection<YoutubeItem> _youtubeItems;
        private bool _Click;
        /// <summary>
        /// Kept so it can be handed on to each details page.
        /// </summary>
        Category Category;

        public ObservableRangeCollection<YoutubeItem> YoutubeItems
        {
            get => _youtubeItems;
            set => SetProperty(ref _youtubeItems, value);
        }

        public bool IsClick
        {
            get => _Click;
            set => SetProperty(ref _Click, value);
        }
        public string Icon
        {
            get => _Icon;
            set => SetProperty(ref _Icon, value);
        }
        #endregion

        #region Comandos

        public Command<YoutubeItem> GoToNovela { get; private set; }
        public Command GoToOrderList { get; private set; }
        public Command BackCommand { get; private set; }

        #endregion
    }
}
