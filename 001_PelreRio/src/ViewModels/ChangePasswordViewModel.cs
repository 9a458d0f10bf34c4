/*
 * Guards a password-change form behind a PIN check, validates the three password fields and sends
 * the change to IAuthenticationService. HasAnyBlockMethod starts as IAppSettings.IsPinSet.
 * EnterPinCommand compares PinCode with the PIN in secure storage: a match unlocks the form, and a
 * miss raises a WrongPinAction through Interaction for the page. ChangePasswordCommand calls the
 * service only when Validate finds no errors. It goes back one route once the change succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Extensions;
using PelreRio.Interactions;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Sandbox;
using PelreRio.SecureRepository;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.ViewModels.Base;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    /// <summary>
    /// Changes the account password; when a PIN is set the screen stays behind the PIN keypad
    /// until the current PIN is entered.
    /// </summary>
    public class ChangePasswordViewModel : BaseViewModel
    {
        private readonly Interaction<WrongPinAction> _interaction = new Interaction<WrongPinAction>();
        private readonly IAuthenticationService _authenticationService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private readonly ISecureStorageRepository _secureStorageRepository;
        /// <summary>
        /// Counts wrong PINs for the lifetime of this view model; it is never reset, even after a
        /// correct PIN.
        /// </summary>
        private int _failedAttempts;
        private string _currentPassword;
        private string _newPassword;
        private string _confirmNewPassword;
        private string _pinCode;
        private string _fakePinCode;
        private bool _hasAnyBlockMethod;
        /// <summary>
        /// Maps each field's property name to its error message; Validate fills it.
        /// </summary>
        private Dictionary<string, string> _errors = new Dictionary<string, string>();

        public ChangePasswordViewModel(ILoggerService loggerService, IAuthenticationService authenticationService,
            IAppSettings appSettings, IUserDialogs userDialogs) : base(loggerService)
        {
            _authenticationService = authenticationService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            _secureStorageRepository = TypeLocator.Resolve<ISecureStorageRepository>();
            // True keeps the form locked behind the keypad until EnterPin succeeds; when no PIN is
            // set, the form opens at once.
            HasAnyBlockMethod = _appSettings.IsPinSet;
            ChangePasswordCommand = new SandboxedCommand(ChangePassword);
            GoBackCommand = new SandboxedCommand(GoBack);
            EnterPinCommand = new SandboxedCommand(EnterPin);
        }

        public string CurrentPassword
        {
            get => _currentPassword;
            set => SetProperty(ref _currentPassword, value);
        }

        public string NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value);
        }

        public string ConfirmNewPassword
        {
            get => _confirmNewPassword;
            set => SetProperty(ref _confirmNewPassword, value);
        }

        public string PinCode
        {
            get => _pinCode;
            set => SetProperty(ref _pinCode, value);
        }

        public string FakePinCode
        {
            get => _fakePinCode;
            set => SetProperty(ref _fakePinCode, value);
        }

        public bool HasAnyBlockMethod
        {
            get => _hasAnyBlockMethod;
            private set => SetProperty(ref _hasAnyBlockMethod, value);
        }

        public IInteraction<WrongPinAction> Interaction => _interaction;

        public Dictionary<string, string> Errors
        {
            get => _errors;
            private set => SetProperty(ref _errors, value);
        }

        public SandboxedCommand ChangePasswordCommand { get; }

        public SandboxedCommand GoBackCommand { get; }

        public SandboxedCommand EnterPinCommand { get; }

        private async Task ChangePassword()
        {
            if (!Validate())
            {
                return;
            }

            // The loading indicator stays up until the service returns. Only a true result leads
            // to the alert and the back navigation; false leaves the user on the form.
            _userDialogs.ShowLoading();

            var passwordChange = new PasswordChange
            {
                OldPassword = CurrentPassword,
                NewPassword = NewPassword
            };

            bool changed = await _authenticationService.ChangePasswordAsync(_appSettings.UserId, passwordChange);

            _userDialogs.HideLoading();

            if (changed)
            {
                await _userDialogs.AlertAsync(AppResources.PasswordChangedSuccessfully, AppResources.ApplicationName, AppResources.Accept);
                await Shell.Current.GoToAsync("..");
            }
        }

        private async Task EnterPin()
        {
            var pinStored = await _secureStorageRepository.GetPinCode();
            // A plain string comparison: PinCode "1234" against a stored "1234" unlocks, and a
            // null PinCode fails against any stored non-null PIN.
            if (PinCode != pinStored)
            {
                _failedAttempts++;
                // The third wrong PIN leaves the screen, as on the PIN change screen.
                if (_failedAttempts >= 3)
                {
                    await Shell.Current.GoToAsync("..");
                }
                // Raised on every miss, including the third, with Logout left false.
                _interaction.Raise(new WrongPinAction());
            }
            else
            {
                // Clearing PinCode and HasAnyBlockMethod hides the keypad and shows the form.
                PinCode = string.Empty;
                HasAnyBlockMethod = false;
            }
        }

        private async Task GoBack() => await Shell.Current.GoToAsync("..");

        private bool Validate()
        {
            // Errors is cleared in place, so the Add calls below never hit a duplicate key.
            Errors.Clear();

            if (string.IsNullOrEmpty(CurrentPassword))
            {
                Errors.Add(nameof(CurrentPassword), string.Format(AppResources.TheFieldXIsRequired, AppResources.CurrentPassword));
            }

            // For example, "password1" fails because it has no upper case letter, while
            // "Password1" passes.
            if (string.IsNullOrEmpty(NewPassword) || !NewPassword.IsValidPassword())
            {
                Errors.Add(nameof(NewPassword), AppResources.ThePasswordMustBeAtLeastEightCharactersLongOneUppercaseLetterOneLowercaseLetter_);
            }

            // This check runs even when the new password is invalid, so a mismatch is reported
            // alongside that error.
            if (string.IsNullOrEmpty(ConfirmNewPassword) || NewPassword != ConfirmNewPassword)
            {
                Errors.Add(nameof(ConfirmNewPassword), AppResources.PasswordsDoNotMatch);
            }

            // The dictionary keeps the same reference, so SetProperty would see no change; this
            // raises the notification directly.
            OnPropertyChanged(nameof(Errors));

            return !Errors.Any();
        }
    }
}
