/*
 * Finishes sign-up by sending the emailed confirmation code together with the account email, and
 * can ask the server to send a new code. ConfirmEmailCommand runs ConfirmEmail, which requires a
 * typed code, calls the service and treats a null response as a wrong code. On success it marks
 * the user logged in and moves on to biometric registration or to PIN creation, depending on
 * whether fingerprint authentication is available. ResendEmailConfirmationCommand requests a new
 * code for the same Email and reports the address. Email must be set before either command runs,
 * since both send it to the service.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Helpers;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Sandbox;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Newtonsoft.Json;
using Refit;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class EmailConfirmationViewModel : BaseViewModel
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private string email;
        private string emailConfirmationCode;
        SandboxedCommand confirmEmailCommand;
        SandboxedCommand resendEmailConfirmationCommand;

        public EmailConfirmationViewModel(ILoggerService loggerService, IAuthenticationService authenticationService, IAppSettings appSettings, IUserDialogs userDialogs) : base(loggerService)
        {
            _authenticationService = authenticationService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            // Each command runs one private method below. The commands are built once here, and
            // their setters are private.
            ConfirmEmailCommand = new SandboxedCommand(ConfirmEmail);
            ResendEmailConfirmationCommand = new SandboxedCommand(ResendEmailConfirmation);
        }

        #region -- Public properties --
        public string Email
        {
            get => email;
            set
            {
                if (string.Equals(email, value, StringComparison.Ordinal))
                {
                    return;
                }

                email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string EmailConfirmationCode
        {
            get => emailConfirmationCode;
            set
            {
                if (string.Equals(emailConfirmationCode, value, StringComparison.Ordinal))
                {
                    return;
                }

                emailConfirmationCode = value;
                OnPropertyChanged(nameof(EmailConfirmationCode));
            }
        }

        public SandboxedCommand ConfirmEmailCommand
        {
            get => confirmEmailCommand;
            private set
            {
                if (Equals(confirmEmailCommand, value))
                {
                    return;
                }

                confirmEmailCommand = value;
                OnPropertyChanged(nameof(ConfirmEmailCommand));
            }
        }

        public SandboxedCommand ResendEmailConfirmationCommand
        {
            get => resendEmailConfirmationCommand;
            private set
            {
                if (Equals(resendEmailConfirmationCommand, value))
                {
                    return;
                }

                resendEmailConfirmationCommand = value;
                OnPropertyChanged(nameof(ResendEmailConfirmationCommand));
            }
        }
        #endregion

        #region --- Private helpers ---
        private async Task ConfirmEmail()
        {
            // Only a null or empty code is rejected here; checking its format is left to the
            // server. No loading indicator is shown on this path.
            if (string.IsNullOrEmpty(EmailConfirmationCode))
            {
                _userDialogs.Alert(AppResources.PleaseEnterTheValidationCode, AppResources.ApplicationName, AppResources.Accept);
                return;
            }

            _userDialogs.ShowLoading();

            EmailConfirmation emailConfirmation = new EmailConfirmation()
            {
                Email = Email,
                EmailConfirmationToken = EmailConfirmationCode
            };

            // A null response is the one failure this method handles itself; it is taken to mean
            // the server did not accept the code.
            LoginResponse loginResponse = await _authenticationService.ConfirmEmailAsync(emailConfirmation);

            _userDialogs.HideLoading();

            if (loginResponse == null)
            {
                await _userDialogs.AlertAsync(AppResources.TheVerificationCodeIsIncorrectPleaseTryAgain, AppResources.ApplicationName, AppResources.Accept);
                return;
            }

            // Set only after a non-null response, so a wrong code leaves the user logged out and
            // on this page to try again.
            _appSettings.IsLoggedIn = true;

            // Plugin.Fingerprint reports whether biometric authentication can be used on this
            // device. If it can, the user goes to register a biometric; if not, straight to PIN
            // creation with isFromBiometric=false.
            if (await Plugin.Fingerprint.CrossFingerprint.Current.IsAvailableAsync())
            {
                await Shell.Current.GoToAsync("/register_biometric");
            }
            else
            {
                await Shell.Current.GoToAsync("/pin_creation?isFromBiometric=false");
            }
        }

        private async Task ResendEmailConfirmation()
        {
            _userDialogs.ShowLoading();

            // The loading indicator covers only the service call. The confirmation alert appears
            // after the indicator is hidden.
            await _authenticationService.ResendEmailConfirmation(Email);

            _userDialogs.HideLoading();

            // Email fills the format item of the localized message, so the alert names the address
            // the code was sent to.
            string message = string.Format(AppResources.ANewVerificationCodeHasBeenSentToEmailAddressX, Email);
            _userDialogs.Alert(message, AppResources.ApplicationName, AppResources.Accept);
        }
        #endregion
    }
}
