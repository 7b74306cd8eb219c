/*
 * End-to-end xUnit tests that drive the app through a shared PhoneFixture, covering downloads,
 * Chromecast and smart-TV casting, sharing and closing, loss of connection, push notifications,
 * storage arithmetic and a failing YouTube load. Most tests take `phone.Mark` before acting, send
 * scripted commands through `Run`, and then read only the output printed after that mark with
 * `WaitFor`, `WaitForScreen` or `Since`. Some tests call view models or `App` helpers directly on
 * the UI thread through `OnUi` instead. The constructor returns the phone to the home screen, so
 * each test starts from there whatever the previous test left open.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using SydaBex.Models;
using SydaBex.ViewModels;
using SydaBex.Views;
using Xunit;

namespace SydaBex.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection do not run in parallel, so only one test at a time drives
    /// the shared phone and its output.
    /// </summary>
    [Collection("phone")]
    public class ServicesTests
    {
        readonly PhoneFixture phone;

        public ServicesTests(PhoneFixture phone)
        {
            this.phone = phone;
            // xUnit builds a new instance of this class for every test, so this reset runs before
            // each one.
            phone.Home();
        }

        [Fact]
        public void DownloadAsksThenFetchesTheDailymotionFile()
        {
            phone.OpenEpisode("mar-de-estrelas", PhoneFixture.Dailymotion1);
            // Taking the mark before tapping keeps alerts printed by earlier tests from satisfying
            // the waits below.
            var mark = phone.Mark;
            phone.Run("tap download");
            phone.WaitFor(mark, "[alert] Atenção! | Você realmente quer baixar esse vídeo? | Sim/Não");
            phone.Run("answer Sim");
            var shown = phone.WaitFor(mark, "[download] COMPLETED");
            Assert.Contains("/media/x7mare001-720.mp4", shown);
            // The fetched file must also exist on disk, in the folder named by the SYDABEX_DATA
            // environment variable.
            Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("SYDABEX_DATA"), "x7mare001-720.mp4")));
            phone.WaitFor(mark, "[alert] Sucesso! | Seu vídeo está sendo baixado");
            phone.Run("answer OK");
        }

        [Fact]
        public void DownloadOfADriveVideoIsUnavailableAndNaoDoesNothing()
        {
            phone.OpenEpisode("rio-das-flores", PhoneFixture.Chapter1);
            var mark = phone.Mark;
            // Declining the question and pausing, then finding no "[loading]" line, shows that
            // "Não" starts nothing.
            phone.Run("tap download", "answer Não", "wait 0.3");
            Assert.DoesNotContain("[loading]", phone.Since(mark));
            phone.Run("wait 0.5", "tap download", "answer Sim");
            // Accepting on a Drive-hosted episode ends in an error alert instead of a download.
            phone.WaitFor(mark, "[alert] Erro! | Indisponível para esse vídeo | OK");
            phone.Run("wait 0.3");
            // The success alert must not follow the error alert.
            Assert.DoesNotContain("Seu vídeo está sendo baixado", phone.Since(mark));
        }

        [Fact]
        public void AYoutubeEpisodeThatCantBeReachedHereIsNeitherCastNorDownloaded()
        {
            // As a favourite saved while YouTube could be reached opens it.
            phone.Phone.OnUi(() => phone.Phone.PushModalAsync(new SoapOperaDetailsView(new YoutubeItem { Id = "coracao0001", Title = "Coração de Ouro - Capítulo 1", MediaLink = "0" }, new Category { MediaLink = "0" })));
            // The mark is taken after the modal is pushed, so only output from the two actions
            // below is checked.
            var mark = phone.Mark;
            phone.Run("tap smarttv", "tap webvideocast");
            phone.WaitFor(mark, "[alert] Atenção! | Ocorreu um erro ao transmitir, tente novamente mais tarde. | OK");
            phone.Run("answer OK");

            phone.Run("tap download", "answer Sim");
            // The download failure is reported as a crash line with category DownloadVideo, and
            // the test then checks that nothing unhandled escaped.
            phone.WaitFor(mark, "[crash] Category=DownloadVideo HttpRequestException");
            phone.Run("wait 0.3");
            Assert.DoesNotContain("Seu vídeo está sendo baixado", phone.Since(mark));
            Assert.DoesNotContain("unhandled", phone.Since(mark));
        }

        [Fact]
        public void StartAndAbortTheHeldDownload()
        {
            var viewModel = phone.OnUi(() => new SoapOperaDetailsViewModel(new YoutubeItem { Id = "x7mare002" }, new Category { MediaLink = "3" }));
            // The download file is built straight from the fixture server address and bypasses the
            // download button and its alert.
            viewModel.File = CrossDownloadManager.Current.CreateDownloadFile(phone.Phone.Server.Address + "media/x7mare002-720.mp4");
            viewModel.StartDownloading(true);
            viewModel.AbortDownloading();
            // Aborting right after starting leaves the file CANCELED and no longer counted as
            // downloading.
            Assert.Equal(DownloadFileStatus.CANCELED, viewModel.File.Status);
            Assert.False(viewModel.IsDownloading(viewModel.File));
        }

        [Fact]
        public void ChromecastNoneThenListedAndCast()
        {
            phone.OpenEpisode("mar-de-estrelas", PhoneFixture.Dailymotion1);
            var mark = phone.Mark;
            // With no receivers configured, tapping chrome shows the "not found" alert.
            Environment.SetEnvironmentVariable("GOOGLECAST_RECEIVERS", null);
            phone.Run("tap chrome");
            phone.WaitFor(mark, "[alert] Não encontrado! | Que pena, não há CHROMECAST conectado na sua internet. | OK");

            Environment.SetEnvironmentVariable("GOOGLECAST_RECEIVERS", "Sala,Quarto");
            // The finally block clears the variable again so that tests run later in the
            // collection see no receivers.
            try
            {
                mark = phone.Mark;
                phone.Run("wait 0.3", "tap chrome");
                phone.WaitForScreen(mark, "Label \"Quarto\"");
                phone.Run("tap Quarto");
                var shown = phone.WaitFor(mark, "[cast] Quarto loads");
                // The cast load carries the episode's served media URL and its full title.
                Assert.Contains($"[cast] Quarto loads {phone.Phone.Server.Address}media/x7mare001-720.mp4 \"Mar de Estrelas - Capítulo 1\"", shown);

                mark = phone.Mark;
                phone.Run("wait 0.7", "tap chrome");
                phone.WaitForScreen(mark, "Label \"Sala\"");
                mark = phone.Mark;
                // Tapping X closes the receiver list, and the fresh screen dump must no longer
                // show "Sala".
                phone.Run("tap X", "wait 0.8", "screen");
                Assert.DoesNotContain("Label \"Sala\"", phone.Since(mark));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GOOGLECAST_RECEIVERS", null);
            }
        }

        [Fact]
        public void SmartTvLaunchesWebVideoCastAndXCloses()
        {
            phone.OpenEpisode("mar-de-estrelas", PhoneFixture.Dailymotion1);
            var mark = phone.Mark;
            phone.Run("tap smarttv");
            // Tapping smarttv first opens the device list, and X must lead back to the details
            // view.
            phone.WaitFor(mark, "== SelectDeviceView ==");
            phone.Run("tap X");
            phone.WaitFor(mark, "== SoapOperaDetailsView ==");

            mark = phone.Mark;
            phone.Run("tap smarttv", "tap webvideocast");
            phone.WaitFor(mark, "[alert] Atenção! | Se você não tiver o WebVideoCast instalado");
            phone.Run("answer OK");
            // WebVideoCast is opened with the media URL, the episode id and the title, separated
            // by " | ".
            phone.WaitFor(mark, $"[webvideocast] opens {phone.Phone.Server.Address}media/x7mare001-720.mp4 | {PhoneFixture.Dailymotion1} | Mar de Estrelas - Capítulo 1");
        }

        [Fact]
        public void ShareTheAppAndBackAsksBeforeClosing()
        {
            var mark = phone.Mark;
            phone.Run("tap title_share");
            // The share line is read with `Since` right after the tap, with no wait.
            Assert.Contains("[share] Compartilhe o APP com os seus amigos | Olha esse app de novelas que incrível!", phone.Since(mark));

            // Answering "Não" to the back prompt keeps the app open, and a second back answered
            // "Sim" closes it.
            phone.Run("back", "answer Não", "wait 0.3");
            Assert.False(phone.Phone.Closed);
            phone.Run("back", "answer Sim");
            phone.WaitFor(mark, "[app] closed");
            Assert.True(phone.Phone.Closed);
        }

        [Fact]
        public void LostConnectionShowsNoInternetUntilItReturns()
        {
            var mark = phone.Mark;
            phone.Run("network off");
            // The no-internet screen is expected right after the command, with its label on the
            // next indented line of the dump.
            Assert.Contains("== NoInternetView ==\n  Label \"Acho que você está sem internet :(\"", phone.Since(mark));
            phone.Run("network on");
            Assert.Contains("== HomeView ==", phone.Since(mark));
            phone.WaitForNewHome(mark);
        }

        [Fact]
        public void PushNotificationBodyReachesTheReceivedHandler()
        {
            var mark = phone.Mark;
            phone.Run("notify Novo capítulo de Rio das Flores");
            phone.WaitFor(mark, "body Novo capítulo de Rio das Flores");
        }

        [Fact]
        public void StorageInfoAndByteConversions()
        {
            phone.Phone.OnUi(() =>
            {
                Assert.Equal(1000, App.GetSizeOfJumpOnSystem());
                // With the 1000 step, 3,000,000,000 bytes divided by 1000 three times gives 3.0.
                Assert.Equal(3.0, App.ConvertBytesToGB(3_000_000_000));
                // 1,500,000 divided by 1000 twice gives the expected 1.5.
                Assert.Equal(1.5, App.ConvertBytesToAny(1_500_000, 2, 2));
                // Used fraction: (2,000,000,000 − 500,000,000) / 2,000,000,000 = 0.75, a fraction
                // rather than a number out of 100.
                Assert.Equal(0.75, new App.StorageInfo { TotalSpace = 2_000_000_000, AvailableSpace = 500_000_000 }.UsedProcentage);
            });
        }

        [Fact]
        public async Task YoutubePlaylistFailsHereWithoutTakingTheAppDown()
        {
            var mark = phone.Mark;
            var viewModel = phone.OnUi(() => new YoutubeViewModel());
            // Creating the view model starts a load by itself, and that load's failure shows up as
            // a LoadYoutube crash line.
            phone.WaitFor(mark, "[crash] Category=LoadYoutube HttpRequestException");
            // Calling `Load` directly lets the HttpRequestException reach the caller, and no items
            // are added.
            await Assert.ThrowsAsync<HttpRequestException>(() => viewModel.Load());
            Assert.Empty(viewModel.YoutubeItems);

            mark = phone.Mark;
            phone.Run("tap menu_resume", "screen");
            // The resume tab then lists zero items instead of crashing.
            Assert.Contains("CollectionView (0 items)", phone.Since(mark));
        }
    }
}
