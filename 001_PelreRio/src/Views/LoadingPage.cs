/*
 * Displays a centred, running activity indicator and nothing else.
 */
using Xamarin.Forms;

namespace PelreRio.Views
{
    /// <summary>
    /// Shown while the shell decides the first screen.
    /// </summary>
    public class LoadingPage : ContentPage
    {
        public LoadingPage()
        {
            // Hidden so the loading screen shows no bar or title above the spinner.
            Shell.SetNavBarIsVisible(this, false);
            Content = new ActivityIndicator
            {
                IsRunning = true,
                Color = Color.FromHex("#24358F"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
        }
    }
}
