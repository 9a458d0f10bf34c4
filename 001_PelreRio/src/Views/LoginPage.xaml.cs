/*
 * Builds the login view model from the base page's LoggerService and services resolved through
 * TypeLocator, then binds the page to it so user actions run its commands. The hardware back
 * button is swallowed, so this page cannot be left that way.
 */
using PelreRio.Languages;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.SecureRepository;
using PelreRio.Helpers;
using PelreRio.Components;
using PelreRio.Services.Logger;
using Plugin.FacebookClient;
using Plugin.GoogleClient;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using PelreRio.ViewModels;

namespace PelreRio.Views
{
    public partial class LoginPage : BasePage
    {
        private readonly LoginViewModel _vm;

        public LoginPage()
        {
            InitializeComponent();

            // Dependencies are resolved once, when the page is constructed, rather than each time
            // it appears.
            _vm = new LoginViewModel(LoggerService, TypeLocator.Resolve<IAuthenticationService>(),
                            TypeLocator.Resolve<IFacebookClient>(),
                            TypeLocator.Resolve<IGoogleClientManager>(),
                            TypeLocator.Resolve<IAppSettings>(),
                            TypeLocator.Resolve<ISecureStorageRepository>(),
                            TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>());

            BindingContext = _vm;
            _vm.Title = "LoginPage";

            // Pressing return in the password field submits the login, so the user need not tap
            // the button.
            passwordEntry.EntryReturnCommand = new Command(() => { PasswordEntryCompleted(); });
        }

        protected override void OnAppearing()
        {
            SetiOSSafeArea(false);
            base.OnAppearing();

        }

        /// <summary>
        /// Returning true marks the back press as handled, so Xamarin.Forms does not pop this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            //Disable back feature
            return true;
        }

        private void PasswordEntryCompleted()
        {
            // Focus moves off the password entry to the login button before the login command runs
            // with a null parameter.
            loginButton.Focus();
            _vm.LoginCommand.Execute(null);
        }
        
        /// <summary>
        /// The Apple button's tap runs RegisterWithAppleCommand only through this handler.
        /// </summary>
        private void AppleSignInButton_SignIn(object sender, System.EventArgs e)
        {
            _vm.RegisterWithAppleCommand.Execute(null);
        }
    }
}
