/*
 * Drives the home screen. Each time the page appears it shows a loading dialog and fetches, in
 * parallel, onboarding status, USD balance, notifications, recent movements, bonus prices, the
 * dollar quote, pending movements and featured products; it then derives the bonus figures and the
 * card balance. Results go into bindable properties and also into IAppSettings, which later steps
 * and the navigation commands read, so GetOnBoardingData must finish before GetCardBalances.
 * Construction starts a remote version check and may show a purchase disclaimer, and
 * InitializeAsync makes sure the device is subscribed for push notifications.
 */
namespace PelreRio.ViewModels
{
    #region Using

    using System.Threading.Tasks;
    using MagicGradients;
    using Rg.Plugins.Popup.Services;
    using Microcharts;
    using Xamarin.Forms;
    using PelreRio.Commands;
    using PelreRio.Enums;
    using PelreRio.Interactions;
    using PelreRio.Languages;
    using Acr.UserDialogs;
    using FreshMvvm;
    using PelreRio.Services;
    using System.Collections.Generic;
    using PelreRio.Models;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using PelreRio.Services.Logger;
    using PelreRio.Settings;
    using PelreRio.Extensions;
    using PelreRio.Sandbox;
    using Xamarin.CommunityToolkit.ObjectModel;
    using PelreRio.Views.Popups;
    using Plugin.FirebasePushNotification;
    using Xamarin.Essentials;
    using PelreRio.Models.Firebase;
    using PelreRio.Services.FireBase;
    using PelreRio.Repositories;
    using PelreRio.Models.Benefits;
    using PelreRio.Views.Benefits;
    using PelreRio.Models.News;
    using PelreRio.Models.OnBoarding;
    #endregion

