// Stand-in for Rg.Plugins.Popup (not served): a PopupPage is a ContentPage pushed on the Xamarin.Forms modal stack
// (PopupNavigation / the INavigation extensions), with its appearing/disappearing animation hooks awaited around
// the push and pop; ScaleAnimation only holds its settings (no animation runs headless).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Does nothing in this stub.
        /// </summary>
        public static void Init(object context)
        {
        }
    }
}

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

    public interface IPopupAnimation
    {
    }

    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public IPopupAnimation Animation { get; set; } = new ScaleAnimation();
        /// <summary>
        /// Only stored in this stub: there is no background to tap, and no padding is applied.
        /// </summary>
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
        public bool HasSystemPadding { get; set; } = true;

        protected virtual Task OnAppearingAnimationBeginAsync() => Task.CompletedTask;
        protected virtual Task OnAppearingAnimationEndAsync() => Task.CompletedTask;
        protected virtual Task OnDisappearingAnimationBeginAsync() => Task.CompletedTask;
        protected virtual Task OnDisappearingAnimationEndAsync() => Task.CompletedTask;

        internal async Task AppearAsync(Func<Task> push)
        {
            await OnAppearingAnimationBeginAsync();
            await push();
            await OnAppearingAnimationEndAsync();
        }

        internal async Task DisappearAsync(Func<Task> pop)
        {
            await OnDisappearingAnimationBeginAsync();
            await pop();
            await OnDisappearingAnimationEndAsync();
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new ModalPopupNavigation();

        private sealed class ModalPopupNavigation : IPopupNavigation
        {
            private readonly List<PopupPage> stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => stack.ToArray();

            private static INavigation Navigation =>
                Application.Current?.MainPage?.Navigation ?? throw new InvalidOperationException("There is no main page to show a popup on.");

            /// <summary>
            /// Pushes onto the Xamarin.Forms modal stack, so a popup shows in Navigation.ModalStack
            /// and covers the page as a full modal page, unlike Rg.Plugins.Popup, which keeps
            /// popups off that stack.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                stack.Add(page);
                return page.AppearAsync(() => Navigation.PushModalAsync(page, animate));
            }

            public Task PopAsync(bool animate = true)
            {
                var top = stack.LastOrDefault() ?? throw new InvalidOperationException("No popup on the stack.");
                return RemovePageAsync(top, animate);
            }

            public async Task PopAllAsync(bool animate = true)
            {
                while (stack.Count > 0)
                    await PopAsync(animate);
            }

            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                stack.Remove(page);
                return page.DisappearAsync(() => Navigation.ModalStack.LastOrDefault() == page
                    ? Navigation.PopModalAsync(animate)
                    : Task.CompletedTask);
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    using Rg.Plugins.Popup.Services;

    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true) =>
            PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true) =>
            PopupNavigation.Instance.PopAsync(animate);

        public static Task PopAllPopupAsync(this INavigation navigation, bool animate = true) =>
            PopupNavigation.Instance.PopAllAsync(animate);
    }
}
