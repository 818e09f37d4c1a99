// Stand-in for Rg.Plugins.Popup: popup pages shown over the app on their own stack (PopupNavigation), with the
// animation settings they are given kept as data.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Center }
}

namespace Rg.Plugins.Popup.Animations
{
    using Rg.Plugins.Popup.Enums;

    public interface IPopupAnimation
    {
    }

    public class ScaleAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public IPopupAnimation Animation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new Navigator();

        /// <summary>
        /// Unlike the plugin, nothing is drawn or animated here. The animate flag and each page's
        /// Animation are ignored, push and pop only change the list and raise the page's appearing
        /// or disappearing event, and both calls finish at once.
        /// </summary>
        class Navigator : IPopupNavigation
        {
            readonly List<PopupPage> stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => stack;

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (page == null) throw new ArgumentNullException(nameof(page));
                stack.Add(page);
                page.SendAppearing();
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                if (stack.Count == 0) throw new InvalidOperationException("No popup page to pop.");
                var page = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                page.SendDisappearing();
                return Task.CompletedTask;
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    using Rg.Plugins.Popup.Services;

    public static class NavigationExtension
    {
        public static Task PopPopupAsync(this INavigation navigation, bool animate = true) =>
            PopupNavigation.Instance.PopAsync(animate);
    }
}
