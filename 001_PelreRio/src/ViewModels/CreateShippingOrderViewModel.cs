/*
 * Collects a delivery address and contact details for a shipping order, validates them, and
 * submits the order through the card service. InitializeAsync fills in email, phone and name from
 * app settings and offers a one-entry city list, and the bound properties then hold whatever the
 * user edits. NextCommand runs Next, which validates the form, asks for confirmation and builds a
 * ShippingOrderRequest from the properties. On a non-null response it navigates to the
 * shipping_order_status route with the tracking URL and shipping id as query values. GoBackCommand
 * pops the current page from the Shell navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Models.Card;
using PelreRio.Models.Card.PedidosYa;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class CreateShippingOrderViewModel : BaseViewModel
    {
        private readonly IAppSettings _appSettings;
        private readonly ICardService _cardService;
        private List<string>  _cities;
        private string _notificationMail;
        private string _street;
        private string _streetHeight;
        private string _floor;
        private string _apartment;
        private string _selectedCity;
        private string _phone;
        private string _name;
        private string _instructions;
        /// <summary>
        /// Keyed by property name (for example "Street") with a Spanish message. ValidateAll clears
        /// and refills this same instance rather than assigning a new dictionary.
        /// </summary>
        private Dictionary<string, string> _errors = new Dictionary<string, string>();
        private readonly IUserDialogs _userDialogs;

        public CreateShippingOrderViewModel(ILoggerService logger,  IAppSettings appSettings, ICardService cardService, IUserDialogs userDialogs) 
            : base(logger)
        {
            _appSettings = appSettings;
            _cardService = cardService;
            _userDialogs = userDialogs;
            GoBackCommand = new SandboxedCommand(GoBack);
            NextCommand = new SandboxedCommand(Next);
        }

        public List<string> Cities
        {
            get => _cities;
            set
            {
                // object.Equals compares references here, so only assigning a different list
                // instance raises a change. Adding items to the current list raises nothing.
                if(Equals(Cities, value)) return;
                _cities = value;
                OnPropertyChanged(nameof(Cities));
            }
        }

        public string NotificationMail
        {
            get => _notificationMail;
            set
            {
                // Ordinal comparison: a value that differs only in case still notifies, while
                // setting the same text again raises nothing. The other string properties use the
                // same guard.
                if (string.Equals(_notificationMail, value, StringComparison.Ordinal)) return;

                _notificationMail = value;
                OnPropertyChanged(nameof(NotificationMail));
            }
        }

        public string Street
        {
            get => _street;
            set
            {
                if(string.Equals(_street, value, StringComparison.Ordinal)) return;
                _street = value;
                OnPropertyChanged(nameof(Street));
            }
        }

        public string StreetHeight
        {
            get => _streetHeight;
            set
            {
                if(string.Equals(_streetHeight, value, StringComparison.Ordinal)) return;
                _streetHeight = value;
                OnPropertyChanged(nameof(StreetHeight));
            }
        }

        public string Floor
        {
            get => _floor;
            set
            {
                if(string.Equals(_floor, value, StringComparison.Ordinal)) return;
                _floor = value;
                OnPropertyChanged(nameof(Floor));
            }
        }

        public string Apartment
        {
            get => _apartment;
            set
            {
                if (string.Equals(_apartment, value, StringComparison.Ordinal)) return;
                _apartment = value;
                OnPropertyChanged(nameof(Apartment));
            }
        }

        public string SelectedCity
        {
            get => _selectedCity;
            set
            {
                if (string.Equals(_selectedCity, value, StringComparison.Ordinal)) return;
                _selectedCity = value;
                OnPropertyChanged(nameof(SelectedCity));
            }
        }

        public string Phone
        {
            get => _phone;
            set
            {
                if(string.Equals(_phone, value, StringComparison.Ordinal)) return;
                _phone = value;
                OnPropertyChanged(nameof(Phone));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if(string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Instructions
        {
            get => _instructions;
            set
            {
                if(string.Equals(_instructions, value, StringComparison.Ordinal)) return;
                _instructions = value;
                OnPropertyChanged(nameof(Instructions));
            }
        }

        public Dictionary<string, string> Errors
        {
            get => _errors;
            private set
            {
                if(Equals(Errors, value)) return;
                _errors = value;
                OnPropertyChanged(nameof(Errors));
            }
        }


        protected override Task InitializeAsync()
        {
            // These values come from stored settings, so any edits already made on this instance
            // are overwritten when initialization runs.
            NotificationMail = _appSettings.UserEmail;
            Phone = _appSettings.UserPhoneNumber;
            Name = _appSettings.UserName;
            // The picker can offer only this single city. SelectedCity stays null until the user
            // picks it, and ValidateAll rejects a null city.
            Cities = new List<string>
            {
                "Buenos Aires"
            };
            return base.InitializeAsync();
        }

        private SandboxedCommand _goBackCommand;
        public SandboxedCommand GoBackCommand
        {
            get => _goBackCommand;
            private set
            {
                if (Equals(_goBackCommand, value)) return;
                _goBackCommand = value;
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }

        private SandboxedCommand _nextCommand;

        public SandboxedCommand NextCommand
        {
            get => _nextCommand;
            private set
            {
                if (Equals(_nextCommand, value)) return;
                _nextCommand = value;
                OnPropertyChanged(nameof(NextCommand));
            }
        }

        private async Task GoBack()
        {
            await Shell.Current.Navigation.PopAsync();
        }

        private async Task Next()
        {
            // Validation runs before the confirmation dialog, so the user is asked to confirm only
            // a complete form. On failure, Errors already holds the messages for the view.
            if (!ValidateAll()) return;

            // Declining returns before the loading indicator is shown, so nothing needs to be
            // hidden on this path.
            if (!await _userDialogs.ConfirmAsync(AppResources.IfyouAreSurePleaseConfirm, "", AppResources.Confirm)) return;

            _userDialogs.ShowLoading();

            // Each submission gets a fresh GUID as ReferenceId. DeliveryTime is ten minutes from
            // now in UTC, in the round-trip "O" format, which ends in Z for a UTC DateTime. Street
            // "Main" with height "1234" gives AddressStreet "Main 1234". Floor "3" and Apartment
            // "B" give "Piso: 3 - Depto: B", and empty optional fields leave gaps such as "Piso:
            // - Depto: ".
            ShippingOrderRequest shippingOrderRequest = new ShippingOrderRequest
            {
                ReferenceId = Guid.NewGuid().ToString(),
                DeliveryTime = DateTime.UtcNow.AddMinutes(10).ToString("O"),
                UserId = _appSettings.UserId,
                NotificationMail = NotificationMail,
                AddressStreet = $"{Street} {StreetHeight}",
                AddressAdditional = $"Piso: {Floor} - Depto: {Apartment}",
                City = SelectedCity,
                Name = Name,
                Phone = Phone,
                Instructions = Instructions
            };

            var response = await _cardService.CreateShippingOrderAsync(shippingOrderRequest);

            // The indicator is hidden whether or not a response came back. When the response is
            // null, the method ends here with no navigation and no message.
            _userDialogs.HideLoading();

            if (response != null)
            {
                // The share URL carries its own ?, & and = characters, so it is percent-encoded
                // before going into the route query.
                // ShippingOrderStatusViewModel.ApplyQueryAttributes decodes it again with
                // HttpUtility.UrlDecode. ShippingId is inserted as is.
                var encoder = UrlEncoder.Create();
                response.ShareLocationUrl = encoder.Encode(response.ShareLocationUrl);
                _userDialogs.HideLoading();
                await Shell.Current.GoToAsync($"shipping_order_status?Url={response.ShareLocationUrl}&Id={response.ShippingId}");
            }
        }

        private bool ValidateAll()
        {
            // Clearing first means each call reports only the current problems. Each key is added
            // at most once per call, so Add never meets a duplicate.
            Errors.Clear();

            // Only these four fields are required. Floor, apartment, phone, name and instructions
            // may be empty.
            if (string.IsNullOrEmpty(NotificationMail))
            {
                Errors.Add(nameof(NotificationMail), $"El campo email es requerido");
            }
            if (string.IsNullOrEmpty(SelectedCity))
            {
                Errors.Add(nameof(SelectedCity), $"El campo ciudad es requerido");
            }
            if (string.IsNullOrEmpty(Street))
            {
                Errors.Add(nameof(Street), $"El campo calle es requerido");
            }
            if (string.IsNullOrEmpty(StreetHeight))
            {
                Errors.Add(nameof(StreetHeight), "El campo altura es requerido");
            }

            // This explicit notification is needed because the dictionary was changed in place,
            // and the Errors setter would not fire for the same instance.
            OnPropertyChanged(nameof(Errors));

            // True only when no field was rejected.
            return !Errors.Any();
        }
    }
}
