// Stand-in for Rg.Plugins.Popup's PopupNavigation. Popups are handed on to Xamarin.Forms modal
// navigation of Application.Current.MainPage, so whoever renders modal pages (the host, a test) shows
// them; popping only ever removes PopupPages from the top of the modal stack.
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new ModalPopupNavigation();

        private sealed class ModalPopupNavigation : IPopupNavigation
        {
            private static INavigation Navigation =>
                Application.Current?.MainPage?.Navigation
                ?? throw new InvalidOperationException("There is no Application.Current.MainPage to show a popup on.");

            private static PopupPage TopPopup => Navigation.ModalStack.LastOrDefault() as PopupPage;

            public async Task PushAsync(PopupPage page, bool animate = true)
            {
                if (page == null)
                {
                    throw new ArgumentNullException(nameof(page));
                }
                // Rg draws popups over the app's window, so the page under a popup neither disappears nor
                // reappears. Forms' Shell would tell the page it disappears when the first modal page goes on
                // (and appears when the last goes off); marking that page as not shown meanwhile skips both.
                var item = Navigation.ModalStack.Count == 0 ? (Application.Current.MainPage as Shell)?.CurrentPage : null;
                var shown = item == null ? null : typeof(Page).GetField("_hasAppeared", BindingFlags.NonPublic | BindingFlags.Instance);
                var wasShown = shown?.GetValue(item);
                shown?.SetValue(item, false);
                try
                {
                    await Navigation.PushModalAsync(page, animate);
                }
                finally
                {
                    shown?.SetValue(item, wasShown);
                }
            }

            public async Task PopAsync(bool animate = true)
            {
                if (TopPopup == null)
                {
                    throw new InvalidOperationException("No popup page to pop.");
                }
                await Navigation.PopModalAsync(animate);
            }

            public async Task PopAllAsync(bool animate = true)
            {
                while (TopPopup != null)
                {
                    await Navigation.PopModalAsync(animate);
                }
            }
        }
    }
}
