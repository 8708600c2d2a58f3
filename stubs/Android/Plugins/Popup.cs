// Stand-in for the Rg.Plugins.Popup package (not served by NuGet): popup pages over the app. The popups on
// screen are PopupNavigation.Instance.PopupStack (top last), which the phone prints; its back button goes
// to Popup.SendBackPressed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(Android.Content.Context context) { }

        /// <summary>The phone's back button: the top popup handles it (and is closed unless it consumes it).
        /// Returns false when no popup is shown, after running backPressedHandler.</summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var stack = PopupNavigation.Instance.PopupStack;
            if (stack.Count == 0)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            var top = stack[stack.Count - 1];
            if (!top.SendBackButtonPressed())
            {
                PopupNavigation.Instance.RemovePageAsync(top);
            }
            return true;
        }
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>The popup animation (the stand-in shows popups at once; the app only imports this namespace).</summary>
    public class ScaleAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        protected virtual void OnAppearingAnimationBegin() { }

        protected virtual void OnAppearingAnimationEnd() { }

        protected virtual void OnDisappearingAnimationBegin() { }

        protected virtual void OnDisappearingAnimationEnd() { }

        protected virtual bool OnBackgroundClicked() => true;

        protected override bool OnBackButtonPressed() => false;

        internal void Show()
        {
            Parent = Application.Current;
            OnAppearingAnimationBegin();
            SendAppearing();
            OnAppearingAnimationEnd();
        }

        internal void Hide()
        {
            OnDisappearingAnimationBegin();
            SendDisappearing();
            OnDisappearingAnimationEnd();
            Parent = null;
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

    public class PopupNavigation : IPopupNavigation
    {
        private readonly List<PopupPage> stack = new List<PopupPage>();

        public static IPopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>The popups shown, the top one last.</summary>
        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (stack)
                {
                    return stack.ToArray();
                }
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (stack)
            {
                stack.Add(page);
            }
            page.Show();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage top;
            lock (stack)
            {
                if (stack.Count == 0)
                {
                    throw new IndexOutOfRangeException("No Page in PopupStack");
                }
                top = stack[stack.Count - 1];
            }
            return RemovePageAsync(top, animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            foreach (var page in PopupStack)
            {
                await RemovePageAsync(page, animate);
            }
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            bool removed;
            lock (stack)
            {
                removed = stack.Remove(page);
            }
            if (removed)
            {
                page.Hide();
            }
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    /// <summary>Navigation extensions for popups (the app only imports this namespace).</summary>
    public static class NavigationExtension
    {
    }
}
