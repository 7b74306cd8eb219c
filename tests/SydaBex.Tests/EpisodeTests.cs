/*
 * Walks the shared phone from a novela's episode list into an episode's details page and the pages
 * reached from it: the Drive video player, favourites and the history tab. Each test starts on
 * HomeView through the fixture. A test acts with taps and commands, then waits on the output that
 * follows a mark, or reads view models and the database on the UI thread through OnUi.
 */
using System.Linq;
using SydaBex.Models;
using SydaBex.ViewModels;
using SydaBex.Views;
using Xamarin.Forms;
using Xunit;

namespace SydaBex.Tests
{
    [Collection("phone")]
    public class EpisodeTests
    {
        readonly PhoneFixture phone;

        public EpisodeTests(PhoneFixture phone)
        {
            this.phone = phone;
            phone.Home();
        }

        [Fact]
        public void EpisodeListReversesOpensDetailsAndShowsAnAd()
        {
            var shown = phone.OpenNovela("rio-das-flores");
            Assert.Contains("[ads] interstitial ad", shown);

            var mark = phone.Mark;
            // Tapping the filter reverses the list, so Capítulo - 3 is printed above Capítulo - 1,
            // and the icon changes to filter_selected.
            phone.Run("tap filter", "screen");
            var reversed = phone.Since(mark);
            Assert.Contains("CachedImage [filter_selected]", reversed);
            Assert.True(reversed.IndexOf("Label \"Capítulo - 3\"") < reversed.IndexOf("Label \"Capítulo - 1\""));

            mark = phone.Mark;
            // The flag is reset in finally before the wait, so other tests keep the interstitial
            // ad. This test relies on the ad being chosen while the tap runs.
            AppSettings.IsUnityAds = true;
            try
            {
                phone.Run("tap " + PhoneFixture.Chapter1);
            }
            finally
            {
                AppSettings.IsUnityAds = false;
            }
            shown = phone.WaitFor(mark, "== SoapOperaDetailsView ==");
            Assert.Contains("[ads] Unity ad", shown);

            mark = phone.Mark;
            phone.Run("back");
            Assert.Contains("== SoapOperaView ==", phone.Since(mark));
        }

        [Fact]
        public void DetailsShowTheEpisodeAndTheHeaderFollowsTheScroll()
        {
            var shown = phone.OpenEpisode("rio-das-flores", PhoneFixture.Chapter1);
            Assert.Contains("Label #Title \"Capítulo - 1\"", shown);
            Assert.Contains("Label \"Rio das Flores, capítulo 1.\"", shown);
            Assert.Contains("Image #BackdropPathImg [" + PhoneFixture.Chapter1 + "]", shown);

            var header = phone.OnUi(() =>
            {
                // The details page's Grid must hold exactly one ScrollView. SetScrolledPosition
                // sets the position and raises Scrolled, so the page's scroll handler runs as it
                // would for a real scroll.
                var details = (SoapOperaDetailsView)phone.Phone.Top;
                ((Grid)details.Content).Children.OfType<ScrollView>().Single().SetScrolledPosition(0, 100);
                return details.FindByName<Image>("BackdropPathImg").TranslationY;
            });
            // A scroll of 100 must move the backdrop image by 60. The third argument compares the
            // values to three decimals.
            Assert.Equal(60, header, 3);
        }
    
        [Fact]
        public void WatchSavesHistoryThenOpensThePlayerForItsCode()
        {
            phone.OpenEpisode("mar-de-estrelas", PhoneFixture.Dailymotion1);
            var mark = phone.Mark;
            phone.Run("tap BackdropPath");
            phone.WaitFor(mark, "[dailymotion] the native player plays x7mare001");
            // GetHistories is started on the UI thread and its Task is awaited here through
            // Result. The saved title joins the novela's name and the chapter label with " - ".
            var histories = phone.OnUi(() => App.Database.GetHistories()).Result;
            Assert.Contains(histories, h => h.Id == "x7mare001" && h.Title == "Mar de Estrelas - Capítulo 1");

            mark = phone.Mark;
            // A YouTube item needs no page: the view model is built with MediaLink "0" and its
            // command runs directly on the UI thread.
            phone.Phone.OnUi(() => new SoapOperaDetailsViewModel(new YoutubeItem { Id = "yt0001", MediaLink = "0" }, new Category { MediaLink = "0" }).WatchCommand.Execute(null));
            phone.WaitFor(mark, "[youtube] the native player plays yt0001");

            phone.Home();
            phone.OpenEpisode("rio-das-flores", PhoneFixture.Chapter1);
            mark = phone.Mark;
            phone.Run("tap BackdropPath");
            var shown = phone.WaitFor(mark, "== DrivePlayerView ==");
            Assert.Contains("[video] loads https://drive.example/rio-das-flores/capitulo1.mp4", shown);
        }

