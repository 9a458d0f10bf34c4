/*
 * Collects and checks the phone number to verify during onboarding, then moves on to the
 * verification page. The country prefixes are read once from an embedded JSON resource, sorted by
 * country name, and handed to a popup for picking. InitializeAsync prefills the prefix and a
 * spaced number from the saved phone number, or uses a default prefix when none is saved.
 * VerifyUserPhone rejects restricted prefixes, validates the number and saves the full number in
 * settings. It then asks the service to send a code over the requested channel and navigates on.
 * OnboardingObject comes in through the query attributes and goes out again, serialized, on the
 * next route.
 */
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
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels.OnBoarding
{
    public class OnBoardingCellphoneViewModel : BaseViewModel, IQueryAttributable
    {
        private readonly IOnBoardingService _onBoardingService;
        private readonly IAppSettings _appSettings;
        private readonly Acr.UserDialogs.IUserDialogs _userDialogs;

        /// <summary>
        /// Only the text before the first tab is used as the dialing prefix wherever this value is
        /// read.
        /// </summary>
        private string selectedCode;
        private string phoneNumber;
        private bool hasErrors;
        private SandboxedCommand selectCountryCodeCommand;
        private SandboxedCommand<string> verifyUserPhoneCommand;
        private SandboxedCommand goBackCommand;
        private OnboardingRequest onboardingObject;
        private List<CountryCode> _countryCodes = new List<CountryCode>();
        /// <summary>
        /// The same dictionary instance is kept for the life of the view model. ValidateAll clears
        /// it and refills it in place.
        /// </summary>
        private Dictionary<string, string> errors = new Dictionary<string, string>();
        /// <summary>
        /// Prefixes for which no verification code is sent. VerifyUserPhone checks this list before
        /// any other validation.
        /// </summary>
        private string[] RestrictedCodes = new string[] { "+86" };

        public OnBoardingCellphoneViewModel(
            ILoggerService loggerService,
            IOnBoardingService onBoardingService,
            IAppSettings appSettings,
            Acr.UserDialogs.IUserDialogs userDialogs)
            : base(loggerService)
        {
            _onBoardingService = onBoardingService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;

            SelectCountryCodeCommand = new SandboxedCommand(SelectCountryCode);
            VerifyUserPhoneCommand = new SandboxedCommand<string>(VerifyUserPhone);
            GoBackCommand = new SandboxedCommand(GoBack);

            var assembly = typeof(OnBoardingCellphoneViewModel).GetTypeInfo().Assembly;
            // If the resource is not found, GetManifestResourceStream returns null and the
            // StreamReader constructor throws, so constructing the view model fails.
            using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream("PelreRio.countries_phone_prefix.json")))
            {

                var jsonCountryCodes = reader.ReadToEnd();
                var jsonCodesList = JsonConvert.DeserializeObject<List<CountryCode>>(jsonCountryCodes);

                _countryCodes = jsonCodesList.OrderBy(cc => cc.CountryName).ToList();
            };

        }

        protected override Task InitializeAsync()
        {
            if (!string.IsNullOrEmpty(_appSettings.UserPhoneNumber))
            {
                // The first three characters are taken as the prefix. For example, "+541123456789"
                // gives "+54" and leaves "1123456789". The first Insert turns that into "1123
                // 456789" and the second into "1123 456 789". The remainder must be at least seven
                // characters long, or the second Insert throws ArgumentOutOfRangeException.
                SelectedCode = _appSettings.UserPhoneNumber.Substring(0, 3);
                PhoneNumber = _appSettings.UserPhoneNumber.Remove(0, 3).Insert(4, " ").Insert(8, " ");
            }
            else
            {
                // Default prefix when no number has been saved. PhoneNumber is left as it is.
                SelectedCode = "+54";
            }

            // Raised in both branches, including the one that never assigns PhoneNumber.
            OnPropertyChanged(nameof(PhoneNumber));
            _appSettings.IsFromOverlay = true;

            return base.InitializeAsync();
        }

        public string SelectedCode
        {
            get => selectedCode;
            set {

                if (string.Equals(selectedCode, value, System.StringComparison.Ordinal))
                    return;

                selectedCode = value;
                OnPropertyChanged(nameof(SelectedCode));
            }
        }

        public string PhoneNumber
        {
            get => phoneNumber;
            set
            {
                if (string.Equals(phoneNumber, value, System.StringComparison.Ordinal))
                    return;

                phoneNumber = value;
                OnPropertyChanged(nameof(PhoneNumber));
            }
        }

        public bool HasErrors
        {
            get { return hasErrors; }
            set
            {
                if (hasErrors == value)
                {
                    return;
                }

                hasErrors = value;
                OnPropertyChanged(nameof(HasErrors));
            }
        }

        public Dictionary<string, string> Errors
        {
            get { return errors; }
            private set
            {
                if (Equals(Errors, value))
                {
                    return;
                }

                errors = value;
                OnPropertyChanged(nameof(Errors));
            }
        }

        public SandboxedCommand SelectCountryCodeCommand
        {
            get => selectCountryCodeCommand;
            private set
            {
                if (Equals(selectCountryCodeCommand, value))
                    return;

                selectCountryCodeCommand = value;
                OnPropertyChanged(nameof(SelectCountryCodeCommand));
            }
        }

        public SandboxedCommand<string> VerifyUserPhoneCommand
        {
            get => verifyUserPhoneCommand;
            private set
            {
                if (Equals(VerifyUserPhoneCommand, value))
                    return;

                verifyUserPhoneCommand = value;
                OnPropertyChanged(nameof(VerifyUserPhoneCommand));
            }
        }

        public SandboxedCommand GoBackCommand
        {
            get => goBackCommand;
            private set
            {
                if (Equals(goBackCommand, value))
                    return;

                goBackCommand = value;
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }

        public OnboardingRequest OnboardingObject
        {
            get => onboardingObject;
            set
            {
                if (Equals(onboardingObject, value))
                    return;

                onboardingObject = value;
                OnPropertyChanged(nameof(OnboardingObject));
            }
        }

        private async Task GoBack() {
            await Shell.Current.GoToAsync("..");
        }

        private async Task SelectCountryCode()
        {
            await PopupNavigation.Instance.PushAsync(new CountryPhoneCodesPopupPage(_countryCodes));
        }

        /// <summary>
        /// chanel comes from the command parameter and is passed on unchanged as the request's
        /// Channel.
        /// </summary>
        private async Task VerifyUserPhone(string chanel)
        {
            // Only the part before the first tab is compared. A selected value of "+86", with or
            // without a tab and more text after it, is stopped here, and the full SelectedCode
            // appears in the message.
            if (RestrictedCodes.Contains(SelectedCode.Split('\t')[0])) {
                await _dialogService.ShowErrorDialogAsync(AppResources.Attention, string.Format(AppResources.TextCantSendVerificationCode, SelectedCode));
                return;
            }

            if (!ValidateAll()) {
                return;
            }

          
            _userDialogs.ShowLoading();

            // The number is saved as the prefix followed by the digits with spaces removed: "+54"
            // and "1123 456 789" become "+541123456789". This is the form InitializeAsync later
            // splits. It is saved before the request, so it stays saved even if sending fails.
            _appSettings.UserPhoneNumber = SelectedCode.Split('\t')[0] + PhoneNumber.RemoveWhitespace();

            var phoneVerificationRequest = new PhoneVerificationRequest
            {
                PhoneNumber = SelectedCode.Split('\t')[0] + PhoneNumber.RemoveWhitespace(),
                UserId = _appSettings.UserId,
                Channel = chanel
            };

            // On failure the overlay is hidden and the exception is rethrown, so no navigation
            // happens and the command's caller receives the error.
            try
            {
                await _onBoardingService.SendPhoneVerificationCodeAsync(phoneVerificationRequest);
            }
            catch
            {
                _userDialogs.HideLoading();
                throw;
            }

            // The onboarding object is passed on as URL-encoded JSON in the query string. The
            // receiving page decodes it, as ApplyQueryAttributes does here.
            var onboardingToSend = JsonConvert.SerializeObject(OnboardingObject);

            _userDialogs.HideLoading();
            // The route carries the full phone number as it was sent, plus the serialized
            // OnboardingObject.
            await Shell.Current.GoToAsync("/onboarding_phoneverification?phoneNumber=" + phoneVerificationRequest.PhoneNumber + "&OnboardingObject=" + System.Uri.EscapeDataString(onboardingToSend));
        }

        /// <summary>
        /// Returns true only when no error was recorded. Errors is notified explicitly because the
        /// dictionary is changed in place and its setter never runs.
        /// </summary>
        private bool ValidateAll()
        {
            Errors.Clear();

            if (!PhoneNumber.RemoveWhitespace().IsValidPhoneNumber()) { 
                Errors.Add(nameof(PhoneNumber), AppResources.YouMustEnterAVaidPhoneNumber);
            }

            OnPropertyChanged(nameof(Errors));
            HasErrors = Errors.Any();
            return !Errors.Any();
        }

        public void ApplyQueryAttributes(IDictionary<string,string> query)
        {
            // The query must contain the "OnboardingObject" key, or the indexer throws
            // KeyNotFoundException. The value is URL-decoded before the JSON is read.
            OnboardingObject = JsonConvert.DeserializeObject<OnboardingRequest>(HttpUtility.UrlDecode(query["OnboardingObject"]));
        }
    }
}
