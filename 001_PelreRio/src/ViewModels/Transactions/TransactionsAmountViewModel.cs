/*
 * Collects the amount and concept of a transfer to SelectedContact and hands them to the next step
 * of the flow. NextClicked rejects any amount that is not above 0 and at most 10000.00 with an
 * alert. A valid amount is serialized with the rest of the transfer as a Transaction in JSON,
 * written to the CurrentTransactionObject setting, and the page then navigates to the commission
 * route. CancelCommand abandons the flow by clearing the stack and going home; GoBackCommand steps
 * back one level.
 */
using System;
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Helpers;
using PelreRio.Models;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Newtonsoft.Json;
using Acr.UserDialogs;
using Xamarin.Forms;
using PelreRio.Languages;

namespace PelreRio.ViewModels.Transactions
{
    public class TransactionsAmountViewModel : BaseViewModel
     {
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
                           
        /// <summary>
        /// Receiver of the transfer; it becomes the Transaction's To field in NextClicked.
        /// </summary>
        private PelreRioContact selectedContact;
        private decimal _amount;
        private string concept;
        private SandboxedCommand nextCommand;
        private SandboxedCommand cancelCommand;
        private SandboxedCommand goBackCommand;

        public TransactionsAmountViewModel(ILoggerService loggerService, IAppSettings appSettings, IUserDialogs userDialogs) : base(loggerService)
        {
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            NextCommand = new SandboxedCommand(NextClicked);
            CancelCommand = new SandboxedCommand(CancelClicked);
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        public PelreRioContact SelectedContact
        {
            get => selectedContact;
            set
            {
                if (Equals(selectedContact, value))
                    return;

                selectedContact = value;
                OnPropertyChanged();
            }
        }
        public decimal Amount
        {
            get => _amount;
            set
            {
                if (decimal.Equals(_amount, value))
                    return;
                // Stores the value rounded to two decimals with decimal.Round's default
                // midpoint-to-even rule, so 12.345 becomes 12.34 and 12.355 becomes 12.36. The
                // equality test above compares the unrounded input, so entering 12.345 while 12.34
                // is stored still raises the notifications.
                _amount = decimal.Round(value, 2);
                OnPropertyChanged();
                // By the INotifyPropertyChanged convention, an empty property name tells bindings
                // to refresh every property, not just Amount.
                OnPropertyChanged(String.Empty);
            }
        }
        public string Concept
        {
            get => concept;
            set
            {
                if (string.Equals(concept, value, StringComparison.Ordinal))
                    return;

                concept = value;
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

        public SandboxedCommand CancelCommand
        {
            get => cancelCommand;
            private set
            {
                if (Equals(cancelCommand, value))
                    return;

                cancelCommand = value;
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

        private async Task GoBack()
        {
            await Shell.Current.GoToAsync("..");
        }

        private async Task NextClicked()
        {
            // Zero and negative amounts are refused here; exactly 10000.00 passes the next check,
            // which uses strictly greater than.
            if (Amount <= 0)
            {
                _userDialogs.Alert(AppResources.YouMustEnterAnAmount, AppResources.ApplicationName,
                    AppResources.Accept);
                return;
            }

            if (Amount > 10000.00M)
            {
                _userDialogs.Alert(AppResources.TheMaximumLimitAllowedIsUsTenThousand, AppResources.ApplicationName, AppResources.Accept);
                return;
            }

            // Date is the device's local time at the moment of confirming; Concept is taken as
            // entered and may be empty.
            var transaction = new Transaction()
            {
                Amount = Amount,
                Concept = Concept,
                Date = DateTime.Now,
                From = _appSettings.UserName,
                To = SelectedContact
            };
            string transactionSerialized = JsonConvert.SerializeObject(transaction);
            // The transfer is passed on as JSON in app settings rather than in the navigation
            // query.
            _appSettings.CurrentTransactionObject = transactionSerialized;
            
            await Shell.Current.GoToAsync("/transaction_commission");
            
        }

        private async Task CancelClicked()
        {
            // Pops to the root without animation before switching to the absolute home route, so
            // the cancelled pages are not left on the stack.
            await Shell.Current.Navigation.PopToRootAsync(false);
            await Shell.Current.GoToAsync("///home");
        }
    }
}
