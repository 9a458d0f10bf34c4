/*
 * Builds this onboarding page's view model from resolved services, binds it and sets its title,
 * and blocks the hardware back button.
 */
using System.Runtime.CompilerServices;
using FreshMvvm;
using PelreRio.Services;
using PelreRio.Settings;
using Acr.UserDialogs;
using PelreRio.ViewModels.OnBoarding;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views.OnBoarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComercialAdvisorPage : BasePage
    {
        #region "Constructors"
        public ComercialAdvisorPage()
        {
            InitializeComponent();

            // Services are resolved when the page is built, so each must be registered by then.
            var viewModel = new ComercialAdvisorPageViewModel(LoggerService, TypeLocator.Resolve<IOnBoardingService>(), TypeLocator.Resolve<IAppSettings>(), TypeLocator.Resolve<IUserDialogs>());

            BindingContext = viewModel;
            viewModel.Title = "ComercialAdvisor";
        }
        #endregion

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the default back navigation never
            // runs.
            return true;
        }
    }
}
