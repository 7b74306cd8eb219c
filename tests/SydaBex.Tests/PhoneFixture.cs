using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Rg.Plugins.Popup.Services;
using SydaBex.Host;
using SydaBex.ViewModels;
using SydaBex.Views;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SydaBex.Tests
{
    /// <summary>
    /// One phone for all tests, started as the Host starts it, with a fresh data folder; what it
    /// prints is kept so tests can read it.
    /// </summary>
    public class PhoneFixture
    {
        /// <summary>
        /// The thumbnails of the first episode of a Drive and of a Dailymotion novela.
        /// </summary>
        public const string Chapter1 = "https://media.example/rio-das-flores/capitulo1.jpg";
        public const string Dailymotion1 = "https://www.dailymotion.com/thumbnail/video/x7mare001";

        readonly StringBuilder printed = new StringBuilder();

        public Phone Phone { get; } = new Phone();

        public PhoneFixture()
        {
            var data = Path.Combine(Path.GetTempPath(), "SydaBex-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("SYDABEX_DATA", data);
            Console.SetOut(TextWriter.Synchronized(new Capture(printed)));
            Trace.Listeners.Add(new ConsoleTraceListener());
            Phone.Start();
            WaitForNewHome(0);
        }

        class Capture : StringWriter
        {
            readonly StringBuilder target;

            public Capture(StringBuilder target) => this.target = target;

            public override void Write(char value)
            {
                lock (target)
                    target.Append(value);
            }

            public override void Write(string value)
            {
                lock (target)
                    target.Append(value);
            }
        }

        public string Printed
        {
            get
            {
                lock (printed)
                    return printed.ToString();
            }
        }

        /// <summary>
        /// Where the output is now; what a test reads starts there.
        /// </summary>
        public int Mark => Printed.Length;

        public string Since(int mark) => Printed.Substring(mark);

        public void Run(params string[] commands)
        {
            foreach (var command in commands)
                Phone.Run(command);
        }

        /// <summary>
        /// Waits until the output since mark shows the text, and gives that output.
        /// </summary>
        public string WaitFor(int mark, string text, double seconds = 10)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!Since(mark).Contains(text))
            {
                Assert.True(DateTime.UtcNow < until, $"\"{text}\" did not show. Output:\n{Since(mark)}");
                Thread.Sleep(50);
            }
            return Since(mark);
        }

        /// <summary>
        /// Looks at the screen until it shows the text, and gives the output since mark.
        /// </summary>
        public string WaitForScreen(int mark, string text, double seconds = 10)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!Since(mark).Contains(text))
            {
                Assert.True(DateTime.UtcNow < until, $"\"{text}\" did not show. Output:\n{Since(mark)}");
                Thread.Sleep(300);
                Run("screen");
            }
            return Since(mark);
        }

        /// <summary>
        /// Waits until a new HomeView has loaded the catalogue, favourites and history.
        /// </summary>
        public void WaitForNewHome(int mark)
        {
            WaitForScreen(mark, "Label \"Beira-Mar\"", 40);
            WaitWhileHomeLoads();
        }

        /// <summary>
        /// Waits until HomeView's load or reload of its tabs has ended.
        /// </summary>
        public void WaitWhileHomeLoads()
        {
            while (OnUi(() => ((HomeView)Phone.App.MainPage).VM.IssBusy))
                Thread.Sleep(50);
        }

        /// <summary>
        /// Closes popups and modal pages, so the next test starts on HomeView.
        /// </summary>
        public void Home()
        {
            Phone.OnUi(() =>
            {
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAsync();
                while (Phone.ModalStack.Count > 0)
                    Phone.PopModalAsync();
            });
            // As after a new start, the first tab shows. Tap waits out the 0.7 s a tap on the
            // catalogue leaves it disabled.
            Run("tap menu_novela");
        }

        /// <summary>
        /// The catalogue tab's view model of the HomeView on screen.
        /// </summary>
        public SoapOperaViewModel Catalogue => OnUi(() => (SoapOperaViewModel)((HomeView)Phone.App.MainPage).VM.Pages[0].ViewModel);

        /// <summary>
        /// Taps as a person does, again while the Host says the target is disabled: the catalogue
        /// refuses taps for 0.7 s after one, longer on a busy machine. Gives the mark before the
        /// tap that was taken.
        /// </summary>
        public int Tap(string target, double seconds = 10)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                var mark = Mark;
                Run("tap " + target);
                if (!Since(mark).Contains("is disabled") || DateTime.UtcNow > until)
                    return mark;
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Taps a novela's photo in the catalogue and waits for its episode list.
        /// </summary>
        public string OpenNovela(string photo)
        {
            var mark = Tap("https://media.example/capas/" + photo + ".jpg");
            return WaitFor(mark, "== SoapOperaView ==");
        }

        /// <summary>
        /// Opens the first episode of a novela, as a person would.
        /// </summary>
        public string OpenEpisode(string photo, string thumbnail)
        {
            OpenNovela(photo);
            var mark = Mark;
            Run("tap " + thumbnail);
            return WaitFor(mark, "== SoapOperaDetailsView ==");
        }

        public T OnUi<T>(Func<T> read)
        {
            T value = default;
            Phone.OnUi(() => value = read());
            return value;
        }
    }

    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<PhoneFixture>
    {
    }
}
