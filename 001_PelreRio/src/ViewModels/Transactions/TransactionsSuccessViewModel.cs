/*
 * Backs the screen shown after a transaction completes. On initialization it rebuilds the
 * transaction from the JSON string in the shared app settings, or uses an empty Transaction when
 * none is stored. One command shows a loading dialog, builds a receipt request from the
 * transaction's reference code and navigates to the receipt route, whose view model reads the same
 * settings value. The other command clears that value and returns to home.
 */
using PelreRio.Commands;
using PelreRio.Helpers;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Acr.UserDialogs;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels.Transactions
{
    public class TransactionsSuccessViewModel : BaseViewModel
    {
        // DI
        private readonly ITransactionService _transactionService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;

        //Fields
        private Transaction _transaction;

        // Commands
        private SandboxedCommand _generateReceiptCommand;
        private SandboxedCommand _returnHomeCommand;

        public TransactionsSuccessViewModel(ILoggerService loggerService,
            ITransactionService transactionService,
            IAppSettings appSettings,
            IUserDialogs userDialogs) : base(loggerService)
        {
            _transactionService = transactionService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;

            GenerateReceiptCommand = new SandboxedCommand(GenerateReceipt);
            ReturnHomeCommand = new SandboxedCommand(ReturnHome);
        }

        /// <summary>
        /// Nothing is cleared here, so the stored JSON stays available to the receipt page that
        /// GenerateReceipt opens next.
        /// </summary>
        protected override Task InitializeAsync()
        {
            var transactionObject = _appSettings.CurrentTransactionObject;
            if (!string.IsNullOrEmpty(transactionObject))
            {
                Transaction = JsonConvert.DeserializeObject<Transaction>(transactionObject);
            }
            else
            {
                // Gives bindings a non-null object to read when nothing is stored.
                Transaction = new Transaction();
            }

            return Task.CompletedTask;
        }

        public Transaction Transaction
        {
            get => _transaction;
            private set
            {
                if (Equals(_transaction, value))
                {
                    return;
                }

                _transaction = value;
                OnPropertyChanged(nameof(Transaction));
            }
        }

        public SandboxedCommand GenerateReceiptCommand
        {
            get => _generateReceiptCommand;
            private set
            {
                if (Equals(_generateReceiptCommand, value))
                {
                    return;
                }

                _generateReceiptCommand = value;
                OnPropertyChanged(nameof(GenerateReceiptCommand));
            }
        }

        public SandboxedCommand ReturnHomeCommand
        {
            get => _returnHomeCommand;
            private set
            {
                if (Equals(_returnHomeCommand, value))
                {
                    return;
                }

                _returnHomeCommand = value;
                OnPropertyChanged(nameof(ReturnHomeCommand));
            }
        }

        private async Task GenerateReceipt()
        {
            // The loading dialog is hidden again before navigation starts, so it only covers
            // building the request.
            _userDialogs.ShowLoading("Aguarde mientras generamos su recibo...");

            ReceiptRequest receiptRequest = new ReceiptRequest()
            {
                ReferenceCode = Transaction.ReferenceCode
            };

            _userDialogs.HideLoading();
            // A relative route, so the receipt page is pushed on top of this one, and its ".."
            // return leads back here.
            await Shell.Current.GoToAsync("transaction_receipt");
        }

        private async Task ReturnHome()
        {
            // Same teardown as the receipt page's GoBack: clear the stored transaction, pop the
            // pushed pages without animation, then switch to the absolute home route.
            _appSettings.CurrentTransactionObject = null;

            await Shell.Current.Navigation.PopToRootAsync(false);

            await Shell.Current.GoToAsync("///home");
        }
    }
}
