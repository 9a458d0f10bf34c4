/*
 * Holds the personal-data form of onboarding: names, identity document, gender, birth date,
 * address and country, each exposed as a change-notifying property for binding. The constructor
 * builds the commands and fills the fixed picker lists. It also loads the country list from an
 * embedded JSON resource and splits the stored user name into first and last names. Choosing a
 * country rebuilds the allowed document types and picks a default one. The next command runs
 * ValidateAll, which fills the Errors dictionary. Only when no errors remain does it build an
 * OnboardingRequest, write some values back to app settings and navigate to the finish page with
 * the serialized request in the query string.
 */
using PelreRio.Commands;
using PelreRio.Models;
using PelreRio.Settings;
using PelreRio.Services.Logger;
using PelreRio.Views.Popups;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Text.RegularExpressions;
using PelreRio.Languages;

namespace PelreRio.ViewModels.OnBoarding
{
    public class OnBoardingUserDataViewModel : BaseViewModel, IQueryAttributable
    {
        readonly IAppSettings _appSettings;

        /// <summary>
        /// Maps the localized labels shown in the document picker to the short codes sent in the
        /// request. NextClicked looks up SelectedDocumentType here, so any value DocumentTypes can
        /// offer must be a key, or the indexer throws. The SelectedCountry setter only ever offers
        /// the DNI and Passport labels, so the two fixed-text entries are never reached through it.
        /// </summary>
        public Dictionary<string, string> DocumentTypesDictionary = new Dictionary<string, string>
        {
            { AppResources.DNI, "DNI" },
            { AppResources.Passport, "PS" },
            { "Libreta cívica", "LC" },
            { "Libreta de enrolamiento", "LE" }
        };

        /// <summary>
        /// Filled once in the constructor from the embedded country resource and handed to the
        /// country popup. Items are added to the existing collection, so the private setter plays
        /// no part in loading.
        /// </summary>
        ObservableCollection<Country> _countries = new ObservableCollection<Country>();
        public ObservableCollection<Country> Countries
        {
            get => _countries;
            private set
            {
                if (Equals(Countries, value))
                {
                    return;
                }

                _countries = value;
                OnPropertyChanged(nameof(Countries));
            }
        }

        /// <summary>
        /// Backing value of the selected country. It starts as Argentina, which SelectedCountry
        /// returns until another country is assigned.
        /// </summary>
        Country _country = new Country { Name = "Argentina", ISOCode = "AR" };
        /// <summary>
        /// Private wrapper over _country. Setting it also raises the notice for SelectedCountry, so
        /// bindings on the public property refresh whichever path writes the value.
        /// </summary>
        Country _selectedCountry
        {
            get => _country;
            set
            {
                if (Equals(_country, value))
                {
                    return;
                }

                _country = value;
                OnPropertyChanged(nameof(SelectedCountry));
                OnPropertyChanged(nameof(_selectedCountry));
            }
        }

        /// <summary>
        /// Setting a country rebuilds DocumentTypes and selects a default type. Names are matched
        /// exactly against the IsMercosurOrNeighbor list: Argentina gets DNI only, the other listed
        /// countries get DNI and Passport, and any other country gets Passport only. For example,
        /// "Chile" gives [DNI, Passport] with Passport selected, "Argentina" gives [DNI] with DNI
        /// selected, and an unlisted name gives [Passport].
        /// </summary>
        public Country SelectedCountry
        {
            get => _selectedCountry;
            set
            {
                if (Equals(SelectedCountry, value))
                {
                    return;
                }

                _selectedCountry = value;
                OnPropertyChanged(nameof(SelectedCountry));

                // The assigned country must be non-null, since its Name is read here.
                if (IsMercosurOrNeighbor(_selectedCountry.Name))
                {
                    if (_selectedCountry.Name == "Argentina")
                    {
                        DocumentTypes = new ObservableCollection<string>(new List<string>
                        {
                            AppResources.DNI
                        });
                    }
                    else
                    {
                        DocumentTypes = new ObservableCollection<string>(new List<string>
                        {
                            AppResources.DNI,
                            AppResources.Passport
                        });
                    }
                }
                else
                {
                    DocumentTypes = new ObservableCollection<string>(new List<string>
                    {
                        AppResources.Passport
                    });
                }

                // Passport is selected where the country offers it, else the country's only type.
                SelectedDocumentType = DocumentTypes.Contains(AppResources.Passport) ? AppResources.Passport : DocumentTypes[0];
                // This raises the notice even when the chosen type equals the previous one, a case
                // the SelectedDocumentType setter alone skips.
                OnPropertyChanged(nameof(SelectedDocumentType));
            }
        }

