/*
 * Shows the final cash-in amount, and its Next command returns to the root of the navigation
 * stack.
 */
using System;
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Services.Logger;
using Xamarin.Forms;

namespace PelreRio.ViewModels.CashInCard
{
	public class CashInCardStatusViewModel : BaseViewModel
	{
		public CashInCardStatusViewModel(ILoggerService loggerService) 
			: base(loggerService)
		{
			// Next has no other action than the pop to root, so this screen only displays the
			// received amount.
			NextCommand = new SandboxedCommand(NextClicked);
		}

		decimal _amount;
		public decimal Amount
		{
			get => _amount;
			set
			{
				if (decimal.Equals(_amount, value))
					return;

				_amount = value;
				OnPropertyChanged(nameof(Amount));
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

		async Task NextClicked()
		{
			await Shell.Current.Navigation.PopToRootAsync();
		}
	}
}
