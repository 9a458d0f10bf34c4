/*
 * Backs the receipt screen for a transaction. On initialization it rebuilds the current
 * transaction from the JSON string held in the shared app settings, or uses an empty Transaction
 * when nothing is stored, and then derives the commission and the net amount from it. Each
 * property setter raises a change notification only when the value really changes. Of the two
 * commands, one goes back a single page and the other clears the stored transaction and jumps to
 * the home route.
 */
using PelreRio.Commands;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels.Transactions
{
    public class TransactionsReceiptViewModel : BaseViewModel
    {
        // DI
        private readonly IAppSettings _appSettings;

        // Fields
        private string _transactionTitle;
        private string _pdfFilePath;
        private Transaction _transaction;
        private double _finalAmount;
        private double _commision;

        // Commands
        private SandboxedCommand _returnCommand;
        private SandboxedCommand _goBackCommand;

        public TransactionsReceiptViewModel(ILoggerService loggerService, IAppSettings appSettings) : base(loggerService)
        {
            _appSettings = appSettings;

            ReturnCommand = new SandboxedCommand(Return);
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        /// <summary>
        /// Reads the shared settings value instead of taking a parameter, so the transaction must
        /// already be stored there when this page initializes; the work is synchronous, hence the
        /// completed task.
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
                // Gives the bindings and the arithmetic below a non-null object to read when
                // nothing is stored.
                Transaction = new Transaction();
            }

            // The commission is a percentage of the amount: an Amount of 200 with a
            // CommissionPercent of 5 gives 200 * 5 / 100 = 10, and FinalAmount then becomes 200 -
            // 10 = 190. Commision is set first because FinalAmount reads it.
            Commision = (double.Parse(Transaction.Amount.ToString()) * double.Parse(Transaction.CommissionPercent.ToString())) / 100;
            FinalAmount = double.Parse(Transaction.Amount.ToString()) - Commision;
            return Task.CompletedTask;
        }

        public string TransactionTitle
        {
            get => _transactionTitle;
            private set
            {
                if (string.Equals(_transactionTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                _transactionTitle = value;
                OnPropertyChanged(nameof(TransactionTitle));
            }
        }

        public string PdfFilePath
        {
            get => _pdfFilePath;
            private set
            {
                if (string.Equals(_pdfFilePath, value, StringComparison.Ordinal))
                {
                    return;
                }

                _pdfFilePath = value;
                OnPropertyChanged(nameof(PdfFilePath));
            }
        }

        public Transaction Transaction
        {
            get => _transaction;
            private set
            {
                // The static Equals copes with a null field, so the first assignment of a non-null
                // transaction always notifies.
                if (Equals(_transaction, value))
                {
                    return;
                }

                _transaction = value;
                OnPropertyChanged(nameof(Transaction));
            }
        }

        public double FinalAmount
        {
            get { return _finalAmount; }
            set 
            {
                // Exact double comparison: only an identical value skips the notifications.
                if (_finalAmount == value)
                {
                    return;
                }

                _finalAmount = value;
                OnPropertyChanged(nameof(FinalAmount));
                // An empty property name is the binding convention for "every property changed",
                // so views bound to any member of this view model refresh, not only this one.
                OnPropertyChanged("");
            }
        }

        public double Commision
        {
            get { return _commision; }
            set
            {
                if (_commision == value)
                {
                    return;
                }

                _commision = value;
                OnPropertyChanged(nameof(Commision));
                // Same full refresh as FinalAmount, so each of the two assignments in
                // InitializeAsync raises it.
                OnPropertyChanged("");
            }
        }

        public SandboxedCommand ReturnCommand
        {
            get => _returnCommand;
            private set
            {
                if (Equals(_returnCommand, value))
                {
                    return;
                }

                _returnCommand = value;
                OnPropertyChanged(nameof(ReturnCommand));
            }
        }

        public SandboxedCommand GoBackCommand
        {
            get => _goBackCommand;
            private set
            {
                if (Equals(_goBackCommand, value))
                {
                    return;
                }

                _goBackCommand = value;
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }

        /// <summary>
        /// Hands the file at the given path to the platform share sheet and uses the path itself as
        /// the sheet title; it is a plain public method, not a command.
        /// </summary>
        public async Task ShareClicked(string filePath)
        {
            var request = new ShareFileRequest
            {
                Title = filePath,
                File = new ShareFile(filePath)
            };
            await Share.RequestAsync(request);
        }

        async Task GoBack()
        {
            // Clearing the stored transaction first means the next visit to these screens starts
            // from an empty Transaction, not from this one.
            _appSettings.CurrentTransactionObject = null;

            // Pops the pushed pages without animation before the absolute "///home" route replaces
            // the current location.
            await Shell.Current.Navigation.PopToRootAsync(false);

            await Shell.Current.GoToAsync("///home");
        }

        private async Task Return()
        {
            // ".." is the Shell route for going back one level, to the page that navigated here.
            await Shell.Current.GoToAsync("..");
        }
    }
}
