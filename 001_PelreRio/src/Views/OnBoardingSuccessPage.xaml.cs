/*
 * Loads the onboarding success layout and binds it to a new view model given the base page's
 * logger.
 */
using Rg.Plugins.Popup.Services;
using PelreRio.ViewModels;
using PelreRio.ViewModels.OnBoarding;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingSuccessPage : BasePage
    {
        public OnBoardingSuccessPage()
        {
            InitializeComponent();

            var viewModel = new OnBoardingSuccessViewModel(LoggerService);

            BindingContext = viewModel;
            // The title goes to the view model, not to the page's own Title property.
            viewModel.Title = "OnBoardingSuccessPage";
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
