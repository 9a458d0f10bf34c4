/*
 * Lists the current user's pending money movements, split into those the user receives and the
 * rest. InitializeAsync and the refresh command both call GetPendingMovements. It fetches the
 * pending sends for the stored user id, then refills two observable collections in place, sorting
 * each movement by whether its recipient email equals the stored email. Two flags, changed only
 * together through ChangeActivitiesTab, record which list is selected. Each entry becomes an item
 * view model that receives the transaction, dialog, balance and settings services, so actions on a
 * single movement are handled by the item and not here.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.ViewModels.Items;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class TransactionsPendingApprovalViewModel : BaseViewModel
    {
        private readonly ITransactionService _transactionService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private IBalanceService _balanceService;
        /// <summary>
        /// Both collections are created at construction and afterwards only cleared and refilled,
        /// so a view bound to them stays attached to the same instances and updates through
        /// collection-change events rather than property changes.
        /// </summary>
        private ObservableCollection<PendingTransactionsItemViewModel> _pendingMoneyReceipts = new ();
        private ObservableCollection<MovementResponse> _pendingMoneyTransfer = new ();
        /// <summary>
        /// Holds the last fetched list, which each fetch replaces as a whole.
        /// </summary>
        private List<MovementResponse> _movementResponse;
        /// <summary>
        /// Starts true so the received list is the selected tab before any command runs; the sent
        /// flag starts false.
        /// </summary>
        private bool _receivedActivititesSelected = true;
        private bool _sentActivititesSelected;
        private bool _showGraphs;
        private bool _isRefreshing;
        private SandboxedCommand _selectReceivedActivititesCommand;
        private SandboxedCommand _selectSentActivititesCommand;
        private SandboxedCommand _goBackCommand;
        private SandboxedCommand _refreshViewCommand;

        public TransactionsPendingApprovalViewModel(ILoggerService loggerService, ITransactionService transactionService, IAppSettings appSettings, IBalanceService balanceService, IUserDialogs userDialogs) : base(loggerService)
        {
            _transactionService = transactionService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            _balanceService = balanceService;

            SelectReceivedActivititesCommand = new SandboxedCommand(SelectReceivedActivitites);
            SelectSentActivititesCommand = new SandboxedCommand(SelectSentActivitites);
            RefreshViewCommand = new SandboxedCommand(RefreshView);
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // The loading overlay is shown before the fetch and hidden in finally, so it closes
            // even when the fetch throws. The exception is not caught here and reaches the caller
            // of InitializeAsync.
            _userDialogs.ShowLoading();

            try
            {
                await GetPendingMovements();
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        #region Properties

        public ObservableCollection<PendingTransactionsItemViewModel> PendingMoneyReceipts
        {
            get => _pendingMoneyReceipts;
            set
            {
                if (Equals(_pendingMoneyReceipts, value))
                    return;

                _pendingMoneyReceipts = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<MovementResponse> PendingMoneyTransfer
        {
            get => _pendingMoneyTransfer;
            set
            {
                if (Equals(_pendingMoneyTransfer, value))
                    return;

                _pendingMoneyTransfer = value;
                OnPropertyChanged();
            }
        }

        public bool ReceivedActivititesSelected
        {
            get => _receivedActivititesSelected;
            private set
            {
                if (_receivedActivititesSelected == value)
                    return;

                _receivedActivititesSelected = value;
                OnPropertyChanged();
            }
        }

        public bool SentActivititesSelected
        {
            get => _sentActivititesSelected;
            private set
            {
                if (_sentActivititesSelected == value)
                    return;

                _sentActivititesSelected = value;
                OnPropertyChanged();
            }
        }

        public bool ShowGraphs
        {
            get => _showGraphs;
            set
            {
                if (_showGraphs == value)
                    return;

                _showGraphs = value;
                OnPropertyChanged();
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            private set
            {
                if (_isRefreshing == value)
                    return;

                _isRefreshing = value;
                OnPropertyChanged();
            }
        }

        public SandboxedCommand SelectReceivedActivititesCommand
        {
            get => _selectReceivedActivititesCommand;
            private set
            {
                if (Equals(_selectReceivedActivititesCommand, value))
                {
                    return;
                }

                _selectReceivedActivititesCommand = value;
                OnPropertyChanged();
            }
        }

        public SandboxedCommand SelectSentActivititesCommand
        {
            get => _selectSentActivititesCommand;
            private set
            {
                if (Equals(_selectSentActivititesCommand, value))
                {
                    return;
                }

                _selectSentActivititesCommand = value;
                OnPropertyChanged();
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
                OnPropertyChanged();
            }
        }

        public SandboxedCommand RefreshViewCommand
        {
            get => _refreshViewCommand;
            private set
            {
                if (Equals(_refreshViewCommand, value))
                    return;

                _refreshViewCommand = value;
                OnPropertyChanged();
            }
        }
        #endregion

        private async Task GoBack()
        {
            await Shell.Current.GoToAsync("..");
        }

        private Task SelectReceivedActivitites()
        {
            ChangeActivitiesTab(true, false);
            return Task.CompletedTask;
        }

        private Task SelectSentActivitites()
        {
            ChangeActivitiesTab(false, true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets both flags together, and the two commands pass opposite values, so after either
        /// command exactly one flag is true. Tapping the tab that is already selected raises no
        /// change, because the setters skip equal values.
        /// </summary>
        private void ChangeActivitiesTab(bool received, bool sent)
        {
            ReceivedActivititesSelected = received;
            SentActivititesSelected = sent;
        }

        /// <summary>
        /// IsRefreshing brackets the fetch, so a bound refresh indicator is on while it runs. It
        /// returns to false only after the await completes normally.
        /// </summary>
        private async Task RefreshView()
        {
            IsRefreshing = true;
            await GetPendingMovements();
            IsRefreshing = false;
        }

        private async Task GetPendingMovements()
        {
            // The request is awaited before either collection is cleared, so if it fails both
            // lists keep their previous contents.
            _movementResponse = await _transactionService.GetPendingMoneySends(_appSettings.UserId);

            PendingMoneyReceipts.Clear();
            PendingMoneyTransfer.Clear();

            // Every movement lands in exactly one list. For example, with stored email A and
            // movements addressed to A and to B, the first goes to PendingMoneyReceipts and the
            // second to PendingMoneyTransfer. The == check is case-sensitive, so an address that
            // differs from A only in case goes to the transfer list.
            foreach (var movements in _movementResponse)
            {
                if (movements.UserToEmail == _appSettings.UserEmail)
                {
                    PendingMoneyReceipts.Add(new PendingTransactionsItemViewModel(_transactionService, _userDialogs, _balanceService, _appSettings, movements));
                }
                else
                {
                    PendingMoneyTransfer.Add(new PendingTransactionsItemViewModel(_transactionService, _userDialogs, _balanceService, _appSettings, movements));
                }
            }
        }
    }
}
