/*
 * Collects a verification code and a new password typed twice, checks them locally, then sends a
 * password reset built from the email held in RequestNewPassword. ChangePasswordCommand runs
 * ChangePassword, which calls Validate first and stops if Validate put anything in Errors. The
 * success alert and the jump to the login route happen only after the reset call returns.
 * GoBackCommand pops one page. RequestNewPassword must be set before the command runs, because its
 * Email goes into the reset request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Extensions;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Sandbox;
using PelreRio.Services;
using PelreRio.Services.Logger;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class CreateNewPasswordViewModel : BaseViewModel
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IUserDialogs _userDialogs;
        private string verificationCode;
        private string newPassword;
        private string confirmNewPassword;
        /// <summary>
        /// Keys are property names (NewPassword, ConfirmNewPassword) and values are localized
        /// messages. Validate clears and refills this same instance rather than replacing it.
        /// </summary>
        private Dictionary<string, string> errors = new Dictionary<string, string>();
        private RequestNewPasswordResponse requestNewPassword;
        private SandboxedCommand changePasswordCommand;
        private SandboxedCommand goBackCommand;
        public CreateNewPasswordViewModel(ILoggerService loggerService, IAuthenticationService authenticationService, IUserDialogs userDialogs) : base(loggerService)
        {
            _authenticationService = authenticationService;
            _userDialogs = userDialogs;
            ChangePasswordCommand = new SandboxedCommand(ChangePassword);
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        #region -- Public properties --
        public string VerificationCode
        {
            get => verificationCode;
            set
            {
                // Ordinal comparison means that setting an identical string raises no
                // PropertyChanged, so a binding that echoes its own value back does not notify
                // again. The other string setters in these view models follow the same rule.
                if (string.Equals(verificationCode, value, StringComparison.Ordinal))
                {
                    return;
                }

                verificationCode = value;
                OnPropertyChanged(nameof(VerificationCode));
            }
        }

        public string NewPassword
        {
            get => newPassword;
            set
            {
                if (string.Equals(newPassword, value, StringComparison.Ordinal))
                {
                    return;
                }

                newPassword = value;
                OnPropertyChanged(nameof(NewPassword));
            }
        }

        public string ConfirmNewPassword
        {
            get => confirmNewPassword;
            set
            {
                if (string.Equals(confirmNewPassword, value, StringComparison.Ordinal))
                {
                    return;
                }

                confirmNewPassword = value;
                OnPropertyChanged(nameof(ConfirmNewPassword));
            }
        }

        public Dictionary<string, string> Errors
        {
            get => errors;
            private set
            {
                // Equals on a Dictionary compares references, so only a different instance counts
                // as a change. Validate's in-place edits never reach this setter.
                if (Equals(Errors, value))
                {
                    return;
                }

                errors = value;
                OnPropertyChanged(nameof(Errors));
            }
        }

        public RequestNewPasswordResponse RequestNewPassword
        {
            get => requestNewPassword;
            set
            {
                if (Equals(requestNewPassword, value))
                {
                    return;
                }

                requestNewPassword = value;
                OnPropertyChanged(nameof(RequestNewPassword));
            }
        }

        public SandboxedCommand ChangePasswordCommand
        {
            get => changePasswordCommand;
            private set
            {
                if (Equals(changePasswordCommand, value))
                {
                    return;
                }

                changePasswordCommand = value;
                OnPropertyChanged(nameof(ChangePasswordCommand));
            }
        }

        public SandboxedCommand GoBackCommand
        {
            get => goBackCommand;
            private set
            {
                if (Equals(goBackCommand, value))
                {
                    return;
                }

                goBackCommand = value;
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }
        #endregion

        #region --- Private helpers ---
        private async Task ChangePassword()
        {
            // A failed check returns before the loading indicator is shown, so this path has
            // nothing to hide.
            if (!Validate())
            {
                return;
            }

            _userDialogs.ShowLoading();

            ResetUserPassword resetUserPassword = new ResetUserPassword()
            {
                Email = RequestNewPassword.Email,
                PasswordResetToken = VerificationCode,
                Password = NewPassword
            };

            // The finally block hides the loading indicator even when PasswordResetAsync throws.
            // The exception then leaves this method, so the success alert and the navigation run
            // only after a completed call.
            try
            {
                await _authenticationService.PasswordResetAsync(resetUserPassword);
            }
            finally
            {
                _userDialogs.HideLoading();
            }
            await _userDialogs.AlertAsync(AppResources.PasswordChangedSuccessfully, AppResources.ApplicationName, AppResources.Accept);
            // The leading slashes make this an absolute Shell route, which replaces the navigation
            // stack with the login page instead of pushing onto it.
            await Shell.Current.GoToAsync("///login");
        }

        private async Task GoBack()
        {
            // ".." pops the current page off the Shell navigation stack.
            await Shell.Current.GoToAsync("..");
        }

        private bool Validate()
        {
            // Cleared first so that messages from an earlier attempt do not survive a field the
            // user has since corrected.
            Errors.Clear();

            //validate new password
            if (string.IsNullOrEmpty(NewPassword) || !NewPassword.IsValidPassword())
            {
                // IsNullOrEmpty short-circuits, so IsValidPassword is never called on a null or
                // empty password. Either case adds this message under the NewPassword key.
                Errors.Add(nameof(NewPassword), AppResources.ThePasswordMustBeAtLeastEightCharactersLongOneUppercaseLetterOneLowercaseLetter_);
            }

            //validate confirm password
            if (string.IsNullOrEmpty(ConfirmNewPassword) || NewPassword != ConfirmNewPassword)
            {
                // Uses the ordinal string != operator. Example: "Abcdefg1" against "Abcdefg2" adds
                // this message. An empty confirmation adds it too, even when NewPassword is also
                // empty.
                Errors.Add(nameof(ConfirmNewPassword), AppResources.PasswordsDoNotMatch);
            }

            // Raised by hand because the Errors reference did not change, so its setter would not
            // notify bindings.
            OnPropertyChanged(nameof(Errors));

            // True only when neither check added a key. Both checks can fail at once, which leaves
            // two entries.
            return !Errors.Any();
        }
        #endregion
    }
}
