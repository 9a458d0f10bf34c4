/*
 * Builds its view model from the base page's logger and a resolved tracking helper, calls
 * SetiOSSafeArea(false) on each appearance, and swallows the back button.
 */
using PelreRio.Helpers;
using PelreRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppTrackingPermissionPage : BasePage
    {
        public AppTrackingPermissionPage()
        {
            InitializeComponent();
            BindingContext = new AppTrackingPermissionViewModel(LoggerService, TypeLocator.Resolve<IAppTrackingHelper>());
        }

        protected override void OnAppearing()
        {
            SetiOSSafeArea(false);
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true tells Xamarin.Forms the back press was handled, so the hardware back
            // button never pops this page.
            return true;
        }
    }
}
