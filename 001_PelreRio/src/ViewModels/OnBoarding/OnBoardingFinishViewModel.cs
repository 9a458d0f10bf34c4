/*
 * Drives the last data-entry step of onboarding. It receives a partly filled OnboardingRequest as
 * URL-encoded JSON from the Shell query, fills pickers with a sorted, language-specific profession
 * list from an embedded resource and with three localized operation options, and collects CUIT,
 * PEP, obliged-subject and VAT answers. On next, the user must confirm the obliged-subject and PEP
 * notices when those flags are set. ValidateAll then fills Errors, and only with no errors are the
 * answers copied into the request, which is re-serialized and passed to the cellphone route. The
 * request object is shared state: ApplyQueryAttributes sets it, InitializeAsync reads its Country
 * and NextClicked writes into it.
 */
using PelreRio.Commands;
using PelreRio.Extensions;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Acr.UserDialogs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Web;

namespace PelreRio.ViewModels.OnBoarding
{
    /// <summary>
    /// IQueryAttributable lets Shell hand the navigation query to ApplyQueryAttributes as string
    /// pairs.
    /// </summary>
    public class OnBoardingFinishViewModel : BaseViewModel, IQueryAttributable
    {
        private List<Profession> _activities = new List<Profession>();
        private readonly IOnBoardingService _onBoardingService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// The three entries are read from the localized resources when the instance is created and
        /// copied into Operations by InitializeAsync; the chosen string itself is what ends up in
        /// OperationObject.
        /// </summary>
        private readonly List<string> _operation = new List<string> {
            Languages.AppResources.Business,
            Languages.AppResources.Tourism,
            Languages.AppResources.Student
        };

        private OnboardingRequest _onboardingObject;
        private ObservableCollection<Profession> _activitiesObservableCollection = new ObservableCollection<Profession>();
        private ObservableCollection<string> _operationObservableCollection = new ObservableCollection<string>();
        private string _phoneNumber;
        private string _cuit;
        private Profession _selectedActivity = new Profession();
        private string _selectedOperation;
        private bool _isPep;
        private bool _isObligedSubject;
        private bool _isRegisteredVatPayer;
        private bool _isArgentinian;
        private int _activitySelectedIndex;
        private int _operationSelectedIndex;
        private bool _hasErrors;
        private bool _isButtonEnabled = true;
        /// <summary>
        /// Keyed by field name (Cuit, SelectedActivity, SelectedOperation) with the message to
        /// show; emptied and rebuilt on every ValidateAll.
        /// </summary>
        private Dictionary<string, string> _errors = new Dictionary<string, string>();

        public OnBoardingFinishViewModel(ILoggerService loggerService, IOnBoardingService onBoardingService, IAppSettings appSettings, IUserDialogs userDialogs) : base(loggerService)
        {
            _onBoardingService = onBoardingService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            NextCommand = new SandboxedCommand(NextClicked);
            GoBackCommand = new SandboxedCommand(GoBack);
            OpenPepAlertCommand = new SandboxedCommand(OpenPepAlert);
            OpenSoAlertCommand = new SandboxedCommand(OpenSoAlert);
            // Resets this shared setting each time the view model is constructed.
            _appSettings.IsFromOverlay = false;
        }

        protected override Task InitializeAsync()
        {
            // GetProfessions must run first because it replaces _activities, which is empty until
            // then; swapping these lines would leave the activity picker empty.
            GetProfessions();
            Activities.AddRange(_activities);
            Operations.AddRange(_operation);
            // Needs OnboardingObject already set from the query; the comparison is exact and
            // case-sensitive, so only "Argentina" turns on the CUIT check in ValidateAll.
            IsArgentinian = OnboardingObject.Country == "Argentina";
            return base.InitializeAsync();
        }

        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            // Reverses the encoding NextClicked uses: URL-decode, then JSON-deserialize into the
            // request that the rest of the screen reads and fills.
            OnboardingObject = JsonConvert.DeserializeObject<OnboardingRequest>(HttpUtility.UrlDecode(query["OnboardingObject"]));
        }

