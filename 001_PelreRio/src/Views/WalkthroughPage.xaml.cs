/*
 * Shows the walkthrough screen, binding it to a view model built from the page's logger and
 * resolved app settings, turning off the iOS safe area on appearing and ignoring back presses.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PelreRio.Helpers;
using PelreRio.Models;
using PelreRio.ViewModels;

namespace PelreRio.Views
{
    public partial class WalkthroughPage : BasePage
    {
        public WalkthroughPage()
        {
            InitializeComponent();

            var viewmodel = new WalkthroughViewModel(LoggerService, TypeLocator.Resolve<PelreRio.Settings.IAppSettings>());
            BindingContext = viewmodel;

            viewmodel.Title = "WalkthroughPage";
        }

        protected override void OnAppearing()
        {
            SetiOSSafeArea(false);
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the back button cannot leave this
            // page.
            return true;
        }
    }
}