    /// <summary>
    /// Derives from BaseViewModel, which supplies OnPropertyChanged, LoadTask and the lifecycle
    /// overrides used below; every property setter in this class returns early when the new value
    /// equals the current one, so no notification fires for unchanged values.
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {



        #region Variables

        private readonly ILoggerService _loggerService;
        private readonly IBalanceService _balanceService;
        private readonly IOnBoardingService _onBoardingService;
        private readonly ITransactionService _transactionService;
        private readonly IOperationsService _operationsService;
        private readonly INotificationsService _notificationsService;
        private readonly ICardService _cardService;
        private readonly IDollarQuoteRepository _dollarQuoteRepository;
        /// <summary>
        /// Persistent settings shared across the whole flow: the loaders write onboarding, card and
        /// count values here and the commands read them back, which is why the order of loading
        /// matters.
        /// </summary>
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Set by GetOnBoardingData to true whenever the stored BusinessPartnerId is non-zero.
        /// </summary>
        private bool _isAssistaActivated;
        /// <summary>
        /// GetOnBoardingData sets this to true on an approved load that has neither cash-outs nor
        /// cash-ins; this class never clears it, and while it is true each GetInitialData ends by
        /// sending the StartTimer message.
        /// </summary>
        private bool _hasToStartTimer;
        /// <summary>
        /// Turned on only when an approved user has at least one cash-out; nothing in this class
        /// turns it back off.
        /// </summary>
        private bool _showNews;
        private ObservableCollection<UserTransaction> _userTransactions = new();
        private ObservableCollection<PelreRioNews> _news = new();
        private ObservableCollection<DiscountProduct> _productList = new();
        private PelreRio.Models.DollarQuote _dailyDollarQuote;
        private string _dollarQuoteLastUpdate;
        private string _onBoardingStatus;
        private int _newsPosition;
        /// <summary>
        /// A public field rather than a property, so it raises no change notification of its own;
        /// GetBonus appends to it and OpenBonusRangesPopup replaces its items before handing this
        /// same collection to the popup.
        /// </summary>
        public ObservableCollection<PriceDto> BonusPercentages = new();
        private int _pendingsNotificationsQuantity;
        /// <summary>
        /// USD amount entered for conversion; null means nothing was entered, which ChangeCurrency
        /// rejects and CalculateRealesAmount treats as zero.
        /// </summary>
        private decimal? _quantity;
        /// <summary>
        /// Buy quote plus the default bonus percentage of it, computed in GetInitialData after the
        /// parallel loaders finish.
        /// </summary>
        private decimal _finalQuote;
        private decimal? _usdAmount;
        /// <summary>
        /// Written by GetCardBalances with the card's available balance, or zero when no card is
        /// stored or onboarding is not approved.
        /// </summary>
        private decimal? _arsAmount;
        private decimal _defaultBonus;
        private decimal _amountBonus;
        private bool _isMyAccountSelected;
        /// <summary>
        /// Starts true, but each GetInitialData calls SetAccountSelection(true, false), so after
        /// any load the account side is the selected one.
        /// </summary>
        private bool _isMyCardSelected = true;
        private bool _hasOnboardingApproved;
        private bool _onboardingCompletedViewed;
        private bool _showPendingsNotificationsIndicator;
        private bool _isPortuguese;
        private bool _balanceHidden;
        private bool _hasPendingMovements;
        /// <summary>
        /// Written only by CalculateRealesAmount.
        /// </summary>
        private double _realesEquivalentAmount;
        private PelreRioBanner _newsBanner;
        private int _pendingMovements;
        private SandboxedCommand _accountsTappedCommand;
        private SandboxedCommand _viewAllTransactionsCommand;
        private SandboxedCommand _openNotificationsCommand;
        private SandboxedCommand _goToCardCommand;
        private SandboxedCommand _goToSendCommand;
        private SandboxedCommand _goToLoadCardCommand;
        private SandboxedCommand _goToOnBoardingCommand;
        private SandboxedCommand _changeCurrencyCommand;
        private SandboxedCommand _openBonusRangesPopupCommand;
        private SandboxedCommand _hideBalanceCommand;
        private Command _goToActiveCouponsPageCommand;
        private Command _goToBenefitsCommand;
        private SandboxedCommand<string> _goToBannerPathCommand;
        private SandboxedCommand _goToPendingMovementsCommand;
        private SandboxedCommand<DiscountProduct> _seeCouponDetailsCommand;

        #endregion

        public bool IsAssistaActivated
        {
            get 
            {
                return _isAssistaActivated; 
            }
            set
            {
                if (_isAssistaActivated == value)
                    return;

                _isAssistaActivated = value;
                OnPropertyChanged(nameof(IsAssistaActivated));
            } 
        }

        public bool HasToStartTimer
        {
            get
            {
                return _hasToStartTimer;
            }
            set
            {
                if (_hasToStartTimer == value)
                    return;

                _hasToStartTimer = value;
                OnPropertyChanged(nameof(HasToStartTimer));
            }
        }

        public ObservableCollection<UserTransaction> UserTransactions
        {
            get => _userTransactions;
            private set
            {
                // Equals compares the collection references, so assigning the same instance raises
                // nothing; ShowMovements therefore clears and refills the existing collection
                // instead of replacing it.
                if (Equals(UserTransactions, value))
                    return;

                _userTransactions = value;
                OnPropertyChanged(nameof(UserTransactions));
            }
        }

        public ObservableCollection<PelreRioNews> News
        {
            get => _news;
            private set
            {
                if (Equals(News, value))
                    return;

                _news = value;
                OnPropertyChanged(nameof(News));
            }
        }

        public ObservableCollection<DiscountProduct> OutStandingProducts
        {
            get
            {
                return _productList;
            }
            set
            {
                if (Equals(OutStandingProducts, value))
                {
                    return;
                }

                _productList = value;
                OnPropertyChanged(nameof(OutStandingProducts));
            }
        }

        public DollarQuote DailyDollarQuote
        {
            get => _dailyDollarQuote;
            private set
            {
                if (Equals(_dailyDollarQuote, value))
                    return;

                _dailyDollarQuote = value;
                OnPropertyChanged(nameof(DailyDollarQuote));
            }
        }

        public string DollarQuoteLastUpdate
        {
            get => _dollarQuoteLastUpdate;
            private set
            {
                if (string.Equals(_dollarQuoteLastUpdate, value))
                    return;

                _dollarQuoteLastUpdate = value;
                OnPropertyChanged(nameof(DollarQuoteLastUpdate));
            }
        }

        public string OnBoardingStatus
        {
            get => _onBoardingStatus;
            private set
            {
                if (string.Equals(_onBoardingStatus, value))
                    return;

                _onBoardingStatus = value;
                OnPropertyChanged(nameof(OnBoardingStatus));
            }
        }

        public int NewsPosition
        {
            get => _newsPosition;
            set
            {
                if (_newsPosition == value)
                    return;

                _newsPosition = value;
                OnPropertyChanged(nameof(NewsPosition));
            }
        }

        public int PendingsNotificationsQuantity
        {
            get => _pendingsNotificationsQuantity;
            set
            {
                if (_pendingsNotificationsQuantity == value)
                    return;

                _pendingsNotificationsQuantity = value;
                OnPropertyChanged(nameof(PendingsNotificationsQuantity));
            }
        }

        public decimal? Quantity
        {
            get => _quantity;
            set
            {
                // With nullable operands this call resolves to the object-level static Equals, so
                // two nulls count as equal and null never equals a number.
                if (decimal.Equals(Quantity, value))
                    return;

                _quantity = value;
                OnPropertyChanged(nameof(Quantity));
            }
        }

        public decimal FinalQuote
        {
            get => _finalQuote;
            set
            {
                if (decimal.Equals(_finalQuote, value))
                    return;

                _finalQuote = value;
                OnPropertyChanged(nameof(FinalQuote));
            }
        }

        public decimal? Amount_USD
        {
            get => _usdAmount;
            set
            {
                if (decimal.Equals(Amount_USD, value))
                    return;

                _usdAmount = value;
                OnPropertyChanged(nameof(Amount_USD));
            }
        }

        public decimal? Amount_ARS
        {
            get => _arsAmount;
            set
            {
                if (decimal.Equals(Amount_ARS, value))
                    return;

                _arsAmount = value;
                OnPropertyChanged(nameof(Amount_ARS));
            }
        }

        public decimal DefaultBonus
        {
            get => _defaultBonus;
            set
            {
                if (decimal.Equals(_defaultBonus, value))
                    return;

                _defaultBonus = value;
                OnPropertyChanged(nameof(DefaultBonus));
            }
        }

        public decimal BonusAmount
        {
            get => _amountBonus;
            set
            {
                if (decimal.Equals(_amountBonus, value))
                    return;

                _amountBonus = value;
                OnPropertyChanged(nameof(BonusAmount));
            }
        }

        public bool IsMyAccountSelected
        {
            get => _isMyAccountSelected;
            set
            {
                if (_isMyAccountSelected == value)
                    return;

                _isMyAccountSelected = value;
                OnPropertyChanged(nameof(IsMyAccountSelected));
            }
        }

        public bool IsMyCardSelected
        {
            get => _isMyCardSelected;
            set
            {
                if (_isMyCardSelected == value)
                    return;

                _isMyCardSelected = value;
                OnPropertyChanged(nameof(IsMyCardSelected));
            }
        }

        public bool HasOnboardingApproved
        {
            get => _hasOnboardingApproved;
            private set
            {
                if (_hasOnboardingApproved == value)
                    return;

                _hasOnboardingApproved = value;
                OnPropertyChanged(nameof(HasOnboardingApproved));
            }
        }

        public bool OnboardingCompletedViewed
        {
            get => _onboardingCompletedViewed;
            private set
            {
                if (_onboardingCompletedViewed == value)
                    return;

                _onboardingCompletedViewed = value;
                OnPropertyChanged(nameof(OnboardingCompletedViewed));
            }
        }

        public bool ShowPendingsNotificationsIndicator
        {
            get => _showPendingsNotificationsIndicator;
            set
            {
                if (_showPendingsNotificationsIndicator == value)
                    return;

                _showPendingsNotificationsIndicator = value;
                OnPropertyChanged(nameof(ShowPendingsNotificationsIndicator));
            }
        }

        public bool IsPortuguese
        {
            get => _isPortuguese;
            set
            {
                if (_isPortuguese == value)
                    return;

                _isPortuguese = value;
                OnPropertyChanged(nameof(IsPortuguese));
            }
        }

        public bool BalanceHidden
        {
            get => _balanceHidden;
            set
            {
                if (_balanceHidden == value)
                    return;

                _balanceHidden = value;
                OnPropertyChanged(nameof(BalanceHidden));
            }
        }

        public bool HasPendingMovements
        {
            get => _hasPendingMovements;
            set
            {
                if (_hasPendingMovements == value)
                    return;

                _hasPendingMovements = value;
                OnPropertyChanged(nameof(HasPendingMovements));
            }
        }

        public double RealesEquivalentAmount
        {
            get => _realesEquivalentAmount;
            set
            {
                if (_realesEquivalentAmount == value)
                    return;

                _realesEquivalentAmount = value;
                OnPropertyChanged(nameof(RealesEquivalentAmount));
            }
        }

        public bool ShowNews
        {
            get => _showNews;
            set
            {
                if (_showNews == value)
                    return;

                _showNews = value;
                OnPropertyChanged(nameof(ShowNews));
            }
        }

        public PelreRioBanner NewsBanner
        {
            get => _newsBanner;
            set
            {
                if (Equals(_newsBanner, value))
                    return;

                _newsBanner = value;
                OnPropertyChanged(nameof(NewsBanner));
                // An empty property name tells bindings that every property may have changed, so
                // the whole page re-reads its values after a new banner is set.
                OnPropertyChanged(string.Empty);
            }
        }

        public int PendingMovements
        {
            get => _pendingMovements;
            set
            {
                if (_pendingMovements == value)
                    return;

                _pendingMovements = value;
                OnPropertyChanged(nameof(PendingMovements));
            }
        }

        public SandboxedCommand AccountsTappedCommand
        {
            get => _accountsTappedCommand;
            private set
            {
                if (Equals(_accountsTappedCommand, value))
                    return;

                _accountsTappedCommand = value;
                OnPropertyChanged(nameof(AccountsTappedCommand));
            }
        }

        public SandboxedCommand ViewAllTransactionsCommand
        {
            get => _viewAllTransactionsCommand;
            private set
            {
                if (Equals(_viewAllTransactionsCommand, value))
                    return;

                _viewAllTransactionsCommand = value;
                OnPropertyChanged(nameof(ViewAllTransactionsCommand));
            }
        }

        public SandboxedCommand OpenNotificationsCommand
        {
            get => _openNotificationsCommand;
            private set
            {
                if (Equals(_openNotificationsCommand, value))
                    return;

                _openNotificationsCommand = value;
                OnPropertyChanged(nameof(OpenNotificationsCommand));
            }
        }

        public SandboxedCommand GoToCardCommand
        {
            get => _goToCardCommand;
            private set
            {
                if (Equals(_goToCardCommand, value))
                    return;

                _goToCardCommand = value;
                OnPropertyChanged(nameof(GoToCardCommand));
            }
        }

        public SandboxedCommand GoToSendCommand
        {
            get => _goToSendCommand;
            private set
            {
                if (Equals(_goToSendCommand, value))
                    return;

                _goToSendCommand = value;
                OnPropertyChanged(nameof(GoToSendCommand));
            }
        }

        public SandboxedCommand GoToLoadCardCommand
        {
            get => _goToLoadCardCommand;
            private set
            {
                if (Equals(_goToLoadCardCommand, value))
                    return;

                _goToLoadCardCommand = value;
                OnPropertyChanged(nameof(GoToLoadCardCommand));
            }
        }

        public SandboxedCommand GoToOnBoardingCommand
        {
            get => _goToOnBoardingCommand;
            private set
            {
                if (Equals(_goToOnBoardingCommand, value))
                    return;

                _goToOnBoardingCommand = value;
                OnPropertyChanged(nameof(GoToOnBoardingCommand));
            }
        }

        public SandboxedCommand ChangeCurrencyCommand
        {
            get => _changeCurrencyCommand;
            private set
            {
                if (Equals(_changeCurrencyCommand, value))
                    return;

                _changeCurrencyCommand = value;
                OnPropertyChanged(nameof(ChangeCurrencyCommand));
            }
        }

        public SandboxedCommand OpenBonusRangesPopupCommand
        {
            get => _openBonusRangesPopupCommand;
            private set
            {
                if (Equals(_openBonusRangesPopupCommand, value))
                    return;

                _openBonusRangesPopupCommand = value;
                OnPropertyChanged(nameof(OpenBonusRangesPopupCommand));
            }
        }

        public SandboxedCommand HideBalanceCommand
        {
            get => _hideBalanceCommand;
            private set
            {
                if (Equals(_hideBalanceCommand, value))
                    return;

                _hideBalanceCommand = value;
                OnPropertyChanged(nameof(HideBalanceCommand));
            }
        }

        public Command GoToActiveCouponsPageCommand
        {
            get => _goToActiveCouponsPageCommand;
            set
            {
                if (Equals(_goToActiveCouponsPageCommand, value))
                {
                    return;
                }

                _goToActiveCouponsPageCommand = value;
                OnPropertyChanged(nameof(GoToActiveCouponsPageCommand));
            }
        }

        public Command GoToBenefitsCommand
        {
            get => _goToBenefitsCommand;
            set
            {
                if (Equals(_goToBenefitsCommand, value))
                {
                    return;
                }

                _goToBenefitsCommand = value;
                OnPropertyChanged(nameof(GoToBenefitsCommand));
            }
        }

        public SandboxedCommand<string> GoToBannerPathCommand
        {
            get => _goToBannerPathCommand;
            set
            {
                if (Equals(GoToBannerPathCommand, value))
                {
                    return;
                }

                _goToBannerPathCommand = value;
                OnPropertyChanged(nameof(GoToBannerPathCommand));
            }
        }

        public SandboxedCommand GoToPendingMovementsCommand
        {
            get => _goToPendingMovementsCommand;
            set
            {
                if (Equals(_goToPendingMovementsCommand, value))
                    return;

                _goToPendingMovementsCommand = value;
                OnPropertyChanged(nameof(GoToPendingMovementsCommand));
            }
        }

        public SandboxedCommand<DiscountProduct> SeeCouponDetailsCommand
        {
            get => _seeCouponDetailsCommand;
            set
            {
                if (Equals(SeeCouponDetailsCommand, value))
                {
                    return;
                }

                _seeCouponDetailsCommand = value;
                OnPropertyChanged(nameof(SeeCouponDetailsCommand));
            }
        }

        #region Constructor

        /// <summary>
        /// Stores the services and creates every command, then starts two steps without waiting for
        /// them: the remote version check and, when the disclaimer was never accepted, the
        /// disclaimer popup. Both are async void, so the constructor returns before either
        /// finishes.
        /// </summary>
        public HomeViewModel(ILoggerService loggerService,
                             IBalanceService balanceService,
                             IOnBoardingService onBoardingService,
                             ITransactionService transactionService,
                             IOperationsService operationsService,
                             INotificationsService notificationsService,
                             ICardService cardService,
                             IDollarQuoteRepository dollarQuoteRepository,
                             IAppSettings appSettings,
                             IUserDialogs userDialogs) : base(loggerService)
        {
            _loggerService = loggerService;
            _balanceService = balanceService;
            _onBoardingService = onBoardingService;
            _transactionService = transactionService;
            _operationsService = operationsService;
            _notificationsService = notificationsService;
            _cardService = cardService;
            _dollarQuoteRepository = dollarQuoteRepository;
            _appSettings = appSettings;
            _userDialogs = userDialogs;

            AccountsTappedCommand = new SandboxedCommand(AccountsClicked);
            ViewAllTransactionsCommand = new SandboxedCommand(ViewAllTransactions);
            OpenNotificationsCommand = new SandboxedCommand(OpenNotifications);
            GoToCardCommand = new SandboxedCommand(GoToCard);
            GoToSendCommand = new SandboxedCommand(GoToSend);
            GoToLoadCardCommand = new SandboxedCommand(GoToLoadCard);
            GoToOnBoardingCommand = new SandboxedCommand(GoToOnBoarding);
            ChangeCurrencyCommand = new SandboxedCommand(ChangeCurrency);
            HideBalanceCommand = new SandboxedCommand(HideBalance);
            OpenBonusRangesPopupCommand = new SandboxedCommand(OpenBonusRangesPopup);
            GoToActiveCouponsPageCommand = new Command(GoToActiveCouponsPage);
            GoToBenefitsCommand = new Command(async () => await Shell.Current.GoToAsync("benefits"));
            GoToPendingMovementsCommand = new SandboxedCommand(async () => await Shell.Current.GoToAsync("pendings_approval"));
            GoToBannerPathCommand = new SandboxedCommand<string>(GoToBannerPath);
            SeeCouponDetailsCommand = new SandboxedCommand<DiscountProduct>(SeeCouponDetails);

            // Not awaited because it is async void, so a slow remote config fetch cannot delay
            // construction; any prompt it raises appears later.
            ManageControlVersions();

            // This class only reads the accepted flag, so the popup appears on each construction
            // while the flag stays false.
            if (!_appSettings.PurchaseDisclamerAcepted)
            {
                ShowPurchaseDisclamer();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Tags the logger with the user id first so later log entries carry it, then ensures a
        /// push subscription exists, and finally records the running app version.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            _loggerService.SetUserId(_appSettings.UserId);

            // UpdateNotificationChannel returns true only after it has subscribed on its own; this
            // fallback subscribes only when that did not happen and no earlier subscription was
            // recorded, so this path does not subscribe the device twice.
            if (await UpdateNotificationChannel() == false && _appSettings.SubscribedToNotifications == false)
            {
                var request = new SubscribeRequest
                {
                    UserId = _appSettings.UserId,
                    RegistrationToken = CrossFirebasePushNotification.Current.Token,
                    IsAndroid = DeviceInfo.Platform == DevicePlatform.Android
                };

                await _notificationsService.SubscribeDeviceAsync(request);
                _appSettings.SubscribedToNotifications = true;
            }

            // Must come after UpdateNotificationChannel, which compares against the previously
            // stored version; writing the current version first would change what that comparison
            // sees.
            _appSettings.CurrentVersion = VersionTracking.CurrentVersion;
        }

        /// <summary>
        /// Each appearance replaces LoadTask with a new wrapped run of GetInitialData, so all home
        /// data is reloaded every time the page shows.
        /// </summary>
        public override void OnAppearing()
        {
            LoadTask = SandboxedNotifyTask.Create(() =>
            {
                return GetInitialData();
            });
        }

        public override void OnDisappearing()
        {

            // Counts departures from the page after approval; GetOnBoardingData hides the
            // completed-onboarding view once this counter exceeds 3.
            if (IsOBApprobed(_appSettings.OnBoardingStatus))
            {
                _appSettings.OnBoardingCompletedCounter++;
            }

            base.OnDisappearing();
        }
        

        /// <summary>
        /// Order matters here: the parallel batch fills DailyDollarQuote and DefaultBonus before
        /// the bonus math runs, and GetCardBalances waits until GetOnBoardingData has stored
        /// NewCardId and OnBoardingStatus. The finally block hides the loader even on failure, but
        /// an exception skips the overlay reset and the StartTimer message that follow it.
        /// </summary>
        private async Task GetInitialData()
        {
            _userDialogs.ShowLoading();

            try
            {
            IsPortuguese = Application.Current.Properties["LenguageSelected"].ToString().Equals(App.Languages.Portuguese.ToString());

            SetAccountSelection(true, false);

            // Gives GetDailyDollarQuote an object to read on the first load; a default quote
            // carries day 1 as its date, so the day test there passes and a real quote is fetched.
            DailyDollarQuote ??= new PelreRio.Models.DollarQuote();

            // The eight loaders run concurrently and each writes its own properties; WhenAll
            // completes only when all of them have finished.
            await Task.WhenAll(GetOnBoardingData(),
                               GetBalances(),
                               GetPendingNotifications(),
                               GetMovements(),
                               GetBonus(),
                               GetDailyDollarQuote(),
                               GetPendingMovements(),
                               GetOutstandingProducts());

            // Example: a buy quote of 1000 with a default bonus of 2 gives BonusAmount 20 and
            // FinalQuote 1020.
            BonusAmount = (DailyDollarQuote.Compra * DefaultBonus) / 100;
            FinalQuote = (DailyDollarQuote.Compra * DefaultBonus) / 100 + DailyDollarQuote.Compra;

    
            // Runs after the batch because it reads the card id and onboarding status that
            // GetOnBoardingData has just saved to settings.
            await GetCardBalances();
            
            }
            finally
            {
                _userDialogs.HideLoading();
            }

            _appSettings.IsFromOverlay = false;

            if (HasToStartTimer)
            {
                MessagingCenter.Send(this, "StartTimer");
            }
        }

        private async Task ViewAllTransactions()
        {
            await Shell.Current.GoToAsync("activity");
        }

        private async Task OpenNotifications()
        {
            await Shell.Current.GoToAsync("notifications");
        }

        /// <summary>
        /// ValidateUserStatus both checks and redirects, so when it returns false the user may
        /// already have been sent to the matching onboarding page.
        /// </summary>
        private async Task GoToCard()
        {
            if (await ValidateUserStatus())
            {
                await Shell.Current.GoToAsync("requestcard");
            }
        }

        private async Task GoToSend()
        {
            if (await ValidateUserStatus())
            {
                // Routes starting with three slashes are absolute Shell routes and replace the
                // current navigation stack instead of pushing onto it.
                await Shell.Current.GoToAsync("///transaction_send");
            }
        }

        private async Task GoToLoadCard()
        {
            if (await ValidateUserStatus())
            {
                await Shell.Current.GoToAsync("///cashin");
            }
        }

        private Task HideBalance()
        {
            BalanceHidden = !BalanceHidden;
            return Task.CompletedTask;
        }

        private async Task GoToOnBoarding()
        {
            await Shell.Current.GoToAsync("///onboarding");
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: no amount entered, then amount above
        /// the USD balance, then no card. Example: Quantity 50 with a balance of 30 shows the
        /// not-enough-balance alert. Only when all checks pass does it navigate, passing both
        /// values in the query string.
        /// </summary>
        private async Task ChangeCurrency()
        {
            // A lifted comparison such as Quantity <= 0 is false for null, which is why null needs
            // its own test.
            if (Quantity <= 0 || Quantity is null)
            {
                _userDialogs.Alert(AppResources.EnterAUsdAmountToConvert);
            }
            else if (Amount_USD <= 0 || Amount_USD is null || Quantity > Amount_USD)
            {
                _userDialogs.Alert(AppResources.YouDoNotHaveEnoughBalance);
            }
            else if (_appSettings.NewCardId == string.Empty)
            {
                _userDialogs.Alert(AppResources.NoCardYet);
            }
            else
            {
                await Shell.Current.GoToAsync($"cashin_card_amount?Amount={Quantity}&Account_USD={Amount_USD}");
            }
        }

        /// <summary>
        /// Copies the onboarding record into app settings first, since the commands and
        /// GetCardBalances read it from there, and then picks the banner. Approved with cash-outs
        /// shows news; with cash-ins only, banner 4; with neither, banner 2 on the first such load
        /// and 3 afterwards. Verifying gives 1, Incomplete gives 0 after clearing stored progress,
        /// Rejected gives 5 and RedoProcess gives 6. Any other status keeps the previous banner.
        /// </summary>
        private async Task GetOnBoardingData()
        {
            PelreRio.Models.UserOnboardingData data = await _onBoardingService.GetUserOnboardingDataAsync(_appSettings.UserId);
            _appSettings.CardId = data.CardId;
            _appSettings.UserAddress = data.Address;
            _appSettings.Gender = data.Gender;
            _appSettings.OnBoardingStatus = data.OnboardingStatus;
            _appSettings.UserIdNumber = data.NationalIdentifier;
            _appSettings.BusinessPartnerId = data.BusinessPartnerId;
            _appSettings.NewCardId = data.NewCardId;
            _appSettings.BusinessModelId = data.BusinessModelId;
            _appSettings.LinkedPartner = data.LinkedPartner;
            _appSettings.HasVirtualCard = data.HasVirtualCard;
            _appSettings.Country = data.Country;
            // Equals(0) on the stored id: any non-zero partner id turns this on.
            IsAssistaActivated = !_appSettings.BusinessPartnerId.Equals(0);
            HasOnboardingApproved = data.OnboardingStatus.Equals(OnBordingStatus.Passed.ToString()) || data.OnboardingStatus.Equals(OnBordingStatus.MetamapApproved.ToString());
            // Raised again explicitly so bindings refresh even when the setter skipped an
            // unchanged value.
            OnPropertyChanged(nameof(HasOnboardingApproved));
            OnBoardingStatus = _appSettings.OnBoardingStatus;
            OnPropertyChanged(nameof(OnBoardingStatus));
            // Broadcast after the settings are written, so any subscriber that reads the
            // onboarding values sees the updated ones.
            MessagingCenter.Send<BaseViewModel>(this, "ChangeCardTabRoute");

            // Example: with counter values 0 through 3 the view is shown; once OnDisappearing has
            // raised the counter to 4 it stays hidden.
            OnboardingCompletedViewed = (OnBoardingStatus.Equals(OnBordingStatus.Passed.ToString()) ||
                                        data.OnboardingStatus.Equals(OnBordingStatus.MetamapApproved.ToString())) &&
                                        _appSettings.OnBoardingCompletedCounter <= 3;
            
            if (OnBoardingStatus.Equals(OnBordingStatus.Passed.ToString()) ||
                data.OnboardingStatus.Equals(OnBordingStatus.MetamapApproved.ToString()))
            {
                // Fetched one after the other; only their counts are used, to choose between news
                // and the banners below.
                List<UserMovements> cashIns = await _balanceService.GetUserCashInsAsync(_appSettings.UserId);
                List<UserMovements> cashOuts = await _balanceService.GetUserCashOutsAsync(_appSettings.UserId);

                if (cashOuts.Count > 0)
                {
                    ShowNews = true;
                }
                else if (cashIns.Count > 0)
                {
                    FillInfoBanner(4);
                }
                else if (HasToStartTimer)
                {
                    FillInfoBanner(3);
                }
                else
                {
                    // Set before banner 2 is shown, so the next approved load without movements
                    // takes the HasToStartTimer branch and shows banner 3 instead.
                    HasToStartTimer = true;
                    FillInfoBanner(2);
                } 
            }
            else if (OnBoardingStatus.Equals(OnBordingStatus.Verifying.ToString()) ||
                    OnBoardingStatus.Equals(OnBordingStatus.MetamapVerifying.ToString()))
            {
                FillInfoBanner(1);
            }
            else if (OnBoardingStatus.Equals(OnBordingStatus.Incomplete.ToString()))
            {
                ResetOnboardingSettings();
                FillInfoBanner(0);
            }
            else if (OnBoardingStatus.Equals(OnBordingStatus.Rejected.ToString()))
            {
                FillInfoBanner(5);
            }
            else if (OnBoardingStatus.Equals(OnBordingStatus.RedoProcess.ToString()))
            {
                FillInfoBanner(6);
            }
        }

        /// <summary>
        /// Keeps only the balance entry named USD; a missing entry or a null balance falls back to
        /// zero.
        /// </summary>
        private async Task GetBalances()
        {
            decimal defaultUsd = default;

            UserBalance usdBalance = (await _balanceService.GetBalanceAsync(_appSettings.UserId)).FirstOrDefault(x => x.Name == "USD");

            Amount_USD = Convert.ToDecimal(usdBalance?.Balance ?? defaultUsd);
        }

        private async Task GetPendingNotifications()
        {
            int notifications = await _notificationsService.GetUserPendingsNotificationsAsync(_appSettings.UserId);
            // The indicator shows only for a positive count, while the quantity keeps the raw
            // number.
            ShowPendingsNotificationsIndicator = notifications > 0;
            PendingsNotificationsQuantity = notifications;
        }

        /// <summary>
        /// Leaves Amount_ARS at zero unless a card id is stored and onboarding is approved; a null
        /// card balance response also yields zero.
        /// </summary>
        private async Task GetCardBalances()
        {
            decimal balances = default;

            if (!string.IsNullOrEmpty(_appSettings.NewCardId) && IsOBApprobed(_appSettings.OnBoardingStatus))
            {
                Models.Card.Prisma.CardBalance cardBalance = await _cardService.GetCardBalance(_appSettings.NewCardId);

                balances = cardBalance != null
                    ? decimal.Parse(cardBalance.Available.ToString())
                    : decimal.Zero;
            }
            
            Amount_ARS = balances;
        }

        /// <summary>
        /// Requests three transactions plus the cash-ins, records the cash-in count in settings,
        /// and leaves merging and trimming to ShowMovements.
        /// </summary>
        private async Task GetMovements()
        {
            string userId = _appSettings.UserId;
            List<MovementResponse> movements = await _transactionService.GetTransactionsAsync(userId, false, 3);
            List<UserMovements> cashIns = await _balanceService.GetUserCashInsAsync(userId);
            List<UserMovements> cashOuts = new List<UserMovements>();

            _appSettings.CashInCount = cashIns.Count;

            ShowMovements(movements, cashIns, cashOuts);
        }

        /// <summary>
        /// A business model id of 0 falls back to model 1. DefaultBonus is the first listed
        /// percentage, or 0 when the list is empty, and every fetched range is appended to
        /// BonusPercentages.
        /// </summary>
        private async Task GetBonus()
        {
            PelreRio.Models.OnBoarding.Prices bonusResponse = await _onBoardingService.GetPricesAsync(int.Parse(_appSettings.BusinessModelId == 0 ? "1" : _appSettings.BusinessModelId.ToString()));
            DefaultBonus = bonusResponse.Bonus.Select(b => b.Percentage).FirstOrDefault();
            BonusPercentages.AddRange(bonusResponse.Bonus);
        }

        /// <summary>
        /// Refetches when there is no quote or today's day of the month is at least the quote's
        /// day. For example, a quote dated the 10th is fetched again on any day numbered 10 or
        /// higher. A fresh quote is persisted through the repository and today's date stored in
        /// settings, and the label then shows the quote's day/month and hour.
        /// </summary>
        private async Task GetDailyDollarQuote()
        {
            if (DailyDollarQuote == null || DateTime.Today.Day >= DailyDollarQuote.Fecha.Day)
            {
                var dollarQuoteResponse = await _operationsService.GetDollarQuotesAsync();

                DailyDollarQuote = dollarQuoteResponse;
                await _dollarQuoteRepository.PersistDollarQuoteAsync(dollarQuoteResponse);
                _appSettings.LastDollarQuoteUpdate = DateTime.Today;
            }

            DollarQuoteLastUpdate = String.Format(AppResources.LastUpdatedOnXAtX,
                                                  String.Format("{0:dd/MM}", DailyDollarQuote.Fecha),
                                                  String.Format("{0:HH}", DailyDollarQuote.Fecha));
            // Raised unconditionally so the view refreshes even when the setters saw no change.
            OnPropertyChanged(nameof(DailyDollarQuote));
            OnPropertyChanged(nameof(DollarQuoteLastUpdate));
        }

        private async Task GetPendingMovements()
        {
            PendingMovements = await _transactionService.GetPendingMovementsAsync(_appSettings.UserId);
            HasPendingMovements = PendingMovements > 0;
        }

        /// <summary>
        /// Puts a built-in benefits-club entry with id 0 at the head of the list, ahead of the
        /// fetched coupons; SeeCouponDetails recognises id 0 and opens the benefits route instead
        /// of a product page.
        /// </summary>
        private async Task GetOutstandingProducts()
        {
            List<DiscountProduct> products = await _operationsService.GetCouponsFromCategorysAsync(5, 0, 0, true);

            DiscountProduct user = new()
            {
                name = AppResources.BenefitsClub + " " + AppResources.LabelDiscover,
                description = AppResources.TextBenefitsCardDescription,
                horizontalPicture = "navbar_logo",
                id = 0
            };

            // Assigns a new collection on each load, so the previous items are dropped rather than
            // merged with the new ones.
            OutStandingProducts = new()
            {
                user,
            };

            OutStandingProducts.AddRange(products);
        }

        /// <summary>
        /// Flips both flags together; since GetInitialData sets them to opposite values, they stay
        /// opposite after each tap.
        /// </summary>
        private Task AccountsClicked()
        {
            IsMyAccountSelected = !IsMyAccountSelected;
            IsMyCardSelected = !IsMyCardSelected;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Picks the USD and ARS entries by name; a missing entry or a null balance becomes 0. The
        /// two new UserBalance objects are overwritten at once by the lookups.
        /// </summary>
        private void ShowBalances(List<UserBalance> balances)
        {
            var usdBalance = new UserBalance();
            var arsBalance = new UserBalance();

            //Obtengo el saldo en USD y ARS
            usdBalance = balances.FirstOrDefault(x => x.Name == "USD");
            arsBalance = balances.FirstOrDefault(x => x.Name == "ARS");

            Amount_USD = usdBalance != null && usdBalance.Balance.HasValue ? usdBalance.Balance : 0;
            Amount_ARS = arsBalance != null && arsBalance.Balance.HasValue ? arsBalance.Balance : 0;
        }

        /// <summary>
        /// Builds every row into a local collection, then adds only the three newest to
        /// UserTransactions. Example: three transactions and two cash-ins make five rows, and the
        /// three latest by date are shown.
        /// </summary>
        private void ShowMovements(List<MovementResponse> movements, List<UserMovements> cashIns, List<UserMovements> cashOuts)
        {
            var userMovements = new ObservableCollection<UserTransaction>();

            UserTransactions.Clear();

            foreach (MovementResponse m in movements)
            {
                // When the user is the recipient, a dollar-depot movement is shown as a negative
                // amount with the recipient's name, and any other type becomes TransferReceived
                // with the sender's name; both use the amount after commission.
                if (m.UserToEmail == _appSettings.UserEmail)
                {
                    userMovements.Add(new UserTransaction
                    {
                        Amount = m.MovementTypeId.Equals((int)MovementType.DollarDepot) ? (m.AmountAfterCommission * -1) : m.AmountAfterCommission,
                        Date = m.Date,
                        UserToName = m.MovementTypeId.Equals((int)MovementType.DollarDepot) ? m.UserToName : m.UserFromName,
                        MovementType = m.MovementTypeId.Equals((int)MovementType.DollarDepot) ? MovementType.DollarDepot : MovementType.TransferReceived
                    });
                }
                else
                {
                    // Other movements keep Amount rather than AmountAfterCommission and cast
                    // MovementTypeId straight to MovementType.
                    userMovements.Add(new UserTransaction
                    {
                        Amount = m.Amount,
                        Date = m.Date,
                        UserToName = m.UserToName,
                        MovementType = (MovementType)m.MovementTypeId
                    });
                }
            }

            // Every cash-in is listed under the money-income label and competes with the
            // transactions for the three visible slots.
            foreach (UserMovements m in cashIns)
            {
                userMovements.Add(new UserTransaction
                {
                    Amount = m.Amount,
                    Date = m.Date,
                    UserToName = AppResources.MoneyIncome,
                    MovementType = MovementType.CashIn
                });
            }

            // UserTransactions was cleared on the calling thread; the refill is marshalled to the
            // main thread, where collections bound to the UI are changed.
            MainThread.BeginInvokeOnMainThread(() => UserTransactions.AddRange(userMovements.OrderByDescending(ut => ut.Date).Take(3).ToList()));
        }

        /// <summary>
        /// Fetches the price list again instead of reusing the one from GetBonus, replaces the
        /// items in BonusPercentages, and passes that same collection to the popup, which is pushed
        /// with animation.
        /// </summary>
        private async Task OpenBonusRangesPopup()
        {
            PelreRio.Models.OnBoarding.Prices bonusResponse = await _onBoardingService.GetPricesAsync(int.Parse(_appSettings.BusinessModelId == 0 ? "1" : _appSettings.BusinessModelId.ToString()));
            
            BonusPercentages.Clear();
            BonusPercentages.AddRange(bonusResponse.Bonus);

            await PopupNavigation.Instance.PushAsync(new BonusRangesPopupPage(BonusPercentages), true);
        }

        /// <summary>
        /// Sends the user to the onboarding page that matches the status when onboarding is not
        /// approved, and then returns false so the caller does not navigate.
        /// </summary>
        private async Task<bool> ValidateUserStatus()
        {
            // A non-approved status without a case in this switch still returns false but
            // navigates nowhere.
            if (!IsOBApprobed(_appSettings.OnBoardingStatus))
            {
                switch (_appSettings.OnBoardingStatus)
                {
                    case "Incomplete":
                        await Shell.Current.GoToAsync("///onboarding");
                        break;

                    case "Verifying":
                    case "MetamapVerifying":
                        await Shell.Current.GoToAsync("///onboardingsuccess");
                        break;

                    case "Rejected":
                        await Shell.Current.GoToAsync("///onboardingrejected");
                        break;
                }

                return false;
            }

            return true;
        }

        private void SetAccountSelection(bool myAccountSelected, bool myCardSelected)
        {
            IsMyAccountSelected = myAccountSelected;
            IsMyCardSelected = myCardSelected;
        }

        /// <summary>
        /// async void to fit the plain Command that wraps it, so the command cannot observe when
        /// navigation ends or whether it failed.
        /// </summary>
        private async void GoToActiveCouponsPage()
        {
            await Shell.Current.GoToAsync("benefit_coupon_list");
        }

        /// <summary>
        /// Indices 0 to 6 match the cases chosen in GetOnBoardingData. CommandParameter is what
        /// GoToBannerPath later receives: a Shell route, an empty string, or the CargaTC marker
        /// that triggers the card-load checks. An index outside 0 to 6 still assigns a new blank
        /// banner.
        /// </summary>
        public void FillInfoBanner(int index)
        {
            var banner = new PelreRioBanner();
            switch(index)
            {
                //Registrarse en PelreRio. Necesitamos comprobar tu identidad, tenes 10 minutos y hacés click para comenzar
                case 0:
                    banner.UpperLabel = AppResources.RegisterInPelreRio.ToUpper();
                    banner.MiddleLabel = AppResources.WeNeedToValidateYourIdentity.ToUpper();
                    banner.FooterLabel = AppResources.DoItInMinutesClickToStart;
                    banner.PrimaryColor = Color.FromHex("#C76E07");
                    banner.SecundaryColor = Color.FromHex("#FF9900");
                    banner.CommandParameter = "///onboarding";
                    banner.IconSource = "ic_onboarding_pending_circle";
                    banner.HasCommandArrow = false;
                    break;
                //Gracias! Estamos validando tu identidad. Puede tardar unos 5 minutos.
                case 1:
                    banner.UpperLabel = AppResources.ThankYou.ToUpper();
                    banner.MiddleLabel = AppResources.WeAreValidatingYourIdentity.ToUpper();
                    banner.FooterLabel = AppResources.ThisTaskMatTakeFiveMinutes;
                    banner.PrimaryColor = Color.FromHex("#CDBB14");
                    banner.SecundaryColor = Color.FromHex("#D3C332");
                    banner.CommandParameter = string.Empty;
                    banner.IconSource = "ic_onboarding_validating_circle";
                    banner.HasCommandArrow = false;
                    break;
                //Bienvenido! Ya validamos tu identidad. Ahora podes pedirte tu tarjeta PelreRio
                case 2:
                    banner.UpperLabel = AppResources.Welcome.ToUpper();
                    banner.MiddleLabel = AppResources.WeValidateYourIdentity.ToUpper();
                    banner.FooterLabel = AppResources.YouCanNowRequestYourCard;
                    banner.PrimaryColor = Color.FromHex("#20934B");
                    banner.SecundaryColor = Color.FromHex("#45B56F");
                    banner.IconSource = "ic_onboarding_success_circle";
                    banner.CommandParameter = string.Empty;
                    banner.HasCommandArrow = false;
                    break;
                //Disfruta PelreRio. Carga dólares y pagá lo que quieras. Ahora podés pedirte tu tarjeta PelreRio
                case 3:
                    banner.UpperLabel = AppResources.EnjoyPelreRio.ToUpper();
                    banner.MiddleLabel = AppResources.LoadYourUsd.ToUpper();
                    banner.FooterLabel = AppResources.YouCanNowRequestYourCard;
                    banner.PrimaryColor = Color.FromHex("#20934B");
                    banner.SecundaryColor = Color.FromHex("#4564B5");
                    // A relative route, so the amount page is pushed on the current stack instead
                    // of replacing it.
                    banner.CommandParameter = "/cashin_amount";
                    banner.HasCommandArrow = true;
                    break;
                //Disfruta PelreRio. Carga dólares y pagá lo que quieras. Ahora podés cargar tu tarjeta
                case 4:
                    banner.UpperLabel = AppResources.EnjoyPelreRio.ToUpper();
                    banner.MiddleLabel = AppResources.LoadYourCard.ToUpper();
                    banner.FooterLabel = AppResources.YouCanNowLoadYourCard;
                    banner.PrimaryColor = Color.FromHex("#20934B");
                    banner.SecundaryColor = Color.FromHex("#4564B5");
                    // Not a route: GoToBannerPath intercepts this marker and runs the card and
                    // balance checks.
                    banner.CommandParameter = "CargaTC";
                    banner.HasCommandArrow = true;
                    break;
                //Algo salió mal. No pudimos validar tu identidad.
                case 5:
                    banner.UpperLabel = AppResources.SomethingGoWrong.ToUpper();
                    banner.MiddleLabel = AppResources.WeCantValidateYourIdentity.ToUpper();
                    banner.PrimaryColor = Color.FromHex("#FF0000");
                    banner.SecundaryColor = Color.FromHex("#C70707");
                    banner.IconSource = "ic_onboarding_reject_circle";
                    banner.HasCommandArrow = false;
                    // No CommandParameter or FooterLabel is set for this case, so both keep the
                    // banner's defaults.
                    break;
                //Algo salió mal :( Te pedimos que nos envíes las imágenes nuevamente.
                case 6:
                    banner.UpperLabel = AppResources.SomethingGoWrong.ToUpper();
                    banner.MiddleLabel = AppResources.PleaseValidateIdentityAgain;
                    banner.PrimaryColor = Color.FromHex("#C76E07");
                    banner.SecundaryColor = Color.FromHex("#FF9900");
                    banner.CommandParameter = "///onboarding";
                    banner.IconSource = "ic_onboarding_pending_circle";
                    banner.HasCommandArrow = false;
                    break;
            }

            // Setting NewsBanner refreshes every binding through the empty-name notification in
            // its setter.
            NewsBanner = banner;
        }

        /// <summary>
        /// The CargaTC marker requires a stored card and a positive USD balance before opening the
        /// card-load amount page with the balance in the query; any other value is passed to Shell
        /// unchanged as a route.
        /// </summary>
        private async Task GoToBannerPath(string path)
        {
            if (path == "CargaTC")
            {
                if (_appSettings.NewCardId == string.Empty)
                {
                    _userDialogs.Alert(AppResources.NoCardYet);
                }
                else
                {
                    // As in ChangeCurrency, the explicit null test is needed because a lifted <=
                    // comparison is false for null.
                    if (Amount_USD <= 0 || Amount_USD is null)
                    {
                        _userDialogs.Alert(AppResources.YouDoNotHaveEnoughBalance);
                    }
                    else
                    {
                        await Shell.Current.GoToAsync($"/cashin_card_amount?Account_USD={Amount_USD}");
                    }
                }
            }
            else
                await Shell.Current.GoToAsync(path);
        }

        /// <summary>
        /// Runs from the constructor without being awaited. Nothing happens unless the remote
        /// requested version is newer than the running one. With ForceUpdate the user may open the
        /// store, and the close-application service is called whichever button is chosen;
        /// ShowNewVersion separately offers an optional store prompt.
        /// </summary>
        private async void ManageControlVersions()
        {
            DependencyService.Register<IFirebaseRemoteConfigServices>();

            // Waits for remote config without blocking the calling thread.
            RemoteConfig remoteConfig = await DependencyService.Get<IFirebaseRemoteConfigServices>().GetAsync();

            if (!HasNewVersion(remoteConfig.RequestedVersion))
                return;

            if (remoteConfig.ForceUpdate)
            {
                if (await _userDialogs.ConfirmAsync(
                                                AppResources.TextYouNeedToUpdateTheAppVersion,
                                                AppResources.UpdateNeeded,
                                                AppResources.GoToStore,
                                                AppResources.Exit))
                {
                    OpenStore();
                }

                DependencyService.Register<ICloseApplication>();
                DependencyService.Get<ICloseApplication>().CloseApplication();     
            }


            if (remoteConfig.ShowNewVersion)
            {
                if (await _userDialogs.ConfirmAsync(
                                                "Hay una nueva versión disponible, ¿quieres actualizarla ahora?",
                                                "Actualizacion",
                                                "Ir a la tienda"))
                {
                    OpenStore();
                }
            }
        }

        /// <summary>
        /// True only when both strings have exactly three dot-separated parts and the first part
        /// that differs is larger in fbVersion. Example: 2.10.0 against 2.9.5 compares 2 = 2, then
        /// 10 &gt; 9, so true; a two-part version or identical versions give false. A non-numeric
        /// part makes Convert.ToDecimal throw.
        /// </summary>
        private bool HasNewVersion(string fbVersion)
        {
            var tmpFbVersion = fbVersion.Split('.');
            var tmpCurrent = VersionTracking.CurrentVersion.Split('.');

            if (tmpFbVersion.Length == 3 && tmpCurrent.Length == 3)
            {
                for (int i = 0; i < 3; i++)
                {
                    switch (Compare(Convert.ToDecimal(tmpFbVersion[i]), Convert.ToDecimal(tmpCurrent[i])))
                    {
                        case ">":
                            return true;
                        case "<":
                            return false;
                        case "=":
                            // Equal last parts mean the versions are identical; on earlier parts
                            // the break only leaves the switch, and the loop moves on to the next
                            // part.
                            if (i == 2)
                                return false;
                            else
                                break;

                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Decimals are totally ordered, so one of the three symbols is returned for any pair of
        /// inputs.
        /// </summary>
        private string Compare(decimal a, decimal b)
        {
            if (a > b)
                return ">";
            if (a < b)
                return "<";
            if (a == b)
                return "=";
            return "";
        }

        /// <summary>
        /// Picks the store link by runtime platform; Launcher.OpenAsync is started without
        /// awaiting, so the caller continues immediately.
        /// </summary>
        private void OpenStore()
        {
            string url;
            if (Device.RuntimePlatform == "Android")
                url = "https://play.google.com/store/apps/details?id=com.example.wallet&hl=es_AR&gl=US";
            else
                url = "https://apps.apple.com/us/app/example-wallet/id0000000000";

            Launcher.OpenAsync(new Uri(url));
        }


        /// <summary>
        /// Returns true only when it has registered, fetched a token and subscribed on its own,
        /// which happens on Android when the stored version compares newer than the running one
        /// under HasNewVersion or the stored value is exactly 1.0.0. Any exception, including a
        /// malformed stored version, yields false, so InitializeAsync runs its own subscription
        /// check.
        /// </summary>
        private async Task<bool> UpdateNotificationChannel()
        {
            try
            {
                if (Device.RuntimePlatform != "Android") 
                    return false;

                if (HasNewVersion(_appSettings.CurrentVersion) || _appSettings.CurrentVersion == "1.0.0")
                {
                    // Register for push notifications
                    CrossFirebasePushNotification.Current.RegisterForPushNotifications();

                    // Awaited before the token is read into the request below.
                    await CrossFirebasePushNotification.Current.GetTokenAsync();

                    var request = new SubscribeRequest
                    {
                        UserId = _appSettings.UserId,
                        RegistrationToken = CrossFirebasePushNotification.Current.Token,
                        IsAndroid = DeviceInfo.Platform == DevicePlatform.Android
                    };

                    await _notificationsService.SubscribeDeviceAsync(request);
                    _appSettings.SubscribedToNotifications = true;

                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Only computed for Portuguese. A null Quantity counts as zero.
        /// </summary>
        public async void CalculateRealesAmount()
        {
            // Example: Quantity 10 at a remote rate of 5.2 sets RealesEquivalentAmount to 52; the
            // decimal is cast to double before the multiplication.
            if(!IsPortuguese) return;

            // Waits for the remote exchange rate without blocking the calling thread.
            double dollaros_realesValue = await DependencyService.Get<IFirebaseRemoteConfigServices>().GetDollarsRealesExchangeRateAsync();

            RealesEquivalentAmount = ((double)(Quantity ?? 0)*dollaros_realesValue);
        }

        /// <summary>
        /// Clears every stored onboarding check flag, rejection flag and message, the document
        /// paths and the saved onboarding object, so an incomplete onboarding restarts from an
        /// empty state; here it is called only from the Incomplete branch of GetOnBoardingData.
        /// </summary>
        private void ResetOnboardingSettings()
        {
            _appSettings.IsDniFrontChecked = false;
            _appSettings.IsDniRearChecked = false;
            _appSettings.IsLifeProofChecked = false;
            _appSettings.IsUsrDataChecked = false;
            _appSettings.IsDniFrontRejected = false;
            _appSettings.IsDniRearRejected = false;
            _appSettings.IsLifeProofRejected = false;
            _appSettings.DniFrontRejectedMessage = string.Empty;
            _appSettings.DniRearRejectedMessage = string.Empty;
            _appSettings.LifeProofRejectedMessage = string.Empty;
            _appSettings.PathDniFront = string.Empty;
            _appSettings.PathDniRear = string.Empty;
            _appSettings.PathLifeProof = string.Empty;
            _appSettings.OnboardingObject = string.Empty;
        }

        private async Task SeeCouponDetails(DiscountProduct product)
        {
            // Id 0 marks the built-in benefits-club entry added by GetOutstandingProducts.
            if (product.id == 0)
            {
                await Shell.Current.GoToAsync("benefits");
            }
            else
            {
                await Shell.Current.Navigation.PushAsync(new BenefitProductPage(product));
            }
        }

        /// <summary>
        /// async void so the constructor can start it without waiting; the disclaimer popup is
        /// pushed with animation.
        /// </summary>
        private async void ShowPurchaseDisclamer()
        {
            await PopupNavigation.Instance.PushAsync(new PurchasesDisclaimerPopUpPage(), true);
        }

        #endregion
    }
}
