/*
 * Drives a card-payment form that recharges an amount passed in through Shell navigation.
 * ApplyQueryAttributes sets Amount from the URL-decoded query, and InitializeAsync fills the brand
 * picker from the payment methods the transaction service returns. NextCommand runs NextClicked,
 * which checks every field through ValidateAll and asks the user to confirm. It then builds a
 * PaymentRequest from the bound fields, the selected brand's id, the client IP and stored user
 * settings, and sends it with the amount stripped of separators. Only a true result moves on to
 * the success page; GoBackCommand returns one level.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Web;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Helpers;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Xamarin.Forms;



namespace PelreRio.ViewModels.Transactions
{
    public class MacroInsertCardForPaymentViewModel : BaseViewModel, IQueryAttributable
    {
        private readonly ITransactionService _transactionService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Converts the Birthday picker value into the date format placed in the card data.
        /// </summary>
        private readonly IDateHelper _dateHelper;

        private string cardNumber;
        private string dueDate;
        private string securityCode;
        private string nationalIdentifier;
        private string email;
        private string birthday;
        private string documentType;
        private string cardHolder;
        private string amount;
        private string typeSelected;
        private int indexTypeSelected;
        private string cardBrandSelected;
        private int indexCardBrandSelected;
        /// <summary>
        /// Choices for the document-type picker; the chosen text arrives through TypeSelected and
        /// is sent as TipoDocumento.
        /// </summary>
        private List<string> documentTypes = new List<string> { "DNI", "LC", "LE" };
        /// <summary>
        /// Starts with a placeholder entry at index 0; InitializeAsync appends real brand names
        /// after it, and ValidateAll treats the placeholder as no selection.
        /// </summary>
        private ObservableCollection<string> cardBrand = new ObservableCollection<string> { "Seleccione una marca" };
        /// <summary>
        /// Full method list kept after InitializeAsync so GetPaymentMethodId can map the chosen
        /// brand name back to its id.
        /// </summary>
        private List<PaymentMethodDto> paymentMethods = new List<PaymentMethodDto>();
        /// <summary>
        /// Field name mapped to the message for each failed check; the view reads it through
        /// Errors.
        /// </summary>
        private Dictionary<string, string> errors = new Dictionary<string, string>();
        private SandboxedCommand nextCommand;
        private SandboxedCommand goBackCommand;

        public MacroInsertCardForPaymentViewModel(
            ILoggerService loggerService,
            ITransactionService transactionService,
            IAppSettings appSettings,
            IUserDialogs userDialogs,
            IDateHelper dateHelper
            ) : base(loggerService)
        {
            _transactionService = transactionService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            _dateHelper = dateHelper;

            NextCommand = new SandboxedCommand(NextClicked);
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        /// <summary>
        /// Shows the loading dialog while the payment methods are fetched, then copies each
        /// method's name into CardBrand except the one named DEBIN, so that method cannot be picked
        /// on this form. The base initialization runs only after the picker is filled.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            _userDialogs.ShowLoading();
            PaymentMethods = await _transactionService.GetPaymentMethodsAsync();
            foreach (var method in PaymentMethods)
            {
                if (method.Name != "DEBIN")
                {
                    CardBrand.Add(method.Name);
                }
            }
            _userDialogs.HideLoading();
            await base.InitializeAsync();
        }

        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            // The amount arrives URL-encoded in the navigation query under the key Amount and is
            // stored as text; NextClicked later strips its separators rather than parsing it as a
            // number.
            Amount = HttpUtility.UrlDecode(query["Amount"]);
        }

        #region Bindable properties

        public string CardNumber
        {
            get => cardNumber;
            set
            {
                // Ordinal comparison skips the change notification when the text is unchanged; the
                // other string properties below follow the same pattern.
                if (string.Equals(cardNumber, value, StringComparison.Ordinal))
                    return;

                cardNumber = value;
                OnPropertyChanged();
            }
        }

        public string DueDate
        {
            get => dueDate;
            set
            {
                if (string.Equals(dueDate, value, StringComparison.Ordinal))
                    return;

                dueDate = value;
                OnPropertyChanged();
            }
        }

        public string SecurityCode
        {
            get => securityCode;
            set
            {
                if (string.Equals(securityCode, value, StringComparison.Ordinal))
                    return;

                securityCode = value;
                OnPropertyChanged();
            }
        }

        public string NationalIdentifier
        {
            get => nationalIdentifier;
            set
            {
                if (string.Equals(nationalIdentifier, value, StringComparison.Ordinal))
                    return;

                nationalIdentifier = value;
                OnPropertyChanged();
            }
        }

        public string Email
        {
            get => email;
            set
            {
                if (string.Equals(email, value, StringComparison.Ordinal))
                    return;

                email = value;
                OnPropertyChanged();
            }
        }

        public string Birthday
        {
            get => birthday;
            set
            {
                if (string.Equals(birthday, value, StringComparison.Ordinal))
                    return;

                birthday = value;
                OnPropertyChanged();
            }
        }

        public string DocumentType
        {
            get => documentType;
            set
            {
                if (string.Equals(documentType, value, StringComparison.Ordinal))
                    return;

                documentType = value;
                OnPropertyChanged();
            }
        }

        public string CardHolder
        {
            get => cardHolder;
            set
            {
                if (string.Equals(cardHolder, value, StringComparison.Ordinal))
                    return;

                cardHolder = value;
                OnPropertyChanged();
            }
        }

        public string Amount
        {
            get => amount;
            set
            {
                if (string.Equals(amount, value, StringComparison.Ordinal))
                    return;

                amount = value;
                OnPropertyChanged();
            }
        }

        public string TypeSelected
        {
            get => typeSelected;
            set
            {
                if (string.Equals(typeSelected, value, StringComparison.Ordinal))
                    return;

                typeSelected = value;
                OnPropertyChanged();
            }
        }

        public int IndexTypeSelected
        {
            get => indexTypeSelected;
            set
            {
                if (indexTypeSelected == value)
                    return;

                indexTypeSelected = value;
                OnPropertyChanged();
            }
        }

        public string CardBrandSelected
        {
            get => cardBrandSelected;
            set
            {
                if (string.Equals(cardBrandSelected, value, StringComparison.Ordinal))
                    return;

                cardBrandSelected = value;
                OnPropertyChanged();
            }
        }

        public int IndexCardBrandSelected
        {
            get => indexCardBrandSelected;
            set
            {
                if (indexCardBrandSelected == value)
                    return;

                indexCardBrandSelected = value;
                OnPropertyChanged();
            }
        }

        public List<string> DocumentTypes
        {
            get => documentTypes;
            set
            {
                // object.Equals compares the lists by reference, so a different list holding the
                // same items still raises a notification.
                if (Equals(DocumentTypes, value))
                    return;

                documentTypes = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<string> CardBrand
        {
            get => cardBrand;
            set
            {
                if (Equals(CardBrand, value))
                    return;

                cardBrand = value;
                OnPropertyChanged();
            }
        }

        public List<PaymentMethodDto> PaymentMethods
        {
            get => paymentMethods;
            set
            {
                if (Equals(PaymentMethods, value))
                    return;

                paymentMethods = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// The setter is private, and ValidateAll clears and refills this same dictionary, so the
        /// reference never changes and this setter's notification never fires during validation.
        /// </summary>
        public Dictionary<string, string> Errors
        {
            get => errors;
            private set
            {
                if (Equals(Errors, value))
                    return;

                errors = value;
                OnPropertyChanged();
            }
        }

        public SandboxedCommand NextCommand
        {
            get => nextCommand;
            private set
            {
                if (Equals(nextCommand, value))
                    return;

                nextCommand = value;
                OnPropertyChanged();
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
                OnPropertyChanged();
            }
        }
        #endregion
        /// <summary>
        /// Resolves this device's host name through DNS and returns the first IPv4 address in the
        /// list, skipping IPv6 entries; it throws when the host has no IPv4 address at all.
        /// </summary>
        public string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("No dispositivos con direccion IPv4 encontrados!");
        }


        /// <summary>
        /// Linear scan of PaymentMethods for an exact, case-sensitive name match; returns that
        /// method's id, or 0 when no method has that name, as with the placeholder entry.
        /// </summary>
        public int GetPaymentMethodId(string paymentMethod)
        {
            int paymentMethodIdAux = 0;
            foreach (var method in PaymentMethods)
            {
                if (method.Name.Equals(paymentMethod))
                {
                    paymentMethodIdAux = method.PaymentMethodId;
                    break;
                }
            }
            return paymentMethodIdAux;
        }

        /// <summary>
        /// Asks the transaction service for the client's IP address, which NextClicked stores in
        /// IPCliente.
        /// </summary>
        private async Task<string> GetClientIpAddress()
        {
            return await _transactionService.GetIpClientAddressAsync();
        }

        /// <summary>
        /// Order matters: validation and the confirmation dialog both return early before the
        /// loading dialog appears, so a rejected form or a No answer leaves nothing to hide. After
        /// that, the request is assembled step by step and sent once. HideLoading runs after the
        /// call returns, and navigation happens only when RechargeCardAsync reports true; otherwise
        /// the user stays on the filled form.
        /// </summary>
        private async Task NextClicked()
        {
            if (!ValidateAll())
            {
                return;
            }
            // The dollar sign before the interpolation hole is literal text, so an Amount of
            // 1.500,00 is shown as $1.500,00.
            if (!await _userDialogs.ConfirmAsync($"¿Confirma que desea cargar ${Amount}?", "PelreRio", "Si", "No"))
            {
                return;
            }

            _userDialogs.ShowLoading();

            // DueDate must be "MM/YY" or "MM/YYYY": month before the slash, year after. ValidateAll
            // rejects a value without a slash before the loading dialog is shown.
            var cardDto = new CardDto
            {
                TipoDocumento = TypeSelected,
                DocumentoTitular = NationalIdentifier,
                TitularTarjeta = CardHolder,
                FechaNacimientoTitular = _dateHelper.DatePickerToMacroclickFormatDate(birthday),
                NumeroPuertaResumen = "20",
                Email = Email,
                NumeroTarjeta = CardNumber,
                CodigoTarjeta = SecurityCode,
                AñoVencimiento = DueDate.Split('/')[1],
                MesVencimiento = DueDate.Split('/')[0]
            };

            // MedioPagoId comes from the brand name picked in CardBrand; AceptaHabeasData and
            // AceptTerminosyCondiciones are set to true on every request.
            var paymentObject = new PaymentDto()
            {
                DatosTarjeta = cardDto,
                AceptaHabeasData = true,
                AceptTerminosyCondiciones = true,
                CantidadCuotas = 1,
                MedioPagoId =
                    GetPaymentMethodId(cardBrandSelected)
            };

            paymentObject.IPCliente =
                await GetClientIpAddress();

            // Removes every dot and comma without parsing, so 1.500,50 becomes 150050 and 1500
            // stays 1500; the remaining digits are passed to RechargeCardAsync as the amount text.
            var amountMacroclickFormat = Amount.Replace(".", string.Empty).Replace(",", string.Empty);

            // int.Parse requires the UserId and NewCardId settings to hold integer text; any other
            // text throws FormatException here.
            var payer = new Payer()
            {
                UserId = int.Parse(_appSettings.UserId),
                UserIdNumber = _appSettings.UserIdNumber,
                CardId = int.Parse(_appSettings.NewCardId)
            };

            var paymentRequest = new PaymentRequest()
            {
                Payment = paymentObject,
                Payer = payer
            };
            
            var result = await _transactionService.RechargeCardAsync(amountMacroclickFormat, paymentRequest);
            
            _userDialogs.HideLoading();

            if (result)
            {
                await Shell.Current.GoToAsync("/successful_payment");
            }
        }

        /// <summary>
        /// Rebuilds Errors from scratch and returns true only when every required field is filled.
        /// Only emptiness is checked, apart from the slash the expiry date needs.
        /// </summary>
        private bool ValidateAll()
        {
            // Clearing rather than replacing keeps the same dictionary instance that the view is
            // bound to.
            Errors.Clear();
            if (string.IsNullOrEmpty(CardNumber))
                Errors.Add(nameof(CardNumber), "El campo número de tarjeta es requerido");

            // The placeholder text counts as unselected, so the user must pick a real brand.
            if (string.IsNullOrEmpty(CardBrandSelected) || CardBrandSelected.Equals("Seleccione una marca"))
                Errors.Add(nameof(CardBrandSelected), "El campo marca de tarjeta es requerido");

            if (string.IsNullOrEmpty(DueDate) || !DueDate.Contains("/"))
                Errors.Add(nameof(DueDate), "El campo fecha de vencimiento es requerido");

            if (string.IsNullOrEmpty(SecurityCode))
                Errors.Add(nameof(SecurityCode), "El campo es requerido");

            if (string.IsNullOrEmpty(CardHolder))
                Errors.Add(nameof(CardHolder), "El campo es requerido");

            if (string.IsNullOrEmpty(NationalIdentifier))
                Errors.Add(nameof(NationalIdentifier), "El campo es requerido");

            if (string.IsNullOrEmpty(TypeSelected))
                Errors.Add(nameof(TypeSelected), "El campo es requerido");

            if (string.IsNullOrEmpty(Birthday))
                Errors.Add(nameof(Birthday), "El campo es requerido");

            if (string.IsNullOrEmpty(Email))
                Errors.Add(nameof(Email), "El campo es requerido");

            // Needed because the dictionary is changed in place, so no setter raises the change;
            // without it the view would keep showing the previous messages.
            OnPropertyChanged("Errors");

            // True only when none of the checks above added an entry.
            return !Errors.Any();
        }

        private async Task GoBack()
        {
            // The route .. navigates back one level in the Shell stack.
            await Shell.Current.GoToAsync("..");
        }
    }
}
