/*
 * Tests of the startup sequence, the footer tabs and the conversion of stored history rows into
 * items. Unlike ServicesTests, the constructor does not reset to the home screen, so `Printed` is
 * searched for the splash screen and home screen in the order they appeared.
 */
using System.Linq;
using SydaBex.Models;
using SydaBex.Service;
using SydaBex.ViewModels;
using SydaBex.Views;
using Xunit;

namespace SydaBex.Tests
{
    [Collection("phone")]
    public class StartTests
    {
        readonly PhoneFixture phone;

        public StartTests(PhoneFixture phone) => this.phone = phone;

        [Fact]
        public void SplashThenHomeWithFourTabsAndTheServedNovelas()
        {
            // `Printed` is read whole, not from a mark, so the splash printed at startup is still
            // there to find.
            var printed = phone.Printed;
            var splash = printed.IndexOf("== SplashScreenView ==");
            Assert.True(splash >= 0 && printed.IndexOf("== HomeView ==") > splash);
            var home = phone.OnUi(() => (HomeView)phone.Phone.App.MainPage);
            // The tab names must appear in exactly this order.
            Assert.Equal(new[] { "NOVELAS", "FAVORITOS", "HISTÓRICO", "RESUMO" }, home.VM.Pages.Select(p => p.Name));
            Assert.Contains("Label \"Rio das Flores\"", printed);
        }

        [Fact]
        public void FooterTapsSwitchTabs()
        {
            var mark = phone.Mark;
            phone.Run("tap menu_history", "screen");
            Assert.Contains("Label \"NÃO HÁ HISTÓRICO.\"", phone.Since(mark));
            phone.Run("tap menu_resume", "screen");
            Assert.Contains("Image [menu_resume_select]", phone.Since(mark));
            phone.Run("tap menu_novela", "screen");
            Assert.Contains("Image [menu_novela_select]", phone.Since(mark));
        }

        [Fact]
        public void HistoryRowsBecomeItemsWithoutNullsAndWithZeroCounts()
        {
            // This view model is built directly with a new DataService, without the phone fixture.
            var viewModel = new ShowViewModel(new DataService());
            var items = viewModel.LoadHistoriesDataBase(new System.Collections.Generic.List<History>
            {
                new History { Id = "a", Title = "Capítulo - 1", MediaLink = "6", ViewCount = 9, LikeCount = 3 },
                null
            });
            // The null row is dropped, leaving a single item.
            var item = Assert.Single(items);
            // Id, Title and MediaLink are carried over, while ViewCount 9 and LikeCount 3 come out
            // as 0.
            Assert.Equal(("a", "Capítulo - 1", "6", 0L, 0L), (item.Id, item.Title, item.MediaLink, item.ViewCount, item.LikeCount));
        }
    }
}
