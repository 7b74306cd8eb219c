// Stand-in for Rg.Plugins.Popup, which no registry here serves: the popup page, its scale
// animation settings and a popup stack that the Host shows on top of the app's pages.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }

    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown above the others.
    /// </summary>
    public class PopupPage : ContentPage
    {
        public Animations.ScaleAnimation Animation { get; set; }
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    /// <summary>
    /// The stack of open popups; the platform shows them through Pushed and Popped.
    /// </summary>
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> popupStack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => popupStack;

        public event EventHandler<PopupPage> Pushed;
        public event EventHandler<PopupPage> Popped;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            popupStack.Add(page);
            Pushed?.Invoke(this, page);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (popupStack.Count == 0)
                throw new InvalidOperationException("No popup to pop.");
            var page = popupStack[popupStack.Count - 1];
            popupStack.RemoveAt(popupStack.Count - 1);
            Popped?.Invoke(this, page);
            return Task.CompletedTask;
        }
    }
}
