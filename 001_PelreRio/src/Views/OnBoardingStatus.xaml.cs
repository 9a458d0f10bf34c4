/*
 * Code-behind for the onboarding status page that builds its view model from the base page's
 * logger and services resolved via TypeLocator, then sets the page title.
 */
using PelreRio.Helpers;
using PelreRio.ViewModels.OnBoarding;
using Xamarin.Forms;

namespace PelreRio.Views
{
    public partial class OnBoardingStatus : BasePage
    {
        public OnBoardingStatus()
        {
            InitializeComponent();
            // The title assignment below casts BindingContext back, so it relies on this view
            // model being the context.
            BindingContext = new OnBoardingStatusViewModel(
                LoggerService,
                TypeLocator.Resolve<Settings.IAppSettings>(),
                TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>(),
                TypeLocator.Resolve<Services.IOnBoardingService>()
            );
            (BindingContext as OnBoardingStatusViewModel).Title = "OnBoardingStatus";
        }
    }
}
