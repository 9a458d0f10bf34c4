/*
 * Loads the activation page layout, then binds a new onboarding activation view model built with
 * the base page's logger.
 */
using PelreRio.ViewModels.Account;
using PelreRio.ViewModels.OnBoarding;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivateAccountPage : BasePage
    {
        public ActivateAccountPage()
        {
            InitializeComponent();

            var viewModel = new OnBoardingActivateAccountViewModel(LoggerService);

            BindingContext = viewModel;
            viewModel.Title = "ActivateAccountPage";
        }

        /// <summary>
        /// True marks back as handled, so back does nothing here.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
