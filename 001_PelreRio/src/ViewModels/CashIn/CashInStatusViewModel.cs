/*
 * Backs the cash-in result screen: it holds the amount for display and offers a single command
 * that returns the user to the home tab.
 */
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Services.Logger;
using Xamarin.Forms;

namespace PelreRio.ViewModels.CashIn
{
    public class CashInStatusViewModel : BaseViewModel
    {
        public CashInStatusViewModel(ILoggerService loggerService) : base(loggerService)
        {
            ReturnHomeCommand = new SandboxedCommand(ReturnHome);
        }

        private decimal? amount;
        public decimal? Amount
        {
            get => amount;
            set
            {
                // Compares nullable decimals, so setting null over null, or an equal amount,
                // raises no notification.
                if (Amount == value)
                    return;

                amount = value;
                OnPropertyChanged(nameof(Amount));
            }
        }
        private SandboxedCommand returnHomeCommand;
        public SandboxedCommand ReturnHomeCommand
        {
            get => returnHomeCommand;
            private set
            {
                if (Equals(returnHomeCommand, value))
                    return;

                returnHomeCommand = value;
                OnPropertyChanged(nameof(ReturnHomeCommand));
            }
        }
        private async Task ReturnHome()
        {
            // Clears the pushed pages without animation first, then switches to the absolute
            // "///home" route.
            await Shell.Current.Navigation.PopToRootAsync(false);
            await Shell.Current.GoToAsync("///home");
        }
    }
}