        [Fact]
        public void DrivePlayerControlsTimeEndAndLeaving()
        {
            phone.OpenEpisode("rio-das-flores", PhoneFixture.Chapter1);
            var mark = phone.Mark;
            phone.Run("tap BackdropPath");
            var shown = phone.WaitFor(mark, "== DrivePlayerView ==");
            // Entering the Drive player turns full screen on and the orientation to landscape.
            // Leaving it later must undo both.
            Assert.Contains("[fullscreen] on", shown);
            Assert.Contains("[orientation] landscape", shown);
            var player = phone.OnUi(() => phone.Phone.Top.FindByName<Controls.FormsVideoLibrary.VideoPlayer>("videoPlayer"));

            phone.WaitForScreen(mark, "#loadingSpinner stopped");
            mark = phone.Mark;
            // The first tap on the video shows the controls, and the second pauses. While paused,
            // the button shows play2.png.
            phone.Run("tap videoPlayer", "tap playPause");
            phone.WaitForScreen(mark, "Image #playPause [play2.png]");
            Assert.Equal(Controls.FormsVideoLibrary.VideoStatus.Paused, phone.OnUi(() => player.Status));

            var before = phone.OnUi(() => player.Position);
            // Two steps forward and one back leave a net gain of one step, so a step must be 10 s.
            phone.Run("tap forward", "tap forward", "tap rewind");
            Assert.Equal(before + System.TimeSpan.FromSeconds(10), phone.OnUi(() => player.Position));
            // The label shows minutes:seconds of the position against a 1:30 length. Seconds are
            // not padded, so a position of 10 s reads 0:10/1:30.
            phone.WaitForScreen(phone.Mark, $"Label #timePosition \"0:{phone.OnUi(() => player.Position).Seconds}/1:30\"");

            mark = phone.Mark;
            phone.Run("tap playPause");
            phone.WaitForScreen(mark, "Image #playPause [pause.png]");

            // At the end the button offers to play again, and play starts the video over.
            mark = phone.Mark;
            // Nine steps of 10 s cover the whole 90 s from any position, so the video reaches its
            // end.
            phone.Run("tap forward", "tap forward", "tap forward", "tap forward", "tap forward", "tap forward", "tap forward", "tap forward", "tap forward");
            phone.WaitForScreen(mark, "Image #playPause [play2.png]");
            phone.Run("tap playPause");
            // Playing at the end loads the address again, and the position falls back under 5 s.
            phone.WaitFor(mark, "[video] loads https://drive.example/rio-das-flores/capitulo1.mp4");
            Assert.True(phone.OnUi(() => player.Position) < System.TimeSpan.FromSeconds(5));

            // The controls hide themselves after 5 s.
            mark = phone.Mark;
            // Waiting 5.5 s passes the 5 s after which the controls hide.
            phone.Run("wait 5.5", "screen");
            Assert.DoesNotContain("#mediaControls", phone.Since(mark));

            mark = phone.Mark;
            // Back asks a question first. Não keeps the player open, and Sim leaves it.
            phone.Run("back", "answer Não", "wait 0.3", "screen");
            Assert.Contains("== DrivePlayerView ==", phone.Since(mark));
            phone.Run("back", "answer Sim");
            shown = phone.WaitFor(mark, "== SoapOperaDetailsView ==");
            Assert.Contains("[fullscreen] off", shown);
            Assert.Contains("[orientation] portrait", shown);

            mark = phone.Mark;
            phone.Run("tap BackdropPath");
            phone.WaitForScreen(mark, "#loadingSpinner stopped");
            mark = phone.Mark;
            phone.Run("tap videoPlayer", "tap back");
            shown = phone.WaitFor(mark, "[fullscreen] off");
            // The output up to the first "[fullscreen] off" is split into lines, and the last page
            // header among them must be the details page. This means the on-screen back button had
            // already left the player when full screen went off.
            Assert.EndsWith("== SoapOperaDetailsView ==", shown.Substring(0, shown.IndexOf("[fullscreen] off")).Trim().Split('\n').Last(l => l.StartsWith("==")));
        }

