/*
 * Works out the fee for a pending send and then performs the send. OnAppearing loads the
 * Transaction from the JSON in CurrentTransactionObject. InitializeAsync then fetches the fee
 * table for the configured business model and derives the percentage, commission and net amount
 * from Transaction.Amount. Sending posts a SendMoneyRequest, overwrites CurrentTransactionObject
 * with the server's date and reference code plus the local details, and navigates to the success
 * screen that reads it.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Helpers;
using PelreRio.Models;
using PelreRio.Models.OnBoarding;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels.Transactions
{
    public class TransactionsCommissionViewModel : BaseViewModel
    {
        #region Attributes

        private readonly ITransactionService _transactionService;
        private readonly IOperationsService _operationsService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private readonly IOnBoardingService _onBoardingService;

        private Transaction _transaction;
        private decimal _commission;
        private decimal _commissionPercent;
        private decimal _amountAfterCommission;
        private SandboxedCommand _sendMoneyCommand;
        private SandboxedCommand _goBackCommand;

        #endregion

        #region Constructor

        public TransactionsCommissionViewModel(ILoggerService loggerService,
            ITransactionService transactionService,
            IOperationsService operationsService,
            IAppSettings appSettings,
            IOnBoardingService onBoardingService,
            IUserDialogs userDialogs) : base(loggerService)
        {
            _transactionService = transactionService;
            _operationsService = operationsService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            _onBoardingService = onBoardingService;

            SendMoneyCommand = new SandboxedCommand(SendMoneyClicked);
            GoBackCommand = new SandboxedCommand(GoBackClicked);
        }

       

        #endregion

        #region Overrides

        /// <summary>
        /// Needs Transaction to be set already (OnAppearing sets it), because every fee step reads
        /// Transaction.Amount.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // BusinessModelId is turned into text and parsed back as an int for the prices
            // request; a value whose text is not an integer makes int.Parse throw.
            var prices =
                await _onBoardingService.GetPricesAsync(
                    int.Parse(_appSettings.BusinessModelId.ToString()));


            // Each fee band whose inclusive range contains the amount overwrites
            // CommissionPercent, so with overlapping bands the last match wins. With no match the
            // percentage keeps its prior value, which is 0 on a fresh instance.
            foreach (var price in prices.Fee)
                if (price.MinimumAmount <= Transaction.Amount && price.MaximumAmount >= Transaction.Amount)
                    CommissionPercent = price.Percentage;

            // The percentage is held as a whole number, so the product is divided by 100: for an
            // amount of 200 at 1.5, Commission is 3 and AmountAfterCommission below is 197.
            Commission = (Transaction.Amount * CommissionPercent) / 100;


            AmountAfterCommission = Transaction.Amount - Commission;
        }

        /// <summary>
        /// Reloads Transaction from the stored JSON each time the page appears, falling back to an
        /// empty Transaction when nothing is stored.
        /// </summary>
        public override void OnAppearing()
        {
            var transaction = _appSettings.CurrentTransactionObject;

            Transaction = !string.IsNullOrEmpty(transaction)
                ? JsonConvert.DeserializeObject<Transaction>(transaction)
                : new Transaction();

        }




        #endregion

        #region Properties


        public Transaction Transaction
        {
            get => _transaction;
            set
            {
                if (Equals(_transaction, value))
                    return;

                _transaction = value;
                OnPropertyChanged();
            }
        }

        public decimal Commission
        {
            get => _commission;
            set
            {
                if (Equals(_commission, value))
                    return;

                _commission = value;
                OnPropertyChanged();
            }
        }

        public decimal CommissionPercent
        {
            get => _commissionPercent;
            set
            {
                if (Equals(_commissionPercent, value))
                    return;

                _commissionPercent = value;
                OnPropertyChanged();
            }
        }

        public decimal AmountAfterCommission
        {
            get => _amountAfterCommission;
            set
            {
                if (Equals(_amountAfterCommission, value))
                    return;

                _amountAfterCommission = value;
                OnPropertyChanged();
            }
        }

        public SandboxedCommand SendMoneyCommand
        {
            get => _sendMoneyCommand;
            private set
            {
                if (Equals(_sendMoneyCommand, value))
                    return;

                _sendMoneyCommand = value;
                OnPropertyChanged();
            }
        }

        public SandboxedCommand GoBackCommand
        {
            get => _goBackCommand;
            private set
            {
                if (Equals(_goBackCommand, value))
                    return;

                _goBackCommand = value;
                OnPropertyChanged();
            }
        }


       #endregion

        #region Methods

        /// <summary>
        /// The loading dialog stays visible through the send and a further 500 ms pause. If
        /// SendMoneyAsync throws, the finally block hides the dialog and the navigation to the
        /// success screen is skipped.
        /// </summary>
        private async Task SendMoneyClicked()
        {
            _userDialogs.ShowLoading();

            try
            {
                await SendMoneyAsync();
                await Task.Delay(500);
            }
            finally
            {
                _userDialogs.HideLoading();
            }

            await Shell.Current.GoToAsync("/transaction_success");
        }


        private async Task GoBackClicked()
        {
            // The relative ".." route goes back one page in the Shell navigation stack.
            await Shell.Current.GoToAsync("..");
        }




        /// <summary>
        /// The recipient is identified by Transaction.To.UserId. The reply's Date and ReferenceCode
        /// are merged with the local amount, concept, recipient and percentage into a new
        /// Transaction.
        /// </summary>
        private async Task SendMoneyAsync()
        {
            var request = new SendMoneyRequest
            {
                ContactIdTo = Transaction.To.UserId,
                Amount = Transaction.Amount,
                Concept = Transaction.Concept
            };

            var response = await _transactionService.SendMoneyAsync(_appSettings.UserId, request);

            var transactionObject = JsonConvert.SerializeObject(new Transaction
            {
                Amount = Transaction.Amount, 
                Concept = Transaction.Concept, 
                Date = response.Date,
                From = _appSettings.UserName,
                ReferenceCode = response.ReferenceCode,
                To = Transaction.To,
                CommissionPercent = CommissionPercent
            });

            // TransactionsAskSuccessViewModel reads this stored value next. Only CommissionPercent
            // is kept, so the success screen receives neither Commission nor the net amount.
            _appSettings.CurrentTransactionObject = transactionObject;
        }

        #endregion
    }
}
