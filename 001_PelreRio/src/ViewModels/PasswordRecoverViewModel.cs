/*
 * Drives the password recovery screen. The user enters an email, and SendNewPasswordCommand checks
 * it locally, asks the authentication service for a reset, then navigates to the new-password page
 * carrying the service's response. GoBackCommand returns one level. Both commands are built once
 * in the constructor and exposed through properties that raise change notifications only when
 * their value actually changes.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Extensions;
using PelreRio.Models;
using PelreRio.Sandbox;
using PelreRio.Services;
using PelreRio.Services.Logger;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class PasswordRecoverViewModel : BaseViewModel
    {
        readonly IAuthenticationService _authenticationService;
        readonly IUserDialogs _userDialogs;
        string _emailToValidate;
        bool _emailError;
        SandboxedCommand _sendNewPasswordCommand;
        SandboxedCommand _goBackCommand;

        public PasswordRecoverViewModel(ILoggerService loggerService, IAuthenticationService authenticationService, IUserDialogs userDialogs)
             : base(loggerService)
        {
            _authenticationService = authenticationService;
            _userDialogs = userDialogs;
            SendNewPasswordCommand = new SandboxedCommand(SendNewPassword);
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        public string EmailToValidate
        {
            get => _emailToValidate;
            set
            {
                // Ordinal comparison means an edit that leaves the text identical raises no
                // PropertyChanged, while any differing character, including a change of case,
                // does.
                if (string.Equals(_emailToValidate, value, StringComparison.Ordinal))
                {
                    return;
                }
                _emailToValidate = value;
                OnPropertyChanged(nameof(EmailToValidate));
            }
        }

        public bool EmailError
        {
            get => _emailError;
            private set
            {
                if (_emailError == value)
                {
                    return;
                }
                _emailError = value;
                OnPropertyChanged(nameof(EmailError));
            }
        }

        public SandboxedCommand SendNewPasswordCommand
        {
            get => _sendNewPasswordCommand;
            private set
            {
                if (Equals(_sendNewPasswordCommand, value))
                {
                    return;
                }
                _sendNewPasswordCommand = value;
                OnPropertyChanged(nameof(SendNewPasswordCommand));
            }
        }

        public SandboxedCommand GoBackCommand
        {
            get => _goBackCommand;
            private set
            {
                if (Equals(_goBackCommand, value))
                {
                    return;
                }
                _goBackCommand = value;
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }

        async Task SendNewPassword()
        {
            // Null, empty or malformed addresses stop here with only EmailError set, so no loading
            // dialog is shown and no request is sent.
            if (string.IsNullOrEmpty(EmailToValidate) || !EmailToValidate.IsValidEmail())
            {
                EmailError = true;
                return;
            }
            // HideLoading runs even if the request throws, so the spinner does not stay up.
            _userDialogs.ShowLoading();
            // Declared outside the try so the result is still in scope after the finally block; if
            // the call throws, the exception leaves this method before any navigation happens.
            RequestNewPasswordResponse response;
            try
            {
                response = await _authenticationService.RequestPasswordResetAsync(EmailToValidate);
            }
            finally
            {
                _userDialogs.HideLoading();
            }
            // The whole response object is serialized to JSON and passed as the requestNewPassword
            // query value of the create_new_password route.
            await Shell.Current.GoToAsync(
                $"/create_new_password?requestNewPassword={JsonConvert.SerializeObject(response)}");
        }

        async Task GoBack()
        {
            // ".." navigates back one level in the Shell navigation stack.
            await Shell.Current.GoToAsync("..");
        }
    }
}
