/*
 * Drives a card screen. On appearing it rechecks onboarding when the stored status is not
 * approved, routes to an onboarding screen for some statuses, and otherwise loads the card through
 * GetCardDetails. The loaded number groups and CVV stay in private fields while the bound
 * properties show masks, and ShowHideCardDetails swaps between the two. Commands are created only
 * after a successful load, so their properties are null until then. Changing IsPaused after
 * loading calls SuspendOrActiveCard, which sends the new state to the card service and flips
 * IsPaused back on failure; HasToTogglePause keeps the load and the revert from sending a request.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Models.Card.Prisma;
using PelreRio.Sandbox;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class CardDetailsViewModel : BaseViewModel
    {
        private readonly IBalanceService _balanceService;
        private readonly ICardService _cardService;
        private readonly IOnBoardingService _onBoardingService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Set at the start of a load and cleared on failure or by RequestPhisicalCard; while it is
        /// true, GetCardDetails does nothing, so returning to the screen does not refetch the card.
        /// </summary>
        private bool _alreadyInitialized;
        /// <summary>
        /// Values received from the service, kept here and copied into the bound number and CVC
        /// properties only when the details are revealed.
        /// </summary>
        private string _hiddenCardNumber;
        private string _firstNumbers;
        private string _secondNumbers;
        private string _thirdNumbers;
        private string _fourthNumbers;
        private string _hiddenCvcCode;
        private bool _isPaused;
        /// <summary>
        /// Starts false so the first IsPaused change during loading does not send a status request;
        /// the IsPaused setter then sets it true, and SuspendOrActiveCard clears it while reverting
        /// a failed change.
        /// </summary>
        private bool HasToTogglePause;
        private string _userName;
        /// <summary>
        /// Displayed values; they start masked and hold the masks again whenever
        /// ShowHideCardDetails hides the details.
        /// </summary>
        private string _cvcCode = "***";
        private string _expirationDate;
        private string _firstNumberCard = "xxxx";
        private string _secondNumberCard = "xxxx";
        private string _thirdNumberCard = "xxxx";
        private string _fourthNumberCard = "xxxx";
        private bool _cardDetailsHidden;
        private bool _obApproval;
        private bool _isVirtual;
        private SandboxedCommand _reportCardCommand;
        private SandboxedCommand _goToMovementsCommand;
        private SandboxedCommand _showHideCardDetailsCommand;
        private SandboxedCommand _loadMoneyInCardCommand;
        private SandboxedCommand _requestPhisicalCardCommand;
        private SandboxedCommand _goToGeneratePinCommand;

        public CardDetailsViewModel(ILoggerService loggerService, IBalanceService balanceService, ICardService cardService, 
            IOnBoardingService onBoardingService, IAppSettings appSettings, IUserDialogs userDialogs) : base(loggerService)
        {
            _balanceService = balanceService;
            _cardService    = cardService;
            _onBoardingService = onBoardingService;
            _appSettings    = appSettings;
            _userDialogs    = userDialogs;
            // Seeded from the stored status; OnAppearing refreshes it from the service when the
            // stored status is not approved.
            ObApproval      = IsOBApprobed(_appSettings.OnBoardingStatus);
        }

        public override async void OnAppearing()
        {
            //This delay is done because there is no way to know when the pushpage animation is completed inside of the shell
            //There was no other way to check if the screen is listening to the events to display the user dialogs.
            await Task.Delay(500);
            // Only a stored status that IsOBApprobed rejects triggers a fetch; the fetched status
            // is saved to settings, so later visits can skip the request once it is approved.
            if (!IsOBApprobed(_appSettings.OnBoardingStatus))
            {
                var data = await _onBoardingService.GetUserOnboardingDataAsync(_appSettings.UserId);

                _appSettings.OnBoardingStatus = data.OnboardingStatus;
                ObApproval = IsOBApprobed(_appSettings.OnBoardingStatus);

                // Incomplete, Verifying, MetamapVerifying and Rejected leave the screen without
                // loading the card; Passed or any other value falls through to the load.
                switch (_appSettings.OnBoardingStatus)
                {
                    case "Passed":
                        break;
                    case "Incomplete":
                        await Shell.Current.GoToAsync("///onboarding");
                        return;
                    case "Verifying":
                    case "MetamapVerifying":
                        await Shell.Current.GoToAsync("///onboardingsuccess");
                        return;
                    case "Rejected":
                        await Shell.Current.GoToAsync("///onboardingrejected");
                        return;
                }
            }

            // Runs on every appearance, but GetCardDetails returns at once when the card is
            // already loaded.
            LoadTask = SandboxedNotifyTask.Create(GetCardDetails);
        }

        public string UserName
        {
            get => _userName;
            set
            {
                if (string.Equals(_userName, value, System.StringComparison.Ordinal))
                    return;
                _userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        public string CvcCode
        {
            get => _cvcCode;
            set
            {
                if (string.Equals(_cvcCode, value, System.StringComparison.Ordinal))
                    return;
                _cvcCode = value;
                OnPropertyChanged(nameof(CvcCode));
            }
        }

        public string ExpirationDate
        {
            get => _expirationDate;
            set
            {
                if (string.Equals(_expirationDate, value, System.StringComparison.Ordinal))
                    return;
                _expirationDate = value;
                OnPropertyChanged(nameof(ExpirationDate));
            }
        }

        public string FirstNumbers
        {
            get => _firstNumberCard;
            set
            {
                if (string.Equals(_firstNumberCard, value, System.StringComparison.Ordinal))
                    return;
                _firstNumberCard = value;
                OnPropertyChanged(nameof(FirstNumbers));
            }
        }

        public string SecondNumbers
        {
            get => _secondNumberCard;
            set
            {
                if (string.Equals(_secondNumberCard, value, System.StringComparison.Ordinal))
                    return;
                _secondNumberCard = value;
                OnPropertyChanged(nameof(SecondNumbers));
            }
        }

        public string ThirdNumbers
        {
            get => _thirdNumberCard;
            set
            {
                if (string.Equals(_thirdNumberCard, value, System.StringComparison.Ordinal))
                    return;
                _thirdNumberCard = value;
                OnPropertyChanged(nameof(ThirdNumbers));
            }
        }

        public string FourthNumbers
        {
            get => _fourthNumberCard;
            set
            {
                if (string.Equals(_fourthNumberCard, value, System.StringComparison.Ordinal))
                    return;
                _fourthNumberCard = value;
                OnPropertyChanged(nameof(FourthNumbers));
            }
        }

        public bool CardDetailsHidden
        {
            get => _cardDetailsHidden;
            set
            {
                if (_cardDetailsHidden == value)
                    return;
                _cardDetailsHidden = value;
                OnPropertyChanged(nameof(CardDetailsHidden));
            }
        }
        
        public bool ObApproval
        {
            get => _obApproval;
            set
            {
                if (_obApproval == value)
                    return;
                _obApproval = value;
                OnPropertyChanged(nameof(ObApproval));
            }
        }
        
        public bool IsVirtual
        {
            get => _isVirtual;
            set
            {
                if (_isVirtual == value)
                    return;
                _isVirtual = value;
                OnPropertyChanged(nameof(IsVirtual));
                // An empty property name tells listeners that all properties changed, so every
                // binding re-reads its value.
                OnPropertyChanged(string.Empty);
            }
        }

        public bool IsPaused
        {
            get => _isPaused;
            set
            {
                if (_isPaused == value)
                    return;

                _isPaused = value;
                OnPropertyChanged(nameof(IsPaused));

                // Only a change made while HasToTogglePause is true sends a request; a change made
                // while it is false just arms it. The returned task is not awaited, so the setter
                // returns before the request ends.
                if (HasToTogglePause)
                    SuspendOrActiveCard();
                else
                    HasToTogglePause = true;
                
                // Raised after every change, including those made while loading and while
                // reverting, so all bindings refresh.
                OnPropertyChanged(string.Empty);
            }
        }
        
        public SandboxedCommand ReportCardCommand
        {
            get => _reportCardCommand;
            private set
            {
                if (Equals(_reportCardCommand, value))
                    return;
                _reportCardCommand = value;
                OnPropertyChanged(nameof(ReportCardCommand));
            }
        }

        public SandboxedCommand GoToMovementsCommand
        {
            get => _goToMovementsCommand;
            private set
            {
                if (Equals(_goToMovementsCommand, value))
                    return;
                _goToMovementsCommand = value;
                OnPropertyChanged(nameof(GoToMovementsCommand));
            }
        }

        public SandboxedCommand ShowHideCardDetailsCommand
        {
            get => _showHideCardDetailsCommand;
            private set
            {
                if (Equals(_showHideCardDetailsCommand, value))
                    return;
                _showHideCardDetailsCommand = value;
                OnPropertyChanged(nameof(ShowHideCardDetailsCommand));
            }
        }
        
        public SandboxedCommand LoadMoneyInCardCommand
        {
            get => _loadMoneyInCardCommand;
            private set
            {
                if (Equals(_loadMoneyInCardCommand, value))
                    return;
                _loadMoneyInCardCommand = value;
                OnPropertyChanged(nameof(LoadMoneyInCardCommand));
            }
        }

        public SandboxedCommand RequestPhisicalCardCommand
        {
            get => _requestPhisicalCardCommand;
            private set
            {
                if (Equals(_requestPhisicalCardCommand, value))
                    return;
                _requestPhisicalCardCommand = value;
                OnPropertyChanged(nameof(RequestPhisicalCardCommand));
            }
        }
        
        public SandboxedCommand GoToGeneratePinCommand
        {
            get => _goToGeneratePinCommand;
            set
            {
                if (Equals(_goToGeneratePinCommand, value))
                    return;
                _goToGeneratePinCommand = value;
                OnPropertyChanged(nameof(GoToGeneratePinCommand));
            }
        }

        private async Task GetCardDetails()
        {
            if (!_alreadyInitialized)
            {
                _userDialogs.ShowLoading(AppResources.GettingCardData);

                _alreadyInitialized = true;
                try
                {
                    // The decoded Pan needs at least 16 characters for the four Substring calls;
                    // for example "1234567890123456" splits into "1234", "5678", "9012" and
                    // "3456". A shorter Pan throws and lands in the catch below.
                    var card = await _cardService.GetDecodedCard(_appSettings.NewCardId);

                    UserName = _appSettings.UserName;
                    _hiddenCardNumber = card.Pan;
                    
                    _firstNumbers = card.Pan.Substring(0, 4);
                    _secondNumbers = card.Pan.Substring(4, 4);
                    _thirdNumbers = card.Pan.Substring(8, 4);
                    _fourthNumbers = card.Pan.Substring(12, 4);
                    _hiddenCvcCode = card.Cvv2;
                    

                    ExpirationDate = card.ExpirationDate;
                    // False here means the masks are showing; ShowHideCardDetails sets it true
                    // once the real values are displayed.
                    CardDetailsHidden = false;
                
                    var cardState = await _cardService.GetCardState(_appSettings.NewCardId);
                    // Only the exact SUSPENDED state name counts as paused; any other state leaves
                    // IsPaused false.
                    IsPaused = cardState.State == CardStatusType.SUSPENDED.ToString();
                    // Set explicitly because the setter arms the flag only when IsPaused actually
                    // changed; if the card was not suspended, the setter returned early.
                    HasToTogglePause = true;
                    IsVirtual = _appSettings.HasVirtualCard;
                }
                catch
                {
                    // Clearing the flag lets the next appearance retry; the exception is rethrown
                    // after the loading dialog is hidden.
                    _alreadyInitialized = false;
                    _userDialogs.HideLoading();
                    throw;
                }

                _userDialogs.HideLoading();
                RegisterCommands();
            }
        }

        private async Task ReportCard()
        {
            // Passes the full card number as a route query value.
            await Shell.Current.GoToAsync("lost_or_stolen_card?CardNumber=" + _hiddenCardNumber);
        }

        private async Task GoToMovements()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Shell.Current.GoToAsync("movements");
            });
        }

        private async Task LoadMoneyInCard()
        {
            //This is used to obtain total money in Usd
            
            _userDialogs.ShowLoading();
            
            var balances = await _balanceService.GetBalanceAsync(_appSettings.UserId);

            // Starts at zero, so an empty balance list ends in the not-enough-balance alert.
            decimal? usdAmount = 0;

            if (balances.Count > 0)
            {
                // SingleOrDefault yields null when no entry is named USD and throws when more than
                // one is.
                usdAmount = balances.SingleOrDefault(x => x.Name == "USD")?.Balance;
            }

            _userDialogs.HideLoading();

            // Null or non-positive amounts stop here; for example a USD balance of 25.50 passes
            // and is sent as Account_USD=25.50, formatted by the current culture.
            if (usdAmount <= 0 || !usdAmount.HasValue)
            {
                _userDialogs.Alert(AppResources.YouDoNotHaveEnoughBalance);
                return;
            }

            await Shell.Current.GoToAsync($"/cashin_card_amount?Account_USD={usdAmount}");
        }

        private Task ShowHideCardDetails()
        {
            // The flag is read before it is flipped: false reveals the stored digits and CVC, true
            // restores "xxxx" and "***", and the last step inverts the flag.
            FirstNumbers = CardDetailsHidden ? "xxxx" : _firstNumbers;
            SecondNumbers = CardDetailsHidden ? "xxxx" : _secondNumbers;
            ThirdNumbers = CardDetailsHidden ? "xxxx" : _thirdNumbers;
            FourthNumbers = CardDetailsHidden ? "xxxx" : _fourthNumbers;
            CvcCode = CardDetailsHidden ? "***" : _hiddenCvcCode;

            CardDetailsHidden = !CardDetailsHidden;

            return Task.CompletedTask;
        }
        
        private async Task RequestPhisicalCard()
        {
            // Clearing the flag makes GetCardDetails fetch the card again on the next appearance.
            _alreadyInitialized = false;
            await Shell.Current.GoToAsync("requestcard");
        }

        private async Task SuspendOrActiveCard()
        {
            _userDialogs.ShowLoading();

            // The requested state follows the new IsPaused value, with a fixed issuer-internal
            // reason.
            var cardData = new CardStatus
            {
                State = IsPaused ? CardStatusType.SUSPENDED.ToString() : CardStatusType.ACTIVE.ToString(),
                Reason = CardStatusChangeReasonType.ISSUER_INTERNAL_REASON.ToString()
            };
            // Revealed details are masked again before the request.
            if (CardDetailsHidden)
                await ShowHideCardDetails();
            var succeeded = false;
            try
            {
                // Only an HTTP 200 response counts as success; any exception is treated as
                // failure.
                succeeded = await _cardService.ChangeCardStatus(_appSettings.NewCardId, cardData) == HttpStatusCode.OK;
            }
            catch (System.Exception)
            {
                succeeded = false;
            }

            _userDialogs.HideLoading();

            // Cleared so the revert below changes IsPaused without sending another request.
            HasToTogglePause = false;
            if (succeeded)
                IsPaused = IsPaused;
            else
            {
                // Flipping back restores the state the card still has; the setter sees the flag
                // cleared and only re-arms it.
                IsPaused = !IsPaused;
                await _dialogService.ShowErrorDialogAsync(AppResources.Attention, AppResources.CahngeCardStatusErrorDescription);
            }

            HasToTogglePause = true;
        }
        
        private void RegisterCommands()
        {
            // These two run through the base Execute and can run only while IsBusy is false; the
            // others have no such condition.
            ReportCardCommand = new SandboxedCommand(async () => await Execute(ReportCard), () => !IsBusy);
            GoToMovementsCommand = new SandboxedCommand(GoToMovements);
            ShowHideCardDetailsCommand = new SandboxedCommand(ShowHideCardDetails);
            LoadMoneyInCardCommand = new SandboxedCommand(LoadMoneyInCard);
            RequestPhisicalCardCommand = new SandboxedCommand(RequestPhisicalCard);
            GoToGeneratePinCommand = new SandboxedCommand(async () => await Execute(GoToGeneratePin), () => !IsBusy);
        }

        private async Task GoToGeneratePin()
        {
            await Shell.Current.GoToAsync("generate_pin");
        }
    }
}