        [Fact]
        public void FavouriteTogglesAndTheFavouritesTabListsIt()
        {
            phone.OpenEpisode("rio-das-flores", PhoneFixture.Chapter1);
            var mark = phone.Mark;
            phone.Run("tap favorite");
            phone.WaitFor(mark, "[alert] Sucesso! | Adicionado com sucesso | OK");
            phone.Run("answer OK");
            phone.WaitForScreen(mark, "Image #favorite [ic_favorite2]");

            phone.Home();
            var home = phone.OnUi(() => (HomeView)phone.Phone.App.MainPage);
            phone.WaitWhileHomeLoads();
            // The reload is run by hand after the home has loaded, so the favourites tab lists the
            // new favourite.
            phone.OnUi(() => home.VM.Reload.ExecuteAsync()).Wait();
            mark = phone.Mark;
            phone.Run("tap menu_heart", "screen");
            Assert.Contains("Label \"Capítulo - 1\"", phone.Since(mark));
            phone.Run("tap " + PhoneFixture.Chapter1);
            phone.WaitFor(mark, "== SoapOperaDetailsView ==");

            // Toggled twice, the favourite is gone.
            mark = phone.Mark;
            phone.Run("wait 0.3", "tap favorite");
            phone.WaitFor(mark, "[alert] Sucesso! | Removido com sucesso | OK");
            phone.Run("answer OK");
            phone.WaitForScreen(mark, "Image #favorite [ic_no_favorite]");
            // The favourite is looked up by the video's address, and after the second toggle the
            // lookup must give null.
            Assert.Null(phone.OnUi(() => App.Database.CheckExistentYoutubeItem("https://drive.example/rio-das-flores/capitulo1.mp4")).Result);
            phone.Run("tap menu_novela");
        }

        [Fact]
        public void HistoryListsWatchedEpisodesAndReloadsEveryThirdAppearance()
        {
            var home = phone.OnUi(() => (HomeView)phone.Phone.App.MainPage);
            var history = phone.OnUi(() => (ShowViewModel)home.VM.Pages[2].ViewModel);
            // Pushing and popping an empty modal page makes HomeView appear again. The pause and
            // the wait let any reload it starts finish.
            void Appear()
            {
                phone.Phone.OnUi(() =>
                {
                    phone.Phone.PushModalAsync(new ContentPage());
                    phone.Phone.PopModalAsync();
                });
                System.Threading.Thread.Sleep(300);
                phone.WaitWhileHomeLoads();
            }

            // Find where the count stands: appear until a reload replaces the list.
            var list = phone.OnUi(() => history.Histories);
            // A reload replaces the Histories list, so a new reference marks one. At most three
            // appearances are needed to reach it, and after that the count starts from zero.
            for (var i = 0; i < 3 && ReferenceEquals(list, phone.OnUi(() => history.Histories)); i++)
                Appear();
            Assert.NotSame(list, phone.OnUi(() => history.Histories));

            phone.OnUi(() => App.Database.SaveHistories(new History { Id = "h-seen", Title = "Visto", MediaLink = "6", Thumbnails = "visto.jpg" })).Wait();
            // Two appearances after the reload leave the old list in place. The third one reloads
            // it, and the saved history appears.
            Appear();
            Appear();
            Assert.DoesNotContain(phone.OnUi(() => history.Histories), h => h.Id == "h-seen");
            Appear();
            Assert.Contains(phone.OnUi(() => history.Histories), h => h.Id == "h-seen");

            var mark = phone.Mark;
            phone.Run("tap menu_history", "screen");
            Assert.Contains("Label \"Visto\"", phone.Since(mark));
            phone.Run("tap visto.jpg");
            phone.WaitFor(mark, "== SoapOperaDetailsView ==");
            phone.Run("tap menu_novela");
        }
    }
}
