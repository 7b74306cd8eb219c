/*
 * Drives the shared phone through the catalogue tab and checks what it prints. The tests cover the
 * served categories, the message shown when the API fails, search, and opening novelas of each
 * media kind along with the alerts their failures give. Each test receives the one PhoneFixture of
 * the "phone" collection, and its constructor first sends the phone back to HomeView. A test takes
 * a mark before it acts and reads the output only from there, so text printed by earlier tests
 * never counts.
 */
using System;
using System.IO;
using System.Linq;
using SydaBex.Models;
using Xunit;

namespace SydaBex.Tests
{
    /// <summary>
    /// Every test class in this collection shares one PhoneFixture, and the fixture's assembly
    /// attribute turns off parallel runs, so only one test uses the phone at a time.
    /// </summary>
    [Collection("phone")]
    public class CatalogueTests
    {
        readonly PhoneFixture phone;

        public CatalogueTests(PhoneFixture phone)
        {
            this.phone = phone;
            phone.Home();
        }

        [Fact]
        public void CatalogueHoldsTheServedCategories()
        {
            // Movies belongs to the app's UI, so it is read through OnUi. The expected order is
            // not alphabetical.
            var names = phone.OnUi(() => phone.Catalogue.Movies.Select(c => c.Name).ToList());
            Assert.Equal(new[] { "Rio das Flores", "Mar de Estrelas", "Coração de Ouro", "Vila Esperança", "Sol Nascente", "Beira-Mar" }, names);
        }

        [Fact]
        public void ApiDownShowsTheSettingsMessage()
        {
            // The served address is kept so that finally restores it even when the wait times out.
            // Turning the network off and on makes the app load again from the changed address.
            var served = App.BaseUrl;
            try
            {
                App.BaseUrl = "http://127.0.0.1:9/api/";
                var mark = phone.Mark;
                phone.Run("network off", "network on");
                phone.WaitForScreen(mark, $"Label \"{AppSettings.Message}\"", 15);
            }
            finally
            {
                App.BaseUrl = served;
                var mark = phone.Mark;
                phone.Run("network off", "network on");
                phone.WaitForNewHome(mark);
            }
        }

        [Fact]
        public void SearchFiltersSortsAndRestores()
        {
            var mark = phone.Mark;
            // Typing mar keeps only names that contain it regardless of case. Beira-Mar must come
            // before Mar de Estrelas, so matches are listed in name order.
            phone.Run("type Buscar Novelas 🔎 mar", "screen");
            var found = phone.Since(mark);
            Assert.True(found.IndexOf("Label \"Beira-Mar\"") < found.IndexOf("Label \"Mar de Estrelas\""));
            Assert.DoesNotContain("Label \"Rio das Flores\"", found);

            mark = phone.Mark;
            phone.Run("type SearchView xyz", "screen");
            Assert.Contains("Label \"NENHUMA NOVELA FOI ENCONTRADA\"", phone.Since(mark));

            // Emptying the search brings back all six names, now sorted, unlike the order that the
            // first test expects.
            phone.Run("type SearchView");
            var names = phone.OnUi(() => phone.Catalogue.Movies.Select(c => c.Name).ToList());
            Assert.Equal(names.OrderBy(n => n), names);
            Assert.Equal(6, names.Count);
        }

        [Fact]
        public void DriveNovelaListsItsChapters()
        {
            var shown = phone.OpenNovela("rio-das-flores");
            Assert.Contains("Label \"Capítulo - 1\"", shown);
            Assert.Contains("Label \"Capítulo - 3\"", shown);
        }

        [Fact]
        public void DailymotionNovelaReadsPagesUntilAShortOne()
        {
            var mark = phone.Mark;
            var shown = phone.OpenNovela("mar-de-estrelas");
            // Judging by the next test, pages hold 100 videos. The 230 items arrive as 100, 100
            // and 30, and the short third page ends the reading, so page 4 is never requested.
            Assert.Contains("CollectionView #soapoperacollectionview (230 items)", shown);
            Assert.Contains("Label \"40 Minutos\"", shown);
            Assert.Contains("[dailymotion] playlist x7marestrelas page 3", shown);
            Assert.DoesNotContain("page 4", phone.Since(mark));
        }

        [Fact]
        public void DailymotionNovelaStopsAfterFourPages()
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Data", "dailymotion");
            var videos = Enumerable.Range(1, 450).Select(i => $"{{\"id\":\"t450{i:000}\",\"title\":\"Longa {i}\",\"duration\":600}}");
            File.WriteAllText(Path.Combine(folder, "t450.json"), "[" + string.Join(",", videos) + "]");
            var category = new Category { Name = "Longa", MediaLink = "3", PlayList = "t450" };
            var catalogue = phone.Catalogue;
            var mark = phone.Mark;
            // This category is not in the catalogue, so the test runs GoToNovela on the UI thread
            // instead of tapping a photo.
            phone.Phone.OnUi(() => catalogue.GoToNovela.Execute(category));
            var shown = phone.WaitFor(mark, "== SoapOperaView ==");
            // The 450 videos are cut to 400, which is four full pages of 100, and page 5 is never
            // read.
            Assert.Contains("(400 items)", shown);
            Assert.Contains("[dailymotion] playlist t450 page 4", shown);
            Assert.DoesNotContain("page 5", shown);
        }

        [Fact]
        public void YoutubeNovelaStaysOnThisMachineAndShowsTheError()
        {
            var mark = phone.Mark;
            phone.Tap("https://media.example/capas/coracao-de-ouro.jpg");
            var shown = phone.WaitFor(mark, "[alert] Erro! | Essa novela esta com problemas", 20);
            Assert.Contains("proxy", shown);
            phone.Run("answer OK");
        }

        [Fact]
        public void OtherCodeEmptyListAndNoInternetGiveTheirAlerts()
        {
            var mark = phone.Mark;
            phone.Tap("https://media.example/capas/vila-esperanca.jpg");
            phone.WaitFor(mark, "[alert] Erro! | Essa novela está indisponível, atualize o app :( | OK");
            phone.Run("answer OK");

            // After a failure the next tap loads.
            mark = phone.Mark;
            phone.Tap("https://media.example/capas/sol-nascente.jpg");
            phone.WaitFor(mark, "[alert] Erro! | Não está disponível no momento, tente daqui a 10 minutos. :( | OK");
            phone.Run("answer OK");

            var catalogue = phone.Catalogue;
            mark = phone.Mark;
            phone.Run("network off");
            try
            {
                // With the network off, GoToNovela runs directly and the app answers with the
                // no-internet alert.
                phone.Phone.OnUi(() => catalogue.GoToNovela.Execute(new Category { Name = "Rio das Flores", MediaLink = "6", PlayList = "GoogleDrive/rio-das-flores" }));
                phone.WaitFor(mark, "[alert] Erro! | Acho que você está sem internet :( | OK");
                phone.Run("answer OK");
            }
            finally
            {
                // Switching the network back on makes a new HomeView load, and later tests need
                // it.
                phone.Run("network on");
                phone.WaitForNewHome(mark);
            }
        }
    }
}
