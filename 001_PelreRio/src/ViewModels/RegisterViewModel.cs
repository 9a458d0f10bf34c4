/*
 * Runs the sign-up form: the constructor loads the country phone prefixes from an embedded JSON
 * resource, sorted by country name, for the prefix popup. ValidateEmailCommand first runs
 * ValidateAll, which rebuilds Errors keyed by property name and sets ShowCodeError, then requires
 * the terms box, then sends a SignUp built from the trimmed fields to IAuthenticationService. The
 * returned user's id, name, e-mail and phone are stored in IAppSettings before Shell moves to the
 * e-mail confirmation route. Setting SelectedCode to a non-empty value clears the prefix error
 * without a full validation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Extensions;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.Views.Popups;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    /// <summary>
    /// Sign-up with e-mail and password; every field is checked, the country code and the terms
    /// are required, and the new account goes on to the e-mail confirmation.
    /// </summary>
    public class RegisterViewModel : BaseViewModel
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private readonly List<CountryCode> _countryCodes;

        private string email;
        private string name;
        private string lastName;
        private string password;
        private string phoneNumber;
        private string selectedCode;
        private bool showCodeError;
        private bool termsAndConditions;
        private Dictionary<string, string> errors = new Dictionary<string, string>();

        public RegisterViewModel(ILoggerService loggerService, IAuthenticationService authenticationService, IAppSettings appSettings, IUserDialogs userDialogs) : base(loggerService)
        {
            _authenticationService = authenticationService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;

            ValidateEmailCommand = new SandboxedCommand(ValidateEmail);
            SelectCountryCodeCommand = new SandboxedCommand(SelectCountryCode);
            OpenTermsAndConditionsCommand = new SandboxedCommand(OpenTermsAndConditions);
            GoBackCommand = new SandboxedCommand(GoBack);

            var assembly = typeof(RegisterViewModel).GetTypeInfo().Assembly;
            // If the resource name is not found, GetManifestResourceStream returns null and the
            // StreamReader constructor throws, so the view model cannot be built.
            using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream("PelreRio.countries_phone_prefix.json")))
            {
                // OrderBy uses the default culture-sensitive string comparison on CountryName.
                _countryCodes = JsonConvert.DeserializeObject<List<CountryCode>>(reader.ReadToEnd()).OrderBy(cc => cc.CountryName).ToList();
            }
        }

        #region -- Public properties --
        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public string LastName
        {
            get => lastName;
            set => SetProperty(ref lastName, value);
        }

        public string Password
        {
            get => password;
            set => SetProperty(ref password, value);
        }

        public string PhoneNumber
        {
            get => phoneNumber;
            set => SetProperty(ref phoneNumber, value);
        }

        public string SelectedCode
        {
            get => selectedCode;
            set
            {
                // Only hides the error; a null or empty code never shows it here, only ValidateAll
                // sets it.
                if (SetProperty(ref selectedCode, value) && !string.IsNullOrEmpty(value))
                {
                    ShowCodeError = false;
                }
            }
        }

        public bool ShowCodeError
        {
            get => showCodeError;
            set => SetProperty(ref showCodeError, value);
        }

        public bool TermsAndConditions
        {
            get => termsAndConditions;
            set => SetProperty(ref termsAndConditions, value);
        }

        public Dictionary<string, string> Errors
        {
            get => errors;
            private set => SetProperty(ref errors, value);
        }

        public SandboxedCommand ValidateEmailCommand { get; }

        public SandboxedCommand SelectCountryCodeCommand { get; }

        public SandboxedCommand OpenTermsAndConditionsCommand { get; }

        public SandboxedCommand GoBackCommand { get; }
        #endregion

        #region --- Private helpers ---
        private async Task ValidateEmail()
        {
            // All field checks run before the terms check, so every field error appears at once; a
            // missing terms tick is reported by a dialog, not through Errors.
            if (!ValidateAll())
            {
                return;
            }

            if (!TermsAndConditions)
            {
                await _dialogService.ShowErrorDialogAsync(AppResources.ApplicationName, string.Format(AppResources.TheFieldXIsRequired, AppResources.TermsAndConditions));
                return;
            }

            _userDialogs.ShowLoading();

            // ValidateAll has already rejected a null or blank Name, LastName or Email and an
            // empty PhoneNumber, so the Trim and RemoveWhitespace calls here never receive null.
            // Password is sent untrimmed, and SelectedCode is joined to the phone number with no
            // separator.
            SignUp signUp = new SignUp()
            {
                Name = Name.Trim(),
                LastName = LastName.Trim(),
                Email = Email.Trim(),
                Password = Password,
                PhoneNumber = SelectedCode + PhoneNumber.RemoveWhitespace()
            };

            LoginResponse response = await _authenticationService.SignUpAsync(signUp);

            // The stored user data comes from the server's response, not from the typed fields;
            // UserName joins first and last name with one space.
            _appSettings.UserId = response.User.Id;
            _appSettings.UserName = $"{response.User.Name} {response.User.LastName}";
            _appSettings.UserEmail = response.User.Email;
            _appSettings.UserPhoneNumber = response.User.PhoneNumber;
            _userDialogs.HideLoading();

            // The confirmation page gets the e-mail the server returned as the userEmail query
            // value.
            await Shell.Current.GoToAsync($"/email_confirmation?userEmail={response.User.Email}");
        }

        private bool ValidateAll()
        {
            // Errors is cleared and refilled in place, so its reference never changes and
            // SetProperty would raise nothing; that is why OnPropertyChanged is raised by hand
            // once all checks are done.
            Errors.Clear();

            if (string.IsNullOrWhiteSpace(Email) || !Email.Trim().IsValidEmail())
            {
                Errors.Add(nameof(Email), AppResources.TheEmailAddressIsInvalid);
            }

            ValidateName(nameof(Name), Name, AppResources.Name);
            ValidateName(nameof(LastName), LastName, AppResources.LastName);

            // The password is checked as typed, without trimming.
            if (string.IsNullOrEmpty(Password) || !Password.IsValidPassword())
            {
                Errors.Add(nameof(Password), AppResources.ThePasswordMustBeAtLeastEightCharactersLongOneUppercaseLetterOneLowercaseLetter_);
            }

            if (string.IsNullOrEmpty(PhoneNumber) || !PhoneNumber.RemoveWhitespace().IsValidPhoneNumber())
            {
                Errors.Add(nameof(PhoneNumber), AppResources.YouMustEnterAVaidPhoneNumber);
            }

            // Kept apart from Errors: the prefix error is a flag, so it needs no message entry.
            ShowCodeError = string.IsNullOrEmpty(SelectedCode);

            OnPropertyChanged(nameof(Errors));

            // True only when no field has an entry in Errors and a prefix is selected.
            return !Errors.Any() && !ShowCodeError;
        }

        /// <summary>
        /// Adds at most one entry per key, and ValidateAll clears the dictionary first, so Add
        /// never meets a duplicate key. Example: null or "  " gives the required-field message,
        /// "Ana2" gives the no-numbers message, and "Ana" adds nothing.
        /// </summary>
        private void ValidateName(string key, string value, string fieldName)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                Errors.Add(key, string.Format(AppResources.TheFieldXIsRequired, fieldName));
            }
            else if (value.Any(char.IsDigit))
            {
                Errors.Add(key, AppResources.CannotUseNumbersInThisField);
            }
        }

        private async Task SelectCountryCode()
        {
            await PopupNavigation.Instance.PushAsync(new CountryPhoneCodesPopupPage(_countryCodes));
        }

        private async Task OpenTermsAndConditions()
        {
            await Shell.Current.GoToAsync("terms-and-conditions");
        }

        private async Task GoBack()
        {
            await Shell.Current.GoToAsync("..");
        }
        #endregion
    }
}
