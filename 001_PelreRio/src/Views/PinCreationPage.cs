/*
 * Hosts the PIN creation screen and blocks the hardware back button. The constructor binds a view
 * model built from resolved services. The "isFromBiometric" query value, set through navigation
 * after construction, picks between fallback-to-biometrics wording and standalone wording.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [QueryProperty(nameof(IsFromBiometric), "isFromBiometric")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PinCreationPage : BasePage
    {
        public PinCreationPage()
        {
            InitializeComponent();

            var viewModel = new ViewModels.PinCreationViewModel(
                LoggerService,
                TypeLocator.Resolve<SecureRepository.ISecureStorageRepository>(),
                TypeLocator.Resolve<Settings.IAppSettings>(),
                TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>()
                );
            BindingContext = viewModel;
            viewModel.Title = nameof(PinCreationPage);
        }

        /// <summary>
        /// Returning true consumes the back press, so this page can't be left with the hardware
        /// back button.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;

        public string IsFromBiometric
        {
            set
            {
                // The value is unescaped before parsing, and bool.Parse throws FormatException on
                // anything other than "true" or "false".
                var isFromBiometric = bool.Parse(Uri.UnescapeDataString(value));

                title.Text = isFromBiometric ? Languages.AppResources.CreateYourPin : Languages.AppResources.LoginWithPin;
                message.Text = isFromBiometric ? Languages.AppResources.NowYouNeedToCreateAFourDigitNumericPinAsAWorkaroundInCase_ : Languages.AppResources.CreateAFourDigitNumericPinToProtectYourPelreRioAccountItWillBeRequired_;
                // The bypass controls are shown only when the page was not reached from biometric
                // setup.
                bypassPINLabel.IsVisible = !isFromBiometric;
                bypassPINButton.IsVisible = !isFromBiometric;
            }
        }
    }
}
