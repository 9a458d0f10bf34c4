/*
 * Drives the first cash-in amount screen, where the entered amount is held as a nullable decimal.
 * The Next command stops an amount under 20 while the stored cash-in count is zero. Otherwise it
 * gets a link from the transaction service, saves it in app settings and opens the form route.
 * Cancel returns to the navigation root, and Go back moves up one Shell level.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using PelreRio.Commands;
using PelreRio.Models;
using PelreRio.Models.Transactions;
using PelreRio.Settings;
using PelreRio.Services.Logger;
using PelreRio.Services;
using System;

namespace PelreRio.ViewModels.CashIn
{
    public class CashInAmountViewModel : BaseViewModel
    {
        readonly IBalanceService _balanceService;
        readonly ITransactionService _transactionService;
		readonly Acr.UserDialogs.IUserDialogs _userDialogs;
		readonly IAppSettings _appSettings;

        public CashInAmountViewModel (
            ILoggerService loggerService,
            IBalanceService balanceService,
            ITransactionService transactionService,
            Acr.UserDialogs.IUserDialogs userDialogs,
            IAppSettings appSettings)
            : base (loggerService)
        {
            _balanceService = balanceService;
            _transactionService = transactionService;
            _userDialogs = userDialogs;
			_appSettings = appSettings;

            // Each handler is wrapped in a SandboxedCommand so views can bind to it. The private
            // setters below raise change notification only when a different command instance is
            // assigned.
            NextCommand = new SandboxedCommand (NextClicked);
            CancelCommand = new SandboxedCommand(Cancel);
			GoBackCommand = new SandboxedCommand(GoBack);
        }

        #region Properties

        decimal? _amount;
        public decimal? Amount
        {
            get => _amount;
            set
            {
                // Nullable.Equals treats two nulls as equal and a null against a value as
                // different, so clearing the entry still notifies the view.
                if (Nullable.Equals(Amount, value))
                    return;

                _amount = value;
                OnPropertyChanged (nameof (Amount));
            }
        }

        /// <summary>
        /// NextClicked does nothing while this is false, so the view must set it before Next can
        /// act.
        /// </summary>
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


		readonly string[] CountriesWithRestrictions = new string[]
		{"China", "Taiwan", "Philippines", "Hong Kong", "Macao", "Malaysia"};



		/// <summary>
		/// Read-only and computed on each access, so it follows the current cash-in count in app
		/// settings rather than a cached value.
		/// </summary>
		public bool HasToShowMinimun
		{
			get
			{
				return HasRestriction();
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

        async Task NextClicked ()
        {
            if (!IsEnabled) return;

			// The minimum-amount error is a dialog only; the user stays on this screen and no link
			// is requested.
			if (ApplyChinaRestriction())
				await _dialogService.ShowErrorDialogAsync(Languages.AppResources.Attention,Languages.AppResources.MinumunAmaountErrorMessage);
			else
			{
				// The loading overlay covers the link request. The link is saved to app settings
				// before navigation so the form screen can read it from there.
				_userDialogs.ShowLoading();
				var nuveiLink = await _transactionService.GetNuveiLinkAsync(_appSettings.UserEmail, Amount.ToString());
				_appSettings.NuveiLink = nuveiLink;
				_userDialogs.HideLoading();

				// The leading slash makes this route absolute rather than relative to the current
				// page.
				await Shell.Current.GoToAsync("/nuvei_form");
			}

        }

        async Task Cancel ()
        {
			await Shell.Current.Navigation.PopToRootAsync(true);
        }

		async Task GoBack()
		{
			await Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// With the local minimum of 20, an Amount of 15 while the cash-in count is 0 returns true
        /// and blocks Next. An Amount of 20 passes. A null Amount makes the lifted comparison
        /// false, so no restriction applies.
        /// </summary>
        private bool ApplyChinaRestriction()
        {
            var minimunAmount = 20;
			if(HasToShowMinimun)
				return Amount<minimunAmount;
			return false;
        }

		/// <summary>
		/// The minimum applies only while the stored cash-in count is exactly zero; any other count
		/// lifts it.
		/// </summary>
		bool HasRestriction()
		{
			return _appSettings.CashInCount == 0;
		}
	}
}
