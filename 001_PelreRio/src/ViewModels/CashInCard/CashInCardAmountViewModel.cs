/*
 * Converts an amount from the USD account into ARS for loading onto a card, at the buying quote
 * raised by a bonus that depends on which amount tier the entry falls in. InitializeAsync loads
 * the tiers before the daily quote, because the quote calculation reads the bonus and default
 * bonus set by the tier load. After that, each change of Amount either recomputes the remaining
 * balance, bonus, final quote and ARS total through CalculateFields, or restores defaults through
 * ResetFields when set to zero. NextClicked validates the entry, asks for confirmation and posts
 * the conversion. On success it attempts an optional registration and then opens the success
 * route.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Extensions;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Models.Benefits;
using PelreRio.Models.OnBoarding;
using PelreRio.Models.Transactions;
using PelreRio.Services;
using PelreRio.Services.FireBase;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Xamarin.Forms;

namespace PelreRio.ViewModels.CashInCard
{
	public class CashInCardAmountViewModel : BaseViewModel
	{
		private readonly IUserDialogs _userDialogs;
		private readonly IBalanceService _balanceService;
		private readonly IAppSettings _appSettings;
		private readonly IOperationsService _operationsService;
		private readonly ITransactionService _transactionService;
		private readonly IOnBoardingService _onBoardingService;
		private decimal _amount;
		private decimal _amount_ARS;
		private decimal _remainingAmount;
		private decimal _bonusPercentage;
		private bool _isMoreThanZero;
        
		/// <summary>
		/// Holds the bonus tiers loaded at initialization. CalculateFields scans it on every amount
		/// change, and its first element supplies DefaultBonus.
		/// </summary>
		public ObservableCollection<PriceDto> BonusPercentages = new ObservableCollection<PriceDto>();

		public CashInCardAmountViewModel(
			ILoggerService loggerService,
			IUserDialogs userDialogs,
			IBalanceService balanceService,
			IAppSettings appSettings,
			IOperationsService operationsService,
			IOnBoardingService onBoardingService,
			ITransactionService transactionService) 
			: base(loggerService)
		{
			_userDialogs = userDialogs;
			_balanceService = balanceService;
			_appSettings = appSettings;
			_operationsService = operationsService;
			_transactionService = transactionService;
			_onBoardingService = onBoardingService;
			// NextClicked runs through the base Execute helper, and the command reports itself
			// unavailable while IsBusy is true.
			NextCommand= new SandboxedCommand(async () => await Execute(NextClicked), () => !IsBusy);
			CancelCommand = new SandboxedCommand(Cancel);
			GoBackCommand = new SandboxedCommand(GoBack);
			_transactionService = transactionService;
		}

		protected override async Task InitializeAsync()
		{
			// The tiers must load before the quote, because GetDailyDollarQuote builds FinalQuote
			// and DefaultFinalQuote from BonusPercentage and DefaultBonus.
			_userDialogs.ShowLoading();
			await GetBonusPercentages();
			await GetDailyDollarQuote();
			_userDialogs.HideLoading();

			await base.InitializeAsync();
		}

		#region Properties

		decimal _account_USD;
		public decimal Account_USD
		{
			get => _account_USD;
			set
			{
				if (decimal.Equals(_account_USD, value))
					return;

				_account_USD = value;
				OnPropertyChanged(nameof(Account_USD));
			}
		}

		decimal _defaultBonus;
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

		public decimal Amount
		{
			get => _amount;
			set
			{
				if (decimal.Equals(_amount, value))
					return;

				_amount = value;
				OnPropertyChanged(nameof(Amount));

				// Zero takes the reset path and any other value the recalculation path.
				// CalculateFields sets Amount again with a rounded value, so an entry of 10.456
				// re-enters this setter as 10.46 and recomputes with it. An already-rounded value
				// stops at the equality check above.
				if (value == Decimal.Zero)
				{
					ResetFields();
				}
				else
				{
					CalculateFields();
				}

				// Next is enabled only for a non-zero amount that does not exceed the USD balance,
				// as judged by the NotEnoughBalance value just computed.
				IsEnabled = value != Decimal.Zero && !NotEnoughBalance;
				// An empty property name tells bindings that every property may have changed, so
				// all dependent labels refresh together.
				OnPropertyChanged("");
			}
		}

		public decimal Amount_ARS
		{
			get => _amount_ARS;
			set
			{
				if (decimal.Equals(_amount_ARS, value))
					return;

				_amount_ARS = value;
				OnPropertyChanged(nameof(Amount_ARS));
				OnPropertyChanged("");
			}
		}

		public decimal RemainingAmount
		{
			get => _remainingAmount;
			set
			{
				if (decimal.Equals(_remainingAmount, value))
					return;

				_remainingAmount = value;
				OnPropertyChanged(nameof(RemainingAmount));
				OnPropertyChanged("");
			}
		}

		public decimal BonusPercentage
		{
			get => _bonusPercentage;
			set
			{
				if (decimal.Equals(_bonusPercentage, value))
					return;

				_bonusPercentage = value;
				OnPropertyChanged(nameof(BonusPercentage));
				OnPropertyChanged("");
			}
		}

		public bool IsMoreThanZero
		{
			get => _isMoreThanZero;
			set
			{
				if (_isMoreThanZero == value)
					return;

				_isMoreThanZero = value;
				OnPropertyChanged(nameof(IsMoreThanZero));
				OnPropertyChanged("");
			}
		}

		bool _notEnoughBalance;
		public bool NotEnoughBalance
		{
			get => _notEnoughBalance;
			set
			{
				if (_notEnoughBalance == value)
					return;

				_notEnoughBalance = value;
				OnPropertyChanged(nameof(NotEnoughBalance));
			}
		}

		bool _isEnabled;
		public bool IsEnabled
		{
			get => _isEnabled;
			set
			{
				if (_isEnabled == value)
					return;

				_isEnabled = value;
				OnPropertyChanged(nameof(IsEnabled));
			}
		}

		/// <summary>
		/// Compares the stored language selection with the name of the Portuguese enum value. The
		/// "LenguageSelected" key must exist in Application.Current.Properties, or the indexer
		/// throws.
		/// </summary>
		public bool IsPortuguese { get => Application.Current.Properties["LenguageSelected"].ToString().Equals(App.Languages.Portuguese.ToString()); }

		DollarQuote _dailyDollarQuote;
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

		decimal _finalQuote;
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

		decimal _defaultFinalQuote;
		public decimal DefaultFinalQuote
		{
			get => _defaultFinalQuote;
			set
			{
				if (decimal.Equals(_defaultFinalQuote, value))
					return;

				_defaultFinalQuote = value;
				OnPropertyChanged(nameof(DefaultFinalQuote));
			}
		}

		double _realesEquivalentAmount;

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

		SandboxedCommand _nextCommand;
		public SandboxedCommand NextCommand
		{
			get => _nextCommand;
			private set
			{
				if (Equals(_nextCommand, value))
					return;

				_nextCommand = value;
				OnPropertyChanged(nameof(NextCommand));
			}
		}

		SandboxedCommand _cancelCommand;
		public SandboxedCommand CancelCommand
		{
			get => _cancelCommand;
			private set
			{
				if (Equals(_cancelCommand, value))
					return;

				_cancelCommand = value;
				OnPropertyChanged(nameof(CancelCommand));
			}
		}

		SandboxedCommand _goBackCommand;
		public SandboxedCommand GoBackCommand
		{
			get => _goBackCommand;
			private set
			{
				if (Equals(_goBackCommand, value))
					return;

				_goBackCommand = value;
				OnPropertyChanged(nameof(GoBackCommand));
			}
		}

		#endregion

		async Task GetBalances()
		{
			decimal defaultUsd = default(decimal);
			// Takes the first balance entry named exactly "USD". If there is none, Account_USD
			// becomes zero.
			var result = (await _balanceService.GetBalanceAsync(_appSettings.UserId)).FirstOrDefault(x => x.Name == "USD");
			Account_USD = Convert.ToDecimal(result?.Balance ?? defaultUsd);
		}

		async Task GetBonusPercentages()
		{
			var previewQuotes = await _operationsService.GetPercentagesAsync(1);

			// BusinessModelId is turned into a string and parsed back, so its text form must be a
			// valid int.
			var modelPrices = await _onBoardingService.GetPricesAsync(int.Parse(_appSettings.BusinessModelId.ToString()));

			BonusPercentages.Clear();
			BonusPercentages.AddRange(modelPrices.Bonus);

			// Tier bounds are inclusive on both ends, and when tiers overlap the last match wins.
			// Amount is zero during initialization, so only a tier that covers zero sets the bonus
			// here.
			foreach (var item in modelPrices.Bonus)
			{
				if (item.MinimumAmount <= Amount && item.MaximumAmount >= Amount)
				{
					BonusPercentage = item.Percentage;
				}
			}

			// The first tier's percentage becomes the fallback bonus restored by ResetFields. The
			// tier list needs at least one entry, or this index throws.
			DefaultBonus = BonusPercentages[0].Percentage;
			OnPropertyChanged(nameof(DefaultBonus));
		}

		async Task GetDailyDollarQuote()
		{
			DailyDollarQuote = await _operationsService.GetDollarQuotesAsync();
			// FinalQuote is the buying quote raised by the bonus percentage: a quote of 100 with a
			// 5 bonus gives 5 + 100 = 105.00. Formatting with "N2" and parsing back rounds the
			// result to two decimals.
			FinalQuote = decimal.Parse((((DailyDollarQuote.Compra*BonusPercentage)/100) + (DailyDollarQuote.Compra)).ToString("N2"));
			DefaultFinalQuote = decimal.Parse((((DailyDollarQuote.Compra*DefaultBonus)/100) + (DailyDollarQuote.Compra)).ToString("N2"));
			OnPropertyChanged(nameof(DailyDollarQuote));
			IsMoreThanZero = Amount > Decimal.Zero;
			OnPropertyChanged(nameof(IsMoreThanZero));
			if (DailyDollarQuote != null)
			{
				// Fills the derived amounts for whatever Amount holds at load time. With a zero
				// Amount this gives zero ARS and a remaining balance equal to Account_USD.
				Amount_ARS = decimal.Parse((decimal.Parse(Amount.ToString()) * FinalQuote).ToString("N2"));
				RemainingAmount = Account_USD - decimal.Parse(Amount.ToString());
				NotEnoughBalance = RemainingAmount < Decimal.Zero;
				OnPropertyChanged(nameof(Amount));
				OnPropertyChanged(nameof(Amount_ARS));
			}
		}

        #region Commands

		Task GoBack() => Shell.Current.GoToAsync("..");

		async Task NextClicked()
		{
			if (!IsEnabled) return;

			// The checks run in order: a positive amount, then enough USD, then an ARS total above
			// 500. Each failure shows one alert and stops.
			if (Amount <= decimal.Zero)
			{
				_userDialogs.Alert(AppResources.EnterAnAmountToLoad);
				return;
			}

			if (decimal.Parse(Amount.ToString()) > Account_USD)
			{
				_userDialogs.Alert(AppResources.YouDoNotHaveEnoughBalance);
				return;
			}

			// The comparison is inclusive, so a total of exactly 500.00 ARS is rejected.
			if (Amount_ARS <= 500)
			{
				_userDialogs.Alert(AppResources.TheMinimunAmountToLoadIs + " AR$500");
				return;
			}

			var confirmResult = await _userDialogs
				.ConfirmAsync(string
					.Format(AppResources.WeWillDiscountFormYourAccount, Amount),
					string.Format(AppResources.DoYouConfirmTheExchange, Amount_ARS.ToString("N2")), 
					AppResources.Yes, 
					AppResources.Cancel);

			if (confirmResult)
			{
				// Convert.ToInt32 rounds the bonus half to even, so 4.5 becomes 4 and 5.5 becomes
				// 6. OriginCurrencyQuote carries the raw buying quote, while TargetCurrencyAmount
				// carries the bonus-adjusted ARS total. CardId and UserId must parse as long.
				var request = new Conversion
				{
					Bonus = Convert.ToInt32(BonusPercentage),
					Date = DateTime.Now,
					CardId = long.Parse(_appSettings.CardId),
					UserId = long.Parse(_appSettings.UserId),
					UserIdNumber = _appSettings.UserIdNumber,
					OriginCurrencyName = "USD",
					TargetCurrencyName = "ARS",
					OriginCurrencyQuote = DailyDollarQuote.Compra,
					OriginCurrencyAmount = decimal.Parse(Amount.ToString()),
					TargetCurrencyAmount = Amount_ARS,
					NewCardId = _appSettings.NewCardId
				};

				_userDialogs.ShowLoading();
				var changed = await _transactionService.ChangeCurrency(request);
				_userDialogs.HideLoading();
				// A false result from the service means the conversion failed, so the user stays
				// on this screen with an alert.
				if (!changed)
				{
					_userDialogs.HideLoading();
					_userDialogs.Alert(AppResources.SomethingGoWrongInTheLoad);
					return;
				}

				// Registration runs only after a successful conversion; if it throws, the success
				// screen is still shown because the currency was already changed.
				try
				{
					await RegisterToAssstaIfNeeded();
				}
				catch (Exception)
				{
				}
				
				_userDialogs.HideLoading();
				await Shell.Current.GoToAsync("successful_payment");
			}
		}

		Task Cancel() => Shell.Current.Navigation.PopToRootAsync(true);

		async Task RegisterToAssstaIfNeeded()
		{
			// Registration happens only when BusinessPartnerId is 0; any other value skips it.
			if (_appSettings.BusinessPartnerId != 0)
				return;

			// The name is split on single spaces, and only the first and last pieces are kept. "A
			// B C" gives first name "A" and last name "C", while a one-word name fills both fields
			// with the same word.
			var userName = _appSettings.UserName.Split(' ');

			var model = new AsistaUserHolderDto()
			{
				userId = _appSettings.UserId,
				firstName = userName.First(),
				lastName = userName.Last(),
				email = _appSettings.UserEmail,
				nationalIdentifier = _appSettings.UserIdNumber,
			};

			await _operationsService.RegisterAsistaUserAsync(model);
		}

        #endregion

		void CalculateFields()
		{
            RemainingAmount = Account_USD - decimal.Parse(Amount.ToString());
            NotEnoughBalance = RemainingAmount < Decimal.Zero;
            IsMoreThanZero = Amount > Decimal.Zero;
            
			#region Nuevo aqui haremos la comparacion con el DailyDollarQuote

			// The last tier whose inclusive bounds contain the amount sets BonusPercentage and
			// FinalQuote. If no tier matches, both keep their previous values, and
			// DailyDollarQuote must be loaded before any tier matches.
			foreach (var item in BonusPercentages)
			{
				if (decimal.Parse(Amount.ToString()) >= item.MinimumAmount && decimal.Parse(Amount.ToString()) <= item.MaximumAmount)
				{
					BonusPercentage = item.Percentage;
					OnPropertyChanged(nameof(BonusPercentage));

					var alcualculo = (((DailyDollarQuote.Compra * BonusPercentage) / 100) + (DailyDollarQuote.Compra)).ToString("N2");

					FinalQuote = decimal.Parse(alcualculo);
				}
			}

			#endregion

			// decimal.Round rounds half to even at two places. An Amount of 50 at a FinalQuote of
			// 105.00 gives 5250.00.
			Amount_ARS = decimal.Round(decimal.Parse(Amount.ToString()) * FinalQuote,2);
    
            // Assigning the rounded value goes back through the Amount setter. That repeats the
            // whole calculation only when rounding actually changed the amount.
            Amount = decimal.Round(Amount, 2);

            CalculateRealesAmount();
		}

		/// <summary>
		/// Restores the zero-amount state: the full USD balance remains, and the default bonus and
		/// its quote come back. Setting Amount to zero first stops at the setter's equality check
		/// when Amount is already zero.
		/// </summary>
		public void ResetFields()
		{
			Amount = Decimal.Zero; 
			Amount_ARS = Decimal.Zero;
			IsMoreThanZero = false;
			NotEnoughBalance = false;
			RemainingAmount = Account_USD;
			BonusPercentage = DefaultBonus;
			FinalQuote = DefaultFinalQuote;
		}

		/// <summary>
		/// Only Portuguese users see a BRL equivalent; the rate is awaited without blocking the
		/// calling thread.
		/// </summary>
		async void CalculateRealesAmount()
		{
			if (!IsPortuguese)
				return;

			// The remote-config service is registered each time before it is resolved.
			DependencyService.Register<IFirebaseRemoteConfigServices>();
			var exchangeRate = await DependencyService.Get<IFirebaseRemoteConfigServices>().GetDollarsRealesExchangeRateAsync();

			// Because this method is async void, CalculateFields does not wait for it, so this
			// value updates only after the rate arrives. The amount is converted to double before
			// multiplying.
			RealesEquivalentAmount = double.Parse(Amount.ToString()) * exchangeRate;
		}
	}
}
