using Xamarin.Forms;

namespace PelreRio.Views
{
    public partial class RegisterBiometricPage : BasePage
    {
        public RegisterBiometricPage()
        {
            InitializeComponent();

            // Settings and dialog services come from TypeLocator; the page's own logger is passed
            // through.
            var viewModel = new ViewModels.RegisterBiometricViewModel(LoggerService, TypeLocator.Resolve<Settings.IAppSettings>(), TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>());

            BindingContext = viewModel;

            viewModel.Title = "RegisterBiometricPage";
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press handled, so the page is not popped.
            return true;
        }
    }
}
