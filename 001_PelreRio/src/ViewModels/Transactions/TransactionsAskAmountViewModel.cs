/*
 * View model for asking a contact for money, whose selected contact, amount and concept are bound
 * from the page. The next command checks that the amount is above zero and at most 10,000.00, then
 * shows a loading dialog while the transaction service sends the request. It then stores the
 * resulting transaction as JSON in app settings and navigates to the success route. Cancel clears
 * the navigation stack and returns home, while go back moves up one level.
 */
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelreRio.ViewModels.Transactions
{
    public class TransactionsAskAmountViewModel : BaseViewModel
    {
        private readonly ITransactionService _transactionService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;

        public TransactionsAskAmountViewModel(ILoggerService loggerService, ITransactionService transactionService, IAppSettings appSettings, IUserDialogs userDialogs) : base(loggerService)
        {
            _transactionService = transactionService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;

            NextCommand = new SandboxedCommand(NextClicked);
            CancelCommand = new SandboxedCommand(CancelClicked);
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        private PelreRioContact _selectedContact;
        public PelreRioContact SelectedContact
        {
            get => _selectedContact;
            set => SetProperty(ref _selectedContact, value);
        }

        private decimal _amount;
        public decimal Amount
        {
            get => _amount;
            set
            {
                // Compares the raw incoming value with the stored rounded value, so setting 1.234
                // while 1.23 is stored still passes and re-rounds to 1.23.
                if (_amount == value)
                {
                    return;
                }

                // decimal.Round with two digits uses banker's rounding by default, so 2.345
                // becomes 2.34 and 2.355 becomes 2.36.
                _amount = decimal.Round(value, 2);
                OnPropertyChanged(nameof(Amount));
                // An empty property name conventionally tells bindings that every property has
                // changed, so all bound values refresh after an amount change.
                OnPropertyChanged(string.Empty);
            }
        }

        private string _concept;
        public string Concept
        {
            get => _concept;
            set => SetProperty(ref _concept, value);
        }

        private SandboxedCommand _nextCommand;
        public SandboxedCommand NextCommand
        {
            get => _nextCommand;
            private set => SetProperty(ref _nextCommand, value);
        }

        private SandboxedCommand _cancelCommand;
        public SandboxedCommand CancelCommand
        {
            get => _cancelCommand;
            private set => SetProperty(ref _cancelCommand, value);
        }

        private SandboxedCommand _goBackCommand;
        public SandboxedCommand GoBackCommand
        {
            get => _goBackCommand;
            private set => SetProperty(ref _goBackCommand, value);
        }

        private async Task GoBack()
        {
            await Shell.Current.GoToAsync("..");
        }

        private async Task NextClicked()
        {
            // Rejects zero and negative amounts before any service call or loading dialog.
            if (Amount <= 0)
            {
                _userDialogs.Alert(AppResources.YouMustEnterAnAmount, AppResources.ApplicationName, AppResources.Accept);
                return;
            }

            // The check is strictly greater, so exactly 10000.00 is accepted.
            if (Amount > 10000.00M)
            {
                _userDialogs.Alert(AppResources.TheMaximumLimitAllowedIsUsTenThousand, AppResources.ApplicationName, AppResources.Accept);
                return;
            }

            _userDialogs.ShowLoading();

            try
            {
                await AskMoneyAsync();
                // Keeps the loading dialog visible for another half second after the request has
                // finished.
                await Task.Delay(500);
            }
            finally
            {
                _userDialogs.HideLoading();
            }

            // Only reached when AskMoneyAsync completes. If it throws, the loading dialog is still
            // hidden, but the navigation does not happen.
            await Shell.Current.GoToAsync("/transaction_ask_success");
        }

        private async Task CancelClicked()
        {
            // Pops without animation so the stack is empty before the absolute home route is
            // applied.
            await Shell.Current.Navigation.PopToRootAsync(false);
            await Shell.Current.GoToAsync("///home");
        }

        private async Task AskMoneyAsync()
        {
            // SelectedContact must already be set, because reading UserId from a null contact
            // throws and the exception propagates out of the next command.
            var sendMoneyRequest = new SendMoneyRequest
            {
                ContactIdTo = SelectedContact.UserId,
                Amount = Amount,
                Concept = Concept
            };

            var sendmoneyResponse = await _transactionService.AskMoneyAsync(_appSettings.UserId, sendMoneyRequest);

            // Combines the local inputs with the Date and ReferenceCode from the service response,
            // and takes the sender name from settings.
            var transaction = new Transaction
            {
                Amount = Amount,
                Concept = Concept,
                Date = sendmoneyResponse.Date,
                From = _appSettings.UserName,
                ReferenceCode = sendmoneyResponse.ReferenceCode,
                To = SelectedContact
            };

            var jsonTransaction = JsonConvert.SerializeObject(transaction);

            // Overwrites any previously stored transaction JSON.
            _appSettings.CurrentTransactionObject = jsonTransaction;
        }
    }
}