        string _name = string.Empty;
        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }

                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        string _lastName = string.Empty;
        public string LastName
        {
            get => _lastName;
            set
            {
                if (string.Equals(_lastName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _lastName = value;
                OnPropertyChanged(nameof(LastName));
            }
        }

        /// <summary>
        /// Unlike Name and LastName, this starts as null; ValidateAll treats null and empty alike
        /// as missing, so the Trim in NextClicked only ever sees a non-empty value.
        /// </summary>
        string _nationalIdentifier;
        public string NationalIdentifier
        {
            get => _nationalIdentifier;
            set
            {
                if (string.Equals(_nationalIdentifier, value, StringComparison.Ordinal))
                {
                    return;
                }

                _nationalIdentifier = value;
                OnPropertyChanged(nameof(NationalIdentifier));
            }
        }

        ObservableCollection<string> _genders = new ObservableCollection<string>();
        public ObservableCollection<string> Genders
        {
            get => _genders;
            private set
            {
                if (Equals(Genders, value))
                {
                    return;
                }

                _genders = value;
                OnPropertyChanged(nameof(Genders));
            }
        }

        ObservableCollection<string> _documentTypes = new ObservableCollection<string>();
        public ObservableCollection<string> DocumentTypes
        {
            get => _documentTypes;
            private set
            {
                if (Equals(DocumentTypes, value))
                {
                    return;
                }

                _documentTypes = value;
                OnPropertyChanged(nameof(DocumentTypes));
            }
        }

        string _selectedGender;
        public string SelectedGender
        {
            get => _selectedGender;
            set
            {
                if (string.Equals(_selectedGender, value, StringComparison.Ordinal))
                {
                    return;
                }

                _selectedGender = value;
                OnPropertyChanged(nameof(SelectedGender));
            }
        }

        string _city = string.Empty;
        public string City
        {
            get => _city;
            set
            {
                if (string.Equals(_city, value, StringComparison.Ordinal))
                {
                    return;
                }

                _city = value;
                OnPropertyChanged(nameof(City));
            }
        }

        string _address = string.Empty;
        public string Address
        {
            get => _address;
            set
            {
                if (string.Equals(_address, value, StringComparison.Ordinal))
                {
                    return;
                }

                _address = value;
                OnPropertyChanged(nameof(Address));
            }
        }

        /// <summary>
        /// Starts as null; ValidateAll requires it to be present and made of digits only.
        /// </summary>
        string _postalCode;
        public string PostalCode
        {
            get => _postalCode;
            set
            {
                if (string.Equals(_postalCode, value, StringComparison.Ordinal))
                {
                    return;
                }

                _postalCode = value;
                OnPropertyChanged(nameof(PostalCode));
            }
        }

        bool _isArgentina;
        public bool IsArgentina
        {
            get => _isArgentina;
            set
            {
                if (_isArgentina == value)
                {
                    return;
                }

                _isArgentina = value;
                OnPropertyChanged(nameof(IsArgentina));
            }
        }

        int _countrySelectedIndex;
        public int CountrySelectedIndex
        {
            get => _countrySelectedIndex;
            set
            {
                if (_countrySelectedIndex == value)
                {
                    return;
                }

                _countrySelectedIndex = value;
                OnPropertyChanged(nameof(CountrySelectedIndex));
            }
        }


        int _genderSelectedIndex;
        public int GenderSelectedIndex
        {
            get => _genderSelectedIndex;
            set
            {
                if (_genderSelectedIndex == value)
                {
                    return;
                }

                _genderSelectedIndex = value;
                OnPropertyChanged(nameof(GenderSelectedIndex));
            }
        }

        int _selectedDocumentTypeIndex;
        public int SelectedDocumentTypeIndex
        {
            get => _selectedDocumentTypeIndex;
            set
            {
                if (_selectedDocumentTypeIndex == value)
                {
                    return;
                }

                _selectedDocumentTypeIndex = value;
                OnPropertyChanged(nameof(SelectedDocumentTypeIndex));
            }
        }

        string _selectedDocumentType;
        public string SelectedDocumentType
        {
            get => _selectedDocumentType;
            set
            {
                if (string.Equals(_selectedDocumentType, value, StringComparison.Ordinal))
                {
                    return;
                }

                _selectedDocumentType = value;
                OnPropertyChanged(nameof(SelectedDocumentType));
            }
        }

        List<string> _userTypes = new List<string>();
        public List<string> UserTypes
        {
            get => _userTypes;
            set
            {
                if (Equals(UserTypes, value))
                {
                    return;
                }

                _userTypes = value;
                OnPropertyChanged(nameof(UserTypes));
            }
        }

        string _userTypeSelected;
        public string UserTypeSelected
        {
            get => _userTypeSelected;
            set
            {
                if (string.Equals(_userTypeSelected, value, StringComparison.Ordinal))
                {
                    return;
                }

                _userTypeSelected = value;
                OnPropertyChanged(nameof(UserTypeSelected));
            }
        }

        int _defaultUserTypeSelected;
        public int DefaultUserTypeSelected
        {
            get => _defaultUserTypeSelected;
            set
            {
                if (_defaultUserTypeSelected == value)
                {
                    return;
                }

                _defaultUserTypeSelected = value;
                OnPropertyChanged(nameof(DefaultUserTypeSelected));
            }
        }

        /// <summary>
        /// Not checked by ValidateAll and not copied into the request; NextClicked only normalises
        /// it in place.
        /// </summary>
        string _phoneNumber;
        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                if (string.Equals(_phoneNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                _phoneNumber = value;
                OnPropertyChanged(nameof(PhoneNumber));
            }
        }

        /// <summary>
        /// Mirrors whether Errors held any entry after the last ValidateAll run.
        /// </summary>
        bool _hasErrors;
        public bool HasErrors
        {
            get => _hasErrors;
            set
            {
                if (_hasErrors == value)
                {
                    return;
                }

                _hasErrors = value;
                OnPropertyChanged(nameof(HasErrors));
            }
        }

        /// <summary>
        /// Set in the constructor to a fixed default; ValidateAll applies no check to it.
        /// </summary>
        DateTime _birthDate;
        public DateTime BirthDate
        {
            get => _birthDate;
            set
            {
                if (DateTime.Equals(_birthDate, value))
                {
                    return;
                }

                _birthDate = value;
                OnPropertyChanged(nameof(BirthDate));
                OnPropertyChanged("");
            }
        }

        DateTime _minBirthDate;
        /// <summary>
        /// Recomputed from DateTime.Today on every read as three years back, so the limit moves
        /// forward as days pass; the _minBirthDate field above is not read by it.
        /// </summary>
        public DateTime MinBirthDate => DateTime.Today.AddYears(-3);

        /// <summary>
        /// Keyed by field name, with the localized message as the value. It is a plain Dictionary,
        /// so in-place changes raise no notice on their own; ValidateAll raises one for Errors
        /// after filling it.
        /// </summary>
        Dictionary<string, string> _Errors = new Dictionary<string, string>();
        public Dictionary<string, string> Errors
        {
            get => _Errors;
            private set
            {
                if (Equals(Errors, value))
                {
                    return;
                }

                _Errors = value;
                OnPropertyChanged(nameof(Errors));
            }
        }

        SandboxedCommand _SandboxedCommand;
        public SandboxedCommand NextCommand
        {
            get => _SandboxedCommand;
            private set
            {
                if (Equals(_SandboxedCommand, value))
                {
                    return;
                }

                _SandboxedCommand = value;
                OnPropertyChanged(nameof(NextCommand));
            }

        }

        SandboxedCommand _GoBackCmd;
        public SandboxedCommand GoBackCommand
        {
            get => _GoBackCmd;
            private set
            {
                if (Equals(_GoBackCmd, value))
                {
                    return;
                }

                _GoBackCmd = value;
                OnPropertyChanged(nameof(GoBackCommand));
            }

        }


        SandboxedCommand _selectCountryCommand;
        public SandboxedCommand SelectCountryCommand
        {
            get => _selectCountryCommand;
            private set
            {
                if (Equals(_selectCountryCommand, value))
                {
                    return;
                }

                _selectCountryCommand = value;
                OnPropertyChanged(nameof(SelectCountryCommand));
            }
        }


        /// <summary>
        /// Builds the commands, fills the fixed picker lists and loads the countries before
        /// deriving names from the stored user name. The name split needs _appSettings.UserName to
        /// be non-null.
        /// </summary>
        public OnBoardingUserDataViewModel(ILoggerService loggerService, IAppSettings appSettings) : base(loggerService)
        {
            _appSettings = appSettings;
            NextCommand = new SandboxedCommand(NextClicked);
            GoBackCommand = new SandboxedCommand(GoBack);
            SelectCountryCommand = new SandboxedCommand(SelectCountry);
            _appSettings.IsFromOverlay = false;

            UserTypes = new List<string>
            {
                AppResources.Student,
                AppResources.Turist,
                AppResources.Foregin
            };

            Genders = new ObservableCollection<string>
            {
                "M",
                "F"
            };

            DocumentTypes = new ObservableCollection<string>
            {
                AppResources.DNI
            };

            // Reads the embedded resource by its full manifest name. Each entry becomes a Country
            // whose ISOCode is taken from the entry's CountryEmoji field, and NextClicked later
            // passes that value to RegionInfo.
            using (StreamReader r = new StreamReader(typeof(OnBoardingUserDataViewModel).GetTypeInfo().Assembly.GetManifestResourceStream("PelreRio.countries_phone_prefix.json")))
            {
                string json = r.ReadToEnd();
                List<CountryCode> items = JsonConvert.DeserializeObject<List<CountryCode>>(json);
                foreach (var item in items)
                {
                    Countries.Add(new Country { Name = item.CountryName, ISOCode = item.CountryEmoji });
                }
            }

            BirthDate = new DateTime(2000, 1, 1);

            // The last space-separated word becomes LastName and the rest, rejoined with single
            // spaces, becomes Name. For "first middle last" this gives Name "first middle" and
            // LastName "last". A single word goes wholly to LastName with Name empty, which
            // ValidateAll then reports as missing.
            var splittedName = _appSettings.UserName.Split(' ');
            LastName = splittedName[splittedName.Length - 1];
            var restOfName = string.Join(" ", splittedName.Take(splittedName.Length - 1));
            Name = restOfName;
        }

        #region methods

        /// <summary>
        /// Navigation happens only when ValidateAll finds no errors; otherwise the messages stay in
        /// Errors for the view to show.
        /// </summary>
        async Task NextClicked()
        {
            if (!ValidateAll())
            {
                return;
            }

            // The number is written back to the property with a leading plus and no spaces, so "54
            // 11 1234" becomes "+54111234" and a null number becomes "+".
            PhoneNumber = "+" + PhoneNumber;
            PhoneNumber = PhoneNumber.Replace(" ", "");

            RegionInfo regInfo;
            // RegionInfo throws for a code it does not recognise, so an unknown ISOCode falls back
            // to "AR". In that case the request's ISOCode3 is the fallback's three-letter code,
            // while Country and ISOCode still carry the selected country.
            try
            {
                regInfo = new RegionInfo(_selectedCountry.ISOCode);
            }
            catch (Exception)
            {
                regInfo = new RegionInfo("AR");
            }

            // NationalIdentifier is trimmed only here; the settings below receive it as typed.
            // DocumentType is the short code looked up from the displayed label.
            var request = new OnboardingRequest
            {
                Name = Name,
                LastName = LastName,
                NationalIdentifier = NationalIdentifier.Trim(),
                DocumentType = DocumentTypesDictionary[SelectedDocumentType],
                Country = SelectedCountry.Name,
                ISOCode = SelectedCountry.ISOCode,
                City = City,
                Address = Address,
                ZipCode = PostalCode,
                Gender = SelectedGender,
                BirthDate = BirthDate,
                ISOCode3 = regInfo.ThreeLetterISORegionName
            };

            // Settings are updated before navigation starts. UserName is rebuilt as Name, a space
            // and LastName, which reverses the constructor's split.
            _appSettings.UserAddress = Address;
            _appSettings.UserName = Name + " " + LastName;
            _appSettings.UserIdNumber = NationalIdentifier;
            _appSettings.Gender = SelectedGender;

            var serializedObject = JsonConvert.SerializeObject(request);
            // The JSON goes into the query string URL-encoded. The finish page must parse it from the
            // "OnboardingObject" attribute.
            await Shell.Current.GoToAsync($"/onboarding_userdatafinish?OnboardingObject={System.Web.HttpUtility.UrlEncode(serializedObject)}");
        }

        async Task SelectCountry()
        {
            await PopupNavigation.Instance.PushAsync(new SelectCountryPopupPage(Countries));
        }

        async Task GoBack()
        {
            await Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// Query values passed to this page are ignored.
        /// </summary>
        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
        }

        /// <summary>
        /// Starts from an empty Errors and adds at most one entry per failing field; returns true
        /// only when nothing was added. Name and LastName must be one or more letters or whitespace
        /// characters in any script, so "ab cd" passes and "ab2" fails with the no-numbers message.
        /// </summary>
        bool ValidateAll()
        {
            Errors.Clear();

            EmptyStringValidator(NationalIdentifier, "NationalIdentifier");
            EmptyStringValidator(City, "City");
            EmptyStringValidator(Address, "Address");

            if (string.IsNullOrEmpty(Name))
            {
                Errors.Remove("Name");
                Errors.Add("Name", string.Format(AppResources.TheFieldXIsRequired, AppResources.ResourceManager.GetString("Name")));
            }
            else if (!Regex.IsMatch(Name, @"^[\p{L}\s]+$"))
            {
                Errors.Remove("Name");
                Errors.Add("Name", AppResources.CannotUseNumbersInThisField);
            }

            if (string.IsNullOrEmpty(LastName))
            {
                Errors.Remove("LastName");
                Errors.Add("LastName", string.Format(AppResources.TheFieldXIsRequired, AppResources.ResourceManager.GetString("LastName")));
            }
            else if (!Regex.IsMatch(LastName, @"^[\p{L}\s]+$"))
            {
                Errors.Remove("LastName");
                Errors.Add("LastName", AppResources.CannotUseNumbersInThisField);
            }

            // EmptyStringValidator returns true for a missing value, so the digit check runs only
            // when a postal code is present: "1425" passes and "C1425" fails. This message is
            // fixed text rather than a localized resource.
            if (!EmptyStringValidator(PostalCode, "PostalCode"))
            {
                if (!Regex.IsMatch(PostalCode, @"^\d+$"))
                {
                    Errors.Add("PostalCode", "El campo sólo acepta números");
                }
            }

            if (string.IsNullOrEmpty(SelectedGender))
            {
                Errors.Add("SelectedGender", AppResources.YouMustSelectAGender);
            }

            if (SelectedCountry == null)
            {
                Errors.Add("SelectedCountry", AppResources.YouMustSelectACountry);
            }

            // Errors was changed in place, so its notice is raised here for bindings to read it
            // again.
            OnPropertyChanged(nameof(Errors));
            HasErrors = Errors.Any();

            return !Errors.Any();
        }

        /// <summary>
        /// Exact, case-sensitive match against the listed names, which have to equal the
        /// Country.Name values loaded from the resource. The long forms for Venezuela and Bolivia
        /// must appear exactly as written.
        /// </summary>
        bool IsMercosurOrNeighbor(string country)
        {
            var closeCountries = new List<string> { "Argentina", "Brazil", "Paraguay", "Uruguay", "Venezuela, Bolivarian Republic of Venezuela", "Bolivia, Plurinational State of", "Chile", "Colombia", "Ecuador", "Guyana", "Peru", "Suriname" };
            return closeCountries.Contains(country);
        }

        /// <summary>
        /// Drops any earlier entry for the key, then records a required-field message whose field
        /// label is read from the resource of the same name. Returns true when the value is null or
        /// empty, meaning the check failed.
        /// </summary>
        bool EmptyStringValidator(string toValidate, string resourceString)
        {
            Errors.Remove(resourceString);
            var isEmpty = string.IsNullOrEmpty(toValidate);
            if (isEmpty)
            {
                Errors.Add(resourceString, string.Format(AppResources.TheFieldXIsRequired, AppResources.ResourceManager.GetString(resourceString)));
            }

            return isEmpty;
        }
        #endregion
    }
}
