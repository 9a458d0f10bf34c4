/*
 * Loads the current user's transfers, cash-ins and cash-outs, merges them into three newest-first
 * lists (all, received, sent) and builds chart entries from those lists for the activity screen.
 * InitializeAsync first fills the raw fields, then calls GetUserTransactionsByActivityTypeAsync
 * three times with different flags, and only then builds the charts, because the chart methods
 * count the filled lists. Three commands switch the visible tab by setting three selection flags,
 * and exactly one of those flags is true. A fourth command navigates back. Bindable properties
 * raise change notifications only when their value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Enums;
using PelreRio.Extensions;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.Languages;
using PelreRio.Utilities;
using Microcharts;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels.Activity
{
    public class ActivityViewModel : BaseViewModel
    {
        private readonly ITransactionService _transactionService;
        private readonly IBalanceService _balanceService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private readonly ActivityType _activityType;
        private readonly IContactsService _contactsService;

        /// <summary>
        /// These bound collections are created once and filled in place by InitializeAsync, not
        /// replaced through the private setters.
        /// </summary>
        private ObservableCollection<UserTransaction> _allTransactions = new ObservableCollection<UserTransaction>();
        private ObservableCollection<UserTransaction> _receivedTransactions = new ObservableCollection<UserTransaction>();
        private ObservableCollection<UserTransaction> _sentTransactions = new ObservableCollection<UserTransaction>();
        private ObservableCollection<ChartEntry> _allTransactionsChartEntries = new ObservableCollection<ChartEntry>();
        private ObservableCollection<ChartEntry> _receivedTransactionsChartEntries = new ObservableCollection<ChartEntry>();
        private ObservableCollection<ChartEntry> _sentTransactionsChartEntries = new ObservableCollection<ChartEntry>();
        private bool _allActivititesSelected= true;
        private bool _receivedActivititesSelected;
        private bool _sentActivititesSelected;
        private bool _showGraphs;
        private bool _allTransactionsChartEntriesLoaded;
        private bool _receivedTransactionsChartEntriesLoaded;
        private bool _sentTransactionsChartEntriesLoaded;
        private SandboxedCommand _selectAllActivititesCommand;
        private SandboxedCommand _selectReceivedActivititesCommand;
        private SandboxedCommand _selectSentActivititesCommand;
        private SandboxedCommand _goBackCommand;

        /// <summary>
        /// These raw service results are read by GetUserTransactionsByActivityTypeAsync instead of
        /// being passed to it, so they must be loaded before it is called.
        /// </summary>
        private List<MovementResponse> _movements = new List<MovementResponse>();
        private List<UserMovements> _cashIns = new List<UserMovements>();
        private List<UserMovements> _cashOuts = new List<UserMovements>();
        /// <summary>
        /// Replaced with the contacts service result on every call that includes movements; the
        /// received and sent filters match movement emails against it.
        /// </summary>
        private List<PelreRioContact> _pelreRioUsers = new List<PelreRioContact>();

        public ActivityViewModel(ILoggerService loggerService,
            ITransactionService transactionService,
            IBalanceService balanceService,
            IContactsService contactsService,
            IAppSettings appSettings,
            IUserDialogs userDialogs,
            ActivityType type = ActivityType.All) :
        base(loggerService)
        {
            _transactionService = transactionService;
            _balanceService = balanceService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            _activityType = type;
            _contactsService = contactsService;

            // SandboxedCommand is built from Task-returning methods, so the synchronous tab
            // handlers return Task.CompletedTask.
            SelectAllActivititesCommand = new SandboxedCommand(SelectAllActivitites);
            SelectReceivedActivititesCommand = new SandboxedCommand(SelectReceivedActivitites);
            SelectSentActivititesCommand = new SandboxedCommand(SelectSentActivitites);
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            _userDialogs.ShowLoading();
            try
            {

            // All three lists are keyed by the stored user id; the transfer query passes false and
            // 100 as its other arguments.
            _movements = await _transactionService.GetTransactionsAsync(_appSettings.UserId, false, 100);
            _cashIns = await _balanceService.GetUserCashInsAsync(_appSettings.UserId);
            _cashOuts = await _balanceService.GetUserCashOutsAsync(_appSettings.UserId);

            // The flags are movements, cash-ins, cash-outs, received and send. All uses every
            // source with neither filter, Received adds cash-ins to received movements, and Sent
            // adds cash-outs to sent movements.
            var allTransactions = await GetUserTransactionsByActivityTypeAsync(true, true, true);
            var receivedTransactions = await GetUserTransactionsByActivityTypeAsync(true, true, false, true);
            var sentTransactions = await GetUserTransactionsByActivityTypeAsync(true, false, true, false, true);

            AllTransactions.AddRange(allTransactions);
            ReceivedTransactions.AddRange(receivedTransactions);
            SentTransactions.AddRange(sentTransactions);


            // The field already starts true, so this raises no notification unless a tab command
            // changed the selection earlier.
            AllActivititesSelected = true;
            // Runs after the AddRange calls, because each chart counts the Sent and Received
            // collections.
            GenerateAllTransactionsCharts();
            GenerateReceivedTransactionsCharts();
            GenerateSentTransactionsCharts();

            }
            finally
            {
                // Runs even if an await above throws, so the loading dialog is always dismissed.
                _userDialogs.HideLoading();
            }
        }

        public ObservableCollection<UserTransaction> AllTransactions
        {
            get => _allTransactions;
            private set
            {
                // ObservableCollection does not override Equals, so this compares references;
                // assigning the same instance does nothing.
                if (Equals(AllTransactions, value))
                    return;
                _allTransactions = value;
                OnPropertyChanged(nameof(AllTransactions));
            }
        }

        public ObservableCollection<UserTransaction> ReceivedTransactions
        {
            get => _receivedTransactions;
            private set
            {
                if (Equals(ReceivedTransactions, value))
                    return;
                _receivedTransactions = value;
                OnPropertyChanged(nameof(ReceivedTransactions));
            }
        }

        public ObservableCollection<UserTransaction> SentTransactions
        {
            get => _sentTransactions;
            private set
            {
                if (Equals(SentTransactions, value))
                    return;
                _sentTransactions = value;
                OnPropertyChanged(nameof(SentTransactions));
            }
        }

        public ObservableCollection<ChartEntry> AllTransactionsChartEntries
        {
            get => _allTransactionsChartEntries;
            private set
            {
                if (Equals(AllTransactionsChartEntries, value))
                    return;
                _allTransactionsChartEntries = value;
                OnPropertyChanged(nameof(AllTransactionsChartEntries));
            }
        }

        public ObservableCollection<ChartEntry> ReceivedTransactionsChartEntries
        {
            get => _receivedTransactionsChartEntries;
            private set
            {
                if (Equals(ReceivedTransactionsChartEntries, value))
                    return;
                _receivedTransactionsChartEntries = value;
                OnPropertyChanged(nameof(ReceivedTransactionsChartEntries));
            }
        }

        public ObservableCollection<ChartEntry> SentTransactionsChartEntries
        {
            get => _sentTransactionsChartEntries;
            private set
            {
                if (Equals(SentTransactionsChartEntries, value))
                    return;
                _sentTransactionsChartEntries = value;
                OnPropertyChanged(nameof(SentTransactionsChartEntries));
            }
        }

        /// <summary>
        /// One of three mutually exclusive tab flags, kept consistent by ChangeActivitiesTab.
        /// </summary>
        public bool AllActivititesSelected
        {
            get => _allActivititesSelected;
            private set
            {
                if (_allActivititesSelected == value)
                    return;

                _allActivititesSelected = value;
                OnPropertyChanged(nameof(AllActivititesSelected));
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
                OnPropertyChanged(nameof(ReceivedActivititesSelected));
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
                OnPropertyChanged(nameof(SentActivititesSelected));
            }
        }

        /// <summary>
        /// This is the only bindable property with a public setter, so the view can toggle it
        /// directly.
        /// </summary>
        public bool ShowGraphs
        {
            get => _showGraphs;
            set
            {
                if (_showGraphs == value)
                    return;
                _showGraphs = value;
                OnPropertyChanged(nameof(ShowGraphs));
            }
        }

        /// <summary>
        /// Set true once the matching generator has run, even if it added no entries, so a true
        /// value does not mean the chart has data.
        /// </summary>
        public bool AllTransactionsChartEntriesLoaded
        {
            get => _allTransactionsChartEntriesLoaded;
            private set
            {
                if (_allTransactionsChartEntriesLoaded == value)
                    return;
                _allTransactionsChartEntriesLoaded = value;
                OnPropertyChanged(nameof(AllTransactionsChartEntriesLoaded));
            }
        }

        public bool ReceivedTransactionsChartEntriesLoaded
        {
            get => _receivedTransactionsChartEntriesLoaded;
            private set
            {
                if (_receivedTransactionsChartEntriesLoaded == value)
                    return;
                _receivedTransactionsChartEntriesLoaded = value;
                OnPropertyChanged(nameof(ReceivedTransactionsChartEntriesLoaded));
            }
        }

        public bool SentTransactionsChartEntriesLoaded
        {
            get => _sentTransactionsChartEntriesLoaded;
            private set
            {
                if (_sentTransactionsChartEntriesLoaded == value)
                    return;
                _sentTransactionsChartEntriesLoaded = value;
                OnPropertyChanged(nameof(SentTransactionsChartEntriesLoaded));
            }
        }

        public SandboxedCommand SelectAllActivititesCommand
        {
            get => _selectAllActivititesCommand;
            private set
            {
                if (Equals(_selectAllActivititesCommand, value))
                    return;

                _selectAllActivititesCommand = value;
                OnPropertyChanged(nameof(SelectAllActivititesCommand));
            }
        }

        public SandboxedCommand SelectReceivedActivititesCommand
        {
            get => _selectReceivedActivititesCommand;
            private set
            {
                if (Equals(_selectReceivedActivititesCommand, value))
                    return;

                _selectReceivedActivititesCommand = value;
                OnPropertyChanged(nameof(SelectReceivedActivititesCommand));
            }
        }

        public SandboxedCommand SelectSentActivititesCommand
        {
            get => _selectSentActivititesCommand;
            private set
            {
                if (Equals(_selectSentActivititesCommand, value))
                    return;

                _selectSentActivititesCommand = value;
                OnPropertyChanged(nameof(SelectSentActivititesCommand));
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
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }

        private async Task GoBack()
        {
            // In Shell navigation, ".." goes back one level in the navigation stack.
            await Xamarin.Forms.Shell.Current.GoToAsync("..");
        }

        private Task SelectAllActivitites()
        {
            ChangeActivitiesTab(true, false, false);
            return Task.CompletedTask;
        }

        private Task SelectReceivedActivitites()
        {
            ChangeActivitiesTab(false, true, false);
            return Task.CompletedTask;
        }

        private Task SelectSentActivitites()
        {
            ChangeActivitiesTab(false, false, true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// All three flags are assigned on every call, so the previously selected tab is cleared
        /// along with setting the new one.
        /// </summary>
        private void ChangeActivitiesTab(bool all, bool received, bool sent)
        {
            AllActivititesSelected = all;
            ReceivedActivititesSelected = received;
            SentActivititesSelected = sent;
        }

        /// <summary>
        /// Builds UserTransaction rows from the preloaded fields, choosing sources by the first
        /// three flags and filtering movements by received or send. If both received and send are
        /// true, no branch matches and no movements are added. The result is sorted newest first.
        /// </summary>
        private async Task<List<UserTransaction>> GetUserTransactionsByActivityTypeAsync(bool movements, bool cashIns, bool cashOuts, bool received = false, bool send = false)
        {
            var userTransactions = new List<UserTransaction>();

            if (movements)
            {
                _pelreRioUsers.Clear();
                _pelreRioUsers = await _contactsService.GetAllContactsAsync();

                // With no filter, each movement is classified by comparing its recipient email
                // with the user's email.
                if (!received && !send)
                {
                    foreach (var m in _movements)
                    {
                        // When the user is the recipient, the row shows the amount after
                        // commission and the sender's name. Otherwise it shows the gross Amount
                        // and the recipient's name, so UserToName always holds the other party.
                        if (m.UserToEmail == _appSettings.UserEmail)
                            userTransactions.Add(new UserTransaction
                            { Amount = m.AmountAfterCommission, Date = m.Date, UserToName = m.UserFromName, MovementType = MovementType.Received });
                        else
                            userTransactions.Add(new UserTransaction
                            { Amount = m.Amount, Date = m.Date, UserToName = m.UserToName, MovementType = MovementType.Send });
                    }
                }
                else if (received && !send)
                {
                    // A movement is kept when any contact's email equals its recipient email and
                    // the sender is not the current user. For example, recipient A with A among
                    // the contacts and sender B is kept, but the same movement with the user as
                    // sender is dropped.
                    foreach (var m in _movements.Where(x =>
                    {
                        var result = false;
                        foreach (var user in _pelreRioUsers)
                        {
                            result = false;
                            if(user.Email == x.UserToEmail && x.UserFromEmail != _appSettings.UserEmail)
                            {
                                result = true;
                                break;
                            }
                            result = false;
                        }
                        return result;
                    }).ToList())
                    {
                        userTransactions.Add(new UserTransaction
                        { Amount = m.AmountAfterCommission, Date = m.Date, UserToName = m.UserFromName, MovementType = MovementType.Received });
                    }
                }
                else if(!received && send)
                {
                    // This mirrors the received filter: a contact must match the sender email, and
                    // the recipient must not be the current user. Kept rows use the gross Amount
                    // and the recipient's name.
                    foreach (var m in _movements.Where(x =>
                    {
                        var result = false;
                        foreach (var user in _pelreRioUsers)
                        {
                            if (user.Email == x.UserFromEmail && x.UserToEmail != _appSettings.UserEmail)
                            {
                                result = true;
                                break;
                            }
                            result = false;
                        }
                        return result;
                    }).ToList())
                    {
                        userTransactions.Add(new UserTransaction
                        { Amount = m.Amount, Date = m.Date, UserToName = m.UserToName, MovementType = MovementType.Send });
                    }
                }
            }

            // Cash-ins are added without filtering, labelled with the MoneyIncome resource text.
            if (cashIns)
            {
                foreach (var cin in _cashIns)
                {
                    userTransactions.Add(new UserTransaction
                    { Amount = cin.Amount, Date = cin.Date, UserToName = AppResources.MoneyIncome, MovementType = MovementType.CashIn });
                }
            }

            // Cash-outs are added without filtering, labelled with the PelreRioCard resource text.
            if (cashOuts)
            {
                foreach (var cout in _cashOuts)
                {
                    userTransactions.Add(new UserTransaction
                    { Amount = cout.Amount, Date = cout.Date, UserToName = AppResources.PelreRioCard, MovementType = MovementType.CashOut });
                }
            }

            // OrderByDescending is stable, so rows with equal dates keep their insertion order of
            // movements, then cash-ins, then cash-outs.
            userTransactions = userTransactions.OrderByDescending(ut => ut.Date).ToList();
            return userTransactions;
        }

        private void GenerateAllTransactionsCharts()
        {
            // The Send and Received entries count whole lists, so cash-outs count toward Send and
            // cash-ins toward Received. For example, 3 sent movements plus 2 cash-outs give a Send
            // value of 5. An empty list adds no entry, so the chart can have zero, one or two
            // entries.
            if (SentTransactions != null && SentTransactions.Count() > 0)
            {
                AllTransactionsChartEntries.Add(new ChartEntry(SentTransactions.Count())
                {
                    Label = AppResources.Send,
                    ValueLabel = $"{SentTransactions.Count()}",
                    Color = SKColor.Parse("#437F97"),
                    ValueLabelColor = SKColor.Parse("#437F97"),
                    TextColor = SKColor.Parse("#000000"),
                    
                });
            }
            if (ReceivedTransactions != null && ReceivedTransactions.Count() > 0)
            {
                AllTransactionsChartEntries.Add(new ChartEntry(ReceivedTransactions.Count())
                {
                    Label = AppResources.Received,
                    ValueLabel = $"{ReceivedTransactions.Count()}",
                    Color = SKColor.Parse("#9EAECF"),
                    ValueLabelColor = SKColor.Parse("#9EAECF"),
                    TextColor = SKColor.Parse("#000000"),
                    
                });
            }

            // Set even when both lists were empty and no entry was added.
            AllTransactionsChartEntriesLoaded = true;
        }

        private void GenerateReceivedTransactionsCharts()
        {
            if (ReceivedTransactions != null && ReceivedTransactions.Count() > 0)
            {
                // Groups by month number alone, so transactions from the same month in different
                // years share one entry. GroupBy keeps first-appearance order, and the list is
                // newest first, so dates in May, May and April give May(2) followed by April(1).
                var groupTransactions = ReceivedTransactions.GroupBy(t => t.Date.Month);
                foreach (var gt in groupTransactions)
                {
                    // The label is the first three characters of the current culture's month name,
                    // for example "Mar" from "March".
                    var monthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(gt.Key)
                        .Substring(0, 3).ToString(new CultureInfo("es"));

                    ReceivedTransactionsChartEntries.Add(new ChartEntry(gt.Count())
                    {
                        Label = monthName,
                        ValueLabel = $"{gt.Count()}",
                        ValueLabelColor = SKColor.Parse("#8B8B8B"),
                        Color = SKColor.Parse("#437F97")
                    });
                }
            }

            // Set regardless of whether any month entries were produced.
            ReceivedTransactionsChartEntriesLoaded = true;
        }

        private void GenerateSentTransactionsCharts()
        {
            if (SentTransactions != null && SentTransactions.Count() > 0)
            {
                var groupTransactions = SentTransactions.GroupBy(t => t.Date.Month);
                foreach (var gt in groupTransactions)
                {
                    // This uses the same three-character month label as the received chart, so
                    // both monthly charts label their entries the same way.
                    var monthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(gt.Key)
                        .Substring(0, 3).ToString(new CultureInfo("es"));

                    SentTransactionsChartEntries.Add(new ChartEntry(gt.Count())
                    {
                        Label = monthName,
                        ValueLabel = $"{gt.Count()}",
                        ValueLabelColor = SKColor.Parse("#8B8B8B"),
                        Color = SKColor.Parse("#437F97")
                    });
                }
            }

            // Set regardless of whether any month entries were produced.
            SentTransactionsChartEntriesLoaded = true;
        }
    }
}