        public OnboardingRequest OnboardingObject
        {
            get => _onboardingObject;
            set
            {
                // Like every setter here, an equal value returns early so bindings get no
                // redundant PropertyChanged.
                if (Equals(_onboardingObject, value))
                    return;
                _onboardingObject = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<Profession> Activities
        {
            get => _activitiesObservableCollection;
            private set
            {
                if (Equals(Activities, value))
                    return;
                _activitiesObservableCollection = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<string> Operations
        {
            get => _operationObservableCollection;
            private set
            {
                if (Equals(Operations, value))
                    return;
                _operationObservableCollection = value;
                OnPropertyChanged();
            }
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                if (string.Equals(_phoneNumber, value, StringComparison.Ordinal))
                    return;
                _phoneNumber = value;
                OnPropertyChanged();
            }
        }

        public string Cuit
        {
            get => _cuit;
            set
            {
                if (string.Equals(_cuit, value, StringComparison.Ordinal))
                    return;
                _cuit = value;
                OnPropertyChanged();
            }
        }

        public Profession SelectedActivity
        {
            get => _selectedActivity;
            set
            {
                if (Equals(_selectedActivity, value))
                    return;
                _selectedActivity = value;
                OnPropertyChanged();
            }
        }

        public string SelectedOperation
        {
            get => _selectedOperation;
            set
            {
                if (string.Equals(_selectedOperation, value, StringComparison.Ordinal))
                    return;
                _selectedOperation = value;
                OnPropertyChanged();
            }
        }

        public bool IsPep
        {
            get => _isPep;
            set
            {
                if (_isPep == value)
                    return;
                _isPep = value;
                OnPropertyChanged();
            }
        }

        public bool IsObligedSubject
        {
            get => _isObligedSubject;
            set
            {
                if (_isObligedSubject == value)
                    return;
                _isObligedSubject = value;
                OnPropertyChanged();
            }
        }

        public bool IsRegisteredVatPayer
        {
            get => _isRegisteredVatPayer;
            set
            {
                if (_isRegisteredVatPayer == value)
                    return;
                _isRegisteredVatPayer = value;
                OnPropertyChanged();
            }
        }

        public bool IsArgentinian
        {
            get => _isArgentinian;
            set
            {
                if (_isArgentinian == value)
                    return;
                _isArgentinian = value;
                OnPropertyChanged();
            }
        }

        public int ActivitySelectedIndex
        {
            get => _activitySelectedIndex;
            set
            {
                if (_activitySelectedIndex == value)
                    return;
                _activitySelectedIndex = value;
                OnPropertyChanged();
            }
        }

        public int OperationSelectedIndex
        {
            get => _operationSelectedIndex;
            set
            {
                if (_operationSelectedIndex == value)
                    return;
                _operationSelectedIndex = value;
                OnPropertyChanged();
            }
        }

        public bool HasErrors
        {
            get => _hasErrors;
            set
            {
                if (_hasErrors == value)
                    return;
                _hasErrors = value;
                OnPropertyChanged();
            }
        }

        public bool IsButtonEnabled
        {
            get => _isButtonEnabled;
            set
            {
                if (_isButtonEnabled == value)
                    return;
                _isButtonEnabled = value;
                OnPropertyChanged();
            }
        }

        public Dictionary<string, string> Errors
        {
            get => _errors;
            private set
            {
                if (Equals(Errors, value))
                    return;
                _errors = value;
                OnPropertyChanged();
            }
        }

        public SandboxedCommand NextCommand { get; }

        public SandboxedCommand GoBackCommand { get; }

        public SandboxedCommand OpenPepAlertCommand { get; }

        public SandboxedCommand OpenSoAlertCommand { get; }

        private void GetProfessions()
        {
            // The profession list is an embedded resource in this assembly; the name must match
            // the manifest name exactly, or GetManifestResourceStream returns null instead of a
            // stream.
            var assembly = typeof(OnBoardingFinishViewModel).GetTypeInfo().Assembly;
            string file = "PelreRio.professions.json";
            // The Spanish file is chosen only when the stored LenguageSelected property's text
            // equals the Spanish enum name; any other value falls back to the English-named file.
            if (Xamarin.Forms.Application.Current.Properties["LenguageSelected"].ToString() == App.Languages.Spanish.ToString())
            {
                file = "PelreRio.profesiones.json";
            }

            using (var reader = new StreamReader(assembly.GetManifestResourceStream(file)))
            {
                var professionsItems = JsonConvert.DeserializeObject<List<Profession>>(reader.ReadToEnd());
                // Sorted by Name so the picker lists activities alphabetically; the order in the
                // JSON file is not kept.
                _activities = professionsItems.OrderBy(a => a.Name).ToList();
            }
        }

        private async Task NextClicked()
        {
            // Each flag needs its own confirmation, obliged subject first, then PEP; cancelling
            // either leaves before the loading indicator or validation, so nothing is changed.
            if (IsObligedSubject && !await _dialogService.ShowConfirmationDialogAsync(
                Languages.AppResources.Attention, Languages.AppResources.SOUserExplanation,
                Languages.AppResources.Confirm, Languages.AppResources.Cancel))
            {
                return;
            }

            if (IsPep && !await _dialogService.ShowConfirmationDialogAsync(
                Languages.AppResources.Attention, Languages.AppResources.PEPUserExplanation,
                Languages.AppResources.Confirm, Languages.AppResources.Cancel))
            {
                return;
            }

            _userDialogs.ShowLoading();
            // Disabled during validation so the command cannot run twice. On success it is
            // enabled again only once navigation has finished, so it cannot fire during it.
            IsButtonEnabled = false;
            // On failure Errors and HasErrors already describe the problems, so the button is
            // restored and the user stays on this screen.
            if (!ValidateAll())
            {
                IsButtonEnabled = true;
                _userDialogs.HideLoading();
                return;
            }

            // Only on valid input are the answers copied into the shared request, replacing
            // whatever these fields held before.
            OnboardingObject.Cuit = Cuit;
            OnboardingObject.IsPep = IsPep;
            OnboardingObject.IsObligedSubject = IsObligedSubject;
            // ValidateAll has made sure an activity was picked, so SelectedActivity is set here.
            OnboardingObject.ProfessionalActivity = SelectedActivity.Name;
            OnboardingObject.OperationObject = SelectedOperation;
            OnboardingObject.RegisteredVatPayer = IsRegisteredVatPayer;
            // Serialized after all fields are copied so the next screen receives the complete
            // request.
            string request = JsonConvert.SerializeObject(OnboardingObject);
            _userDialogs.HideLoading();
            // The JSON is URL-encoded; the receiving screen URL-decodes it, the
            // same way ApplyQueryAttributes does here.
            try
            {
                await Shell.Current.GoToAsync("/onboarding_cellphone?OnboardingObject=" + HttpUtility.UrlEncode(request));
            }
            finally
            {
                IsButtonEnabled = true;
            }
        }

        private async Task GoBack()
        {
            // Pops one level in the Shell stack without touching the request.
            await Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// Informational only: unlike the confirmation in NextClicked, this alert does not change
        /// IsPep.
        /// </summary>
        private async Task OpenPepAlert()
        {
            await _userDialogs.AlertAsync(Languages.AppResources.PEPUserExplanation, Languages.AppResources.PEPUser, Languages.AppResources.Close);
        }

        private async Task OpenSoAlert()
        {
            await _userDialogs.AlertAsync(Languages.AppResources.SOUserExplanation, Languages.AppResources.MandatorySubjet, Languages.AppResources.Close);
        }

        #region validations

        private bool ValidateAll()
        {
            // Starts from an empty map so errors fixed since the last attempt disappear.
            Errors.Clear();

            if (IsArgentinian)
            {
                // EmptyStringValidator returns true for a missing value, hence the negation; the
                // pattern is tried only on a non-empty string, since Regex.IsMatch rejects null
                // input.
                var validation = !EmptyStringValidator(Cuit, "Cuit");
                if (validation)
                {
                    // The lookahead demands at least 12 characters, then digits optionally split
                    // by single hyphens: "20-12345678-9" (13 characters) passes, "20123456789" (11
                    // digits) fails on length, and "20--1234567890" fails because a hyphen must be
                    // followed by a digit.
                    var cuitValidation = Regex.IsMatch(Cuit, @"^(?=.{12,})\d+(-\d+)*$");
                    if (!cuitValidation)
                    {
                        Errors.Add("Cuit", "El Cuit informado es inválido");
                    }
                }
            }

            // The null-conditional treats a null SelectedActivity the same as one with no Name.
            if (string.IsNullOrEmpty(SelectedActivity?.Name))
            {
                Errors.Add("SelectedActivity", Languages.AppResources.YouMustSelectAProfessionalActivity);
            }
            if (string.IsNullOrEmpty(SelectedOperation))
            {
                Errors.Add("SelectedOperation", Languages.AppResources.YouMustSelectAnOperationObject);
            }

            // Dictionary raises no change events and in-place edits never reach the Errors setter,
            // so bindings are told explicitly.
            OnPropertyChanged(nameof(Errors));
            HasErrors = Errors.Any();

            // True lets the screen advance; NextClicked relies on this to know the activity and
            // operation are set.
            return !Errors.Any();
        }

        private bool EmptyStringValidator(string toValidate, string resourceString)
        {
            // Removing first keeps Dictionary.Add from throwing on a duplicate key when the field
            // was already flagged.
            Errors.Remove(resourceString);
            bool isInvalid = string.IsNullOrEmpty(toValidate);
            if (isInvalid)
            {
                // The key doubles as a resource name: for "Cuit" the localized field label is
                // looked up and formatted into the required-field message.
                Errors.Add(resourceString, string.Format(Languages.AppResources.TheFieldXIsRequired, Languages.AppResources.ResourceManager.GetString(resourceString)));
            }

            // Returns true when the value is missing, the opposite of a pass flag.
            return isInvalid;
        }

        #endregion
    }
}
