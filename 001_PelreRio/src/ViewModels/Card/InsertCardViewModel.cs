/*
 * Lets a signed-in user link a physical card by typing its number and a fourth-line code,
 * optionally with a promotion code. As the number is typed, the CardNumber setter splits it into
 * four display groups. NextClicked runs ValidateAll first and sends the link request only when no
 * errors are left. It then stores the new card id in the app settings and asks whether to go to
 * PIN generation or to the card details. A promotion code arrives from the popup as a
 * "SetPromotionalCode" message handled in RegisterMessages; a dynamic-link code stored in settings
 * overrides it when the request is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Languages;
using PelreRio.Models.Card.Prisma;
using PelreRio.Sandbox;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.Utilities;
using PelreRio.ViewModels.PopUps;
using PelreRio.Views.Popups;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace PelreRio.ViewModels.Card
{
    public class InsertCardViewModel : BaseViewModel
    {
        private readonly ICardService _cardService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private string cardNumber;
        /// <summary>
        /// Private mirror of CardNumber that also raises CardNumber's change notification, so a
        /// write through either name refreshes bindings on the public property.
        /// </summary>
        private string _cardNumber
        {
            get => cardNumber;
            set
            {
                if (string.Equals(cardNumber, value, StringComparison.Ordinal))
                    return;
                cardNumber = value;

                OnPropertyChanged(nameof(CardNumber));
                OnPropertyChanged(nameof(_cardNumber));
            }
        }
        /// <summary>
        /// The setter expects the spaced form "dddd dddd dddd dddd". The group indexes 5, 10 and 15
        /// skip the separating spaces, and each length band rewrites only the group being typed and
        /// clears the group after it.
        /// </summary>
        public string CardNumber
        {
            get => _cardNumber;
            set
            {
                if (string.Equals(CardNumber, value, StringComparison.Ordinal))
                    return;
                _cardNumber = value;

                // Trace: "1234 56" has length 7, so it falls in the second band and SecondNumbers
                // becomes "56" while ThirdNumbers is cleared. "1234 5678 9012 3456" has length 19,
                // so it lands in the final branch and FourthNumbers becomes "3456".
                if (value.Length <= 4)
                {
                    FirstNumbers = value.Substring(0, value.Length).Trim();
                    SecondNumbers = string.Empty;
                }
                else if (value.Length <= 9)
                {
                    SecondNumbers = value.Substring(5).Trim();
                    ThirdNumbers = string.Empty;
                }
                else if (value.Length <= 14)
                {
                    ThirdNumbers = value.Substring(10).Trim();
                    FourthNumbers = string.Empty;
                }
                else
                {
                    FourthNumbers = value.Substring(15).Trim();
                }
                OnPropertyChanged(nameof(CardNumber));
            }
        }


        private string _dueDate;
        public string DueDate
        {
            get => _dueDate;
            set
            {
                if (string.Equals(_dueDate, value, StringComparison.Ordinal))
                    return;

                _dueDate = value;
                OnPropertyChanged(nameof(DueDate));
            }
        }
        private string _securityCode;
        public string SecurityCode
        {
            get => _securityCode;
            set
            {
                if (string.Equals(_securityCode, value, StringComparison.Ordinal))
                    return;

                _securityCode = value;
                OnPropertyChanged(nameof(SecurityCode));
            }
        }
        private string _firstNumbers;
        public string FirstNumbers
        {
            get => _firstNumbers;
            set
            {
                if (string.Equals(_firstNumbers, value, StringComparison.Ordinal))
                    return;

                _firstNumbers = value;
                OnPropertyChanged(nameof(FirstNumbers));
            }
        }
        private string _secondNumbers;
        public string SecondNumbers
        {
            get => _secondNumbers;
            set
            {
                if (string.Equals(_secondNumbers, value, StringComparison.Ordinal))
                    return;

                _secondNumbers = value;
                OnPropertyChanged(nameof(SecondNumbers));
            }
        }
        private string _thirdNumbers;
        public string ThirdNumbers
        {
            get => _thirdNumbers;
            set
            {
                if (string.Equals(_thirdNumbers, value, StringComparison.Ordinal))
                    return;

                _thirdNumbers = value;
                OnPropertyChanged(nameof(ThirdNumbers));
            }
        }
        private string _fourthNumbers;
        public string FourthNumbers
        {
            get => _fourthNumbers;
            set
            {
                if (string.Equals(_fourthNumbers, value, StringComparison.Ordinal))
                    return;

                _fourthNumbers = value;
                OnPropertyChanged(nameof(FourthNumbers));
            }
        }
        private string _userName;
        public string UserName
        {
            get => _userName;
            set
            {
                if (string.Equals(_userName, value, StringComparison.Ordinal))
                    return;

                _userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }
        private string _fourthLineCode;
        public string FourthLineCode
        {
            get => _fourthLineCode;
            set
            {
                if (string.Equals(_fourthLineCode, value, StringComparison.Ordinal))
                    return;

                _fourthLineCode = value;
                OnPropertyChanged(nameof(FourthLineCode));
            }
        }
        private string _promotianalCode;
        public string PromotianalCode
        {
            get => _promotianalCode;
            set
            {
                if (string.Equals(_promotianalCode, value, StringComparison.Ordinal))
                    return;

                _promotianalCode = value;
                OnPropertyChanged(nameof(PromotianalCode));
            }
        }
        private bool _hasPromotionalCode;
        public bool HasPromotionalCode
        {
            get => _hasPromotionalCode;
            set
            {
                if (_hasPromotionalCode == value)
                    return;

                _hasPromotionalCode = value;
                OnPropertyChanged(nameof(HasPromotionalCode));
            }
        }
        /// <summary>
        /// Keys are property names such as "CardNumber", so the view can show one message per
        /// field; ValidateAll empties and refills this same instance.
        /// </summary>
        private Dictionary<string, string> _errors = new Dictionary<string, string>();
        public Dictionary<string, string> Errors
        {
            get => _errors;
            private set
            {
                if (Equals(Errors, value))
                    return;
                _errors = value;
                OnPropertyChanged(nameof(Errors));
            }
        }

        /// <summary>
        /// True when no dynamic-link promotion code is stored in settings, and false once one is
        /// present.
        /// </summary>
        public bool IsDynamicLinkUser { get => string.IsNullOrEmpty(_appSettings.DynamicLinksPromCode); }
        private SandboxedCommand nextCommand;
        public SandboxedCommand NextCommand
        {
            get => nextCommand;
            private set
            {
                if (Equals(nextCommand, value))
                    return;

                nextCommand = value;
                OnPropertyChanged(nameof(NextCommand));
            }
        }
        private SandboxedCommand goBackCommand;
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
        private SandboxedCommand openCardSerialNumberPopupCommand;
        public SandboxedCommand OpenCardSerialNumberPopupCommand
        {
            get => openCardSerialNumberPopupCommand;
            private set
            {
                if (Equals(openCardSerialNumberPopupCommand, value))
                    return;

                openCardSerialNumberPopupCommand = value;
                OnPropertyChanged(nameof(OpenCardSerialNumberPopupCommand));
            }
        }
        private SandboxedCommand openPromotionalCodePopUpCommand;
        public SandboxedCommand OpenPromotionalCodePopUpCommand
        {
            get => openPromotionalCodePopUpCommand;
            set
            {
                if (Equals(openPromotionalCodePopUpCommand, value))
                    return;

                openPromotionalCodePopUpCommand = value;
                OnPropertyChanged(nameof(OpenPromotionalCodePopUpCommand));
            }
        }

        public InsertCardViewModel(ILoggerService loggerService,
                                    ICardService cardService,
                                    IAppSettings appSettings,
                                    IUserDialogs userDialogs) : base(loggerService)
        {
            _cardService = cardService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            NextCommand = new SandboxedCommand(NextClicked);
            GoBackCommand = new SandboxedCommand(GoBack);
            OpenCardSerialNumberPopupCommand = new SandboxedCommand(OpenCardSerialNumberPopup);
            UserName = _appSettings.UserName;
            OpenPromotionalCodePopUpCommand = new SandboxedCommand(OpenPromotionalCodePopUp);
            // Subscribed here and again each time the page appears, so a promo code chosen in the
            // popup lands here until UnSubscribeMessages is called.
            RegisterMessages();
        }

        /// <summary>
        /// Handler for NextCommand. Nothing is sent unless ValidateAll passes. If LinkCardWithUser
        /// throws, the exception leaves the method after the loader is hidden, so neither
        /// navigation below runs.
        /// </summary>
        private async Task NextClicked()
        {
            if (!ValidateAll())
                return;
            _userDialogs.ShowLoading();
            try
            {
                // A code from a dynamic link replaces whatever the popup supplied, so the link's
                // code always wins when both exist.
                if (!string.IsNullOrEmpty(_appSettings.DynamicLinksPromCode))
                    PromotianalCode = _appSettings.DynamicLinksPromCode;

                // Pan is the typed number with its spaces stripped. LastFour reuses the fourth
                // display group that the CardNumber setter filled.
                var request = new LinkCard
                {
                    Pan = CardNumber.Replace(" ", ""),
                    CardHolderId = _appSettings.UserIdNumber,
                    LastFour = FourthNumbers,
                    FourthLineCode = FourthLineCode,
                    PromotionCode = PromotianalCode,
                };
                string newCardId = await _cardService.LinkCardWithUser(request);
                // These settings are read elsewhere, for example by the cash-in screen, which
                // treats an empty NewCardId as having no card. HasVirtualCard false marks this
                // card as physical.
                _appSettings.NewCardId = newCardId;
                _appSettings.HasVirtualCard = false;
            }
            finally
            {
                // Loading stays on during the link call and is hidden even if it throws.
                _userDialogs.HideLoading();
            }
            // Reached only after a successful link. Confirming goes to PIN generation, and
            // declining still moves on to the card details.
            if (await _dialogService.ShowConfirmationDialogAsync(AppResources.GenerateACardPinToMoneyWithdrawl, AppResources.GenerateACardPinPopUpDescription, "ok", AppResources.AtAnotherTimne))
            {
                await Shell.Current.GoToAsync("generate_pin", true);
            }
            else
            {
                await Shell.Current.GoToAsync("card_details", true);
            }

        }

        private async Task GoBack()
        {
            await Shell.Current.GoToAsync("..");
        }

        private async Task OpenCardSerialNumberPopup()
        {
            await PopupNavigation.Instance.PushAsync(new CardSerialNumberPopupPage(), true);
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns true only when no error was recorded.
        /// CardNumber gets at most one message: either "required" or "malformed".
        /// </summary>
        private bool ValidateAll()
        {
            Errors.Clear();
            if (string.IsNullOrEmpty(CardNumber))
            {
                Errors.Add(nameof(CardNumber), "El campo Número de tarjeta es requerido");
            }
            else if (CardNumber.Replace(" ", "").Length != 16 || CardNumber.Contains(",") || CardNumber.Contains("."))
            {
                // Example: "1234 5678 9012 345" has 15 digits once the spaces are removed, so it
                // gets this message. A comma or a period anywhere in the text also triggers it.
                Errors.Add(nameof(CardNumber), "El número de tarjeta está mal ingresado");
            }
            if (string.IsNullOrEmpty(FourthLineCode))
            {
                Errors.Add(nameof(FourthLineCode), "El campo código de cuarta linea es requerido");
            }
            // Clear and Add change the dictionary in place without going through the Errors
            // setter, so the change has to be announced here.
            OnPropertyChanged(nameof(Errors));
            return !Errors.Any();
        }
        private async Task OpenPromotionalCodePopUp()
        {
            await PopupNavigation.Instance.PushAsync(new PromotionalCodePopUpPage(), true);
        }
        /// <summary>
        /// Unsubscribing first keeps repeated calls from stacking handlers, so each message sets
        /// the code once. The handler also sets HasPromotionalCode so the view can show that a code
        /// was chosen.
        /// </summary>
        public void RegisterMessages()
        {
            UnSubscribeMessages();
            MessagingCenter.Subscribe<PromotionalCodePopUpViewModel, string>(this, "SetPromotionalCode", (sender, promCode) =>
            {
                PromotianalCode = promCode;
                HasPromotionalCode = true;
            });
        }
        public void UnSubscribeMessages()
        {
            // Removes only this view model's subscription to the message key, leaving other
            // subscribers in place.
            MessagingCenter.Unsubscribe<PromotionalCodePopUpViewModel, string>(this, "SetPromotionalCode");
        }
    }
}
