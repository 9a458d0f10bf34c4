/*
 * Shows a popup that collects an email confirmation code and sends it, together with the email
 * passed to the constructor, to the authentication service. The page is its own binding context,
 * so the XAML binds directly to the code and command properties declared here. A successful
 * confirmation broadcasts "EmailConfirmed" through MessagingCenter and then closes the popup. The
 * resend command asks the service to send a new code and tells the user it was sent. The back
 * button and the close tap both pop every open popup rather than only this one.
 */
using PelreRio.Components;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmEmailPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        string _email;
        /// <summary>
        /// Set to true only after the service call succeeds, and then sent as the payload of the
        /// "EmailConfirmed" message.
        /// </summary>
        bool _completed;
        IUserDialogs _userDialogs;
        
        string _confirmationNumber1;
        string _confirmationNumber2;
        string _confirmationNumber3;
        string _confirmationNumber4;
        string _confirmationNumber5;
        string _confirmationNumber6;

        string _confirmationCode;
        SandboxedCommand _confirmEmailCommand;
        SandboxedCommand _resendEmailConfirmationCommand;

        public ConfirmEmailPopupPage(string email)
        {
            InitializeComponent();
            // The binding context is set before the commands are assigned, so their setters raise
            // change notifications that update bindings already attached to this page.
            BindingContext = this;
            _email = email;
           
            _userDialogs = TypeLocator.Resolve<IUserDialogs>();
            ConfirmEmailCommand = new SandboxedCommand(ConfirmEmail);
            ResendEmailConfirmationCommand = new SandboxedCommand(ResendEmailConfirmation);
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the default back navigation does not
        /// run and the popup is closed through ClosePopup instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ClosePopup();
            return true;
        }

        #region Binding properties

        /// <summary>
        /// Confirmation number input
        /// </summary>
        public string ConfirmationNumber1
        {
            get => _confirmationNumber1;
            set
            {
                // The value is compared ordinally, so a change notification is raised only when
                // the text actually differs, including a change in case. The other five number
                // properties follow the same pattern.
                if (string.Equals(_confirmationNumber1, value, StringComparison.Ordinal))
                    return;

                _confirmationNumber1 = value;
                OnPropertyChanged();
            }
        }

        public string ConfirmationNumber2
        {
            get => _confirmationNumber2;
            set
            {
                if (string.Equals(_confirmationNumber2, value, StringComparison.Ordinal))
                    return;

                _confirmationNumber2 = value;
                OnPropertyChanged();
            }
        }

        public string ConfirmationNumber3
        {
            get => _confirmationNumber3;
            set
            {
                if (string.Equals(_confirmationNumber3, value, StringComparison.Ordinal))
                    return;

                _confirmationNumber3 = value;
                OnPropertyChanged();
            }
        }

        public string ConfirmationNumber4
        {
            get => _confirmationNumber4;
            set
            {
                if (string.Equals(_confirmationNumber4, value, StringComparison.Ordinal))
                    return;

                _confirmationNumber4 = value;
                OnPropertyChanged();
            }
        }

        public string ConfirmationNumber5
        {
            get => _confirmationNumber5;
            set
            {
                if (string.Equals(_confirmationNumber5, value, StringComparison.Ordinal))
                    return;

                _confirmationNumber5 = value;
                OnPropertyChanged();
            }
        }

        public string ConfirmationNumber6
        {
            get => _confirmationNumber6;
            set
            {
                if (string.Equals(_confirmationNumber6, value, StringComparison.Ordinal))
                    return;

                _confirmationNumber6 = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Confirmation Code 
        /// </summary>
        public string ConfirmationCode
        {
            get => _confirmationCode;
            set
            {
                if (string.Equals(_confirmationCode, value)) return;
                _confirmationCode = value;
                OnPropertyChanged(nameof(ConfirmationCode));
            }
        }

        /// <summary>
        /// Confirm Email Command
        /// </summary>
        public SandboxedCommand ConfirmEmailCommand
        {
            get => _confirmEmailCommand;
            private set
            {
                if (object.Equals(_confirmEmailCommand, value)) return;
                _confirmEmailCommand = value;
                OnPropertyChanged(nameof(ConfirmEmailCommand));
            }
        }

        /// <summary>
        /// Resend Email confirmation Command
        /// </summary>
        public SandboxedCommand ResendEmailConfirmationCommand
        {
            get => _resendEmailConfirmationCommand;
            private set
            {
                if (object.Equals(_resendEmailConfirmationCommand, value)) return;
                _resendEmailConfirmationCommand = value;
                OnPropertyChanged(nameof(ResendEmailConfirmationCommand));
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Confirm Email method
        /// </summary>
        async Task ConfirmEmail()
        {
            // Input is checked locally before any loading indicator or service call. On failure
            // the user gets an alert and nothing is sent.
            if (!Validate())
            {
                _userDialogs.Alert(AppResources.YouMustCompleteTheValidationCode, AppResources.ApplicationName, AppResources.Accept);
                return;
            }

            _userDialogs.ShowLoading();
            // ConfirmationCode is already known to be non-null here because Validate passed.
            // Surrounding spaces are trimmed and the token is upper-cased, so " ab12cd " is sent
            // as "AB12CD".
            string confirmationToken = ConfirmationCode.Trim();
            var request = new EmailConfirmation
            {
                Email = _email,
                EmailConfirmationToken = confirmationToken.ToUpper()
            };
            // The finally block hides the loading indicator even if the call throws. An exception
            // still propagates, so the completion flag, the message and the close below are all
            // skipped.
            try
            {
                await TypeLocator.Resolve<IAuthenticationService>().ConfirmEmailAsync(request);
            }
            finally
            {
                _userDialogs.HideLoading();
            }

            _completed = true;
            // Subscribers registered for this sender type with a bool argument receive the
            // message. It is sent before the popup closes.
            MessagingCenter.Send(this, "EmailConfirmed", _completed);
            ClosePopup();
        }

        async Task ResendEmailConfirmation()
        {
            _userDialogs.ShowLoading();
            try
            {
                // If this call throws, the loading indicator is still hidden, but no "code sent"
                // alert is shown.
                await TypeLocator.Resolve<IAuthenticationService>().ResendEmailConfirmation(_email);
            }
            finally
            {
                _userDialogs.HideLoading();
            }

            // The email is substituted into the localized format string, so the alert names the
            // address the new code went to.
            var subtitle = string.Format(AppResources.ANewVerificationCodeHasBeenSentToEmailAddressX, _email);
            _userDialogs.Alert(subtitle, AppResources.ApplicationName, AppResources.Accept);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Validate input
        /// </summary>
        private bool Validate()
        {
            // A null or empty code fails at once, so the Trim below is never called on null.
            if (string.IsNullOrEmpty(ConfirmationCode)) return false;

            // Only the length is checked, not the character type. For example, " ab12cd " trims to
            // six characters and passes, while "12345" fails.
            return ConfirmationCode.Trim().Length == 6;
        }

        private void Close_Tapped(object sender, EventArgs e)
        {
            ClosePopup();
        }

        /// <summary>
        /// PopAllAsync clears the entire popup stack, so any other popups open above or below this
        /// one close as well.
        /// </summary>
        private async void ClosePopup()
        {
            await PopupNavigation.Instance.PopAllAsync();
        }

        #endregion
    }
}
