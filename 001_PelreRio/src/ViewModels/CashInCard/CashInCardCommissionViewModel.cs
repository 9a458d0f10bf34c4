/*
 * Shows a card cash-in breakdown when the page appears: Amount_USD is converted at a fixed rate,
 * and 10% of the result is taken as commission. Confirming sends a cash-out request with the
 * original amount and the net amount, then opens the status route with the net amount in its query
 * string.
 */
using System;
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Xamarin.Forms;

namespace PelreRio.ViewModels.CashInCard
{
	public class CashInCardCommissionViewModel : BaseViewModel
	{
		readonly IBalanceService _balanceService;
		readonly IAppSettings _appSettings;

		public CashInCardCommissionViewModel(
			ILoggerService loggerService,
			IBalanceService balanceService,
			IAppSettings appSettings) 
			: base(loggerService)
		{
			_balanceService = balanceService;
			_appSettings = appSettings;
			ConfirmCashInCommand = new SandboxedCommand(ConfirmCashIn);
			GoBackCommand = new SandboxedCommand(GoBack);
		}

		public override void OnAppearing()
		{

			try
			{
				// The rate is a fixed literal, so these figures do not depend on any service
				// response.
				Exchange = (decimal)84.63;

				// With Amount_USD 10, the converted amount is 846.3, the commission is 84.63 and
				// the net amount is 761.67. Both values are rounded half to even at two places.
				Commission = decimal.Round(Amount_USD * Exchange * (decimal)0.1, 2);
				AmountAfterCommission = decimal.Round((Amount_USD * Exchange) - Commission, 2);
			}
			catch (Exception)
			{
			}
		}

		#region Properties

		decimal _amount_USD;
		public decimal Amount_USD
		{
			get { return _amount_USD; }
			set
			{
				if (decimal.Equals(_amount_USD, value))
					return;

				_amount_USD = value;
				OnPropertyChanged(nameof(Amount_USD));
			}
		}

		decimal _comission;
		public decimal Commission
		{
			get { return _comission; }
			set
			{
				if (decimal.Equals(_comission, value))
					return;

				_comission = value;
				OnPropertyChanged(nameof(Commission));
			}
		}

		decimal _exchange;
		public decimal Exchange
		{
			get { return _exchange; }
			set
			{
				if (decimal.Equals(_exchange, value))
					return;

				_exchange = value;
				OnPropertyChanged(nameof(Exchange));
			}
		}

		decimal _amountAfterCommission;
		public decimal AmountAfterCommission
		{
			get { return _amountAfterCommission; }
			set
			{
				if (decimal.Equals(_amountAfterCommission, value))
					return;

				_amountAfterCommission = value;
				OnPropertyChanged(nameof(AmountAfterCommission));
			}
		}

		SandboxedCommand _confirmCashInCommand;
		public SandboxedCommand ConfirmCashInCommand
		{
			get => _confirmCashInCommand;
			private set
			{
				if (Equals(_confirmCashInCommand, value))
					return;

				_confirmCashInCommand = value;
				OnPropertyChanged(nameof(ConfirmCashInCommand));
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

		Task GoBack() => Shell.Current.GoToAsync("..");

		/// <summary>
		/// The request carries the USD amount as the source and the commission-reduced amount as
		/// the target.
		/// </summary>
		async Task ConfirmCashIn()
		{
			var request = new CashOutRequest
			{
				AmountFrom = Amount_USD,
				AmountTo = AmountAfterCommission
			};

			await _balanceService.CashOutAsync(_appSettings.UserId, request);

			// The net amount is formatted into the query string so the status screen can receive
			// it.
			await Shell.Current.GoToAsync($"/cashin_card_status?amount={AmountAfterCommission}");
		}
	}
}
