/*
 * Backs the screen where the user chooses how to add money: a general cash-in flow, or a load onto
 * their card. Each time the page appears, the USD balance is fetched and cached. LoadMoneyInCard
 * then gates on onboarding approval, an existing card and a positive cached balance before passing
 * that balance on through the route.
 */
using System.Linq;
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Languages;
using PelreRio.Sandbox;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace PelreRio.ViewModels.CashIn
{
    public class CashInMethodSelectionViewModel : BaseViewModel
    {
        private readonly IBalanceService _balanceService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Null until a balance list containing "USD" arrives. An empty list leaves the previous
        /// value in place.
        /// </summary>
        private decimal? _usdAmount;
        private bool _haveAvaliblePelreRioCard;
        public bool HaveAvaliblePelreRioCard
        {
            get => _haveAvaliblePelreRioCard;
            set
            {
                if (_haveAvaliblePelreRioCard == value)
                    return;

                _haveAvaliblePelreRioCard = value;
                OnPropertyChanged(nameof(HaveAvaliblePelreRioCard));
                // An empty property name is the usual INotifyPropertyChanged way to tell bindings
                // that every property may have changed.
                OnPropertyChanged("");
            }
        }
        public CashInMethodSelectionViewModel(ILoggerService loggerService,
                                                IBalanceService balanceService,
                                                IAppSettings appSettings,
                                                IUserDialogs userDialogs) : base(loggerService)
        {
            _balanceService = balanceService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            NextCommand = new SandboxedCommand(NextClicked);
            LoadMoneyInCardCommand = new SandboxedCommand(LoadMoneyInCard);
            // True when settings hold an empty NewCardId.
            HaveAvaliblePelreRioCard = _appSettings.NewCardId == string.Empty;
        }
        public override void OnAppearing()
        {
            // Runs on every appearance, so the cached balance is refreshed each time the page is
            // shown.
            LoadTask = SandboxedNotifyTask.Create(() => GetBalanceUsdAmount());
        }
        private SandboxedCommand nextCommand;
        public SandboxedCommand NextCommand
        {
            get => nextCommand;
            private set
            {
                if (Equals(nextCommand, value))
                    return;

                nextCommand = value;
                OnPropertyChanged(nameof(NextCommand));
            }
        }
        private SandboxedCommand loadMoneyInCardCommand;
        public SandboxedCommand LoadMoneyInCardCommand
        {
            get => loadMoneyInCardCommand;
            private set
            {
                if (Equals(loadMoneyInCardCommand, value))
                    return;

                loadMoneyInCardCommand = value;
                OnPropertyChanged(nameof(LoadMoneyInCardCommand));
            }
        }

        private async Task GetBalanceUsdAmount()
        {
            _userDialogs.ShowLoading();
            var response = await _balanceService.GetBalanceAsync(_appSettings.UserId);
            if (response.Count > 0) 
            {
                // SingleOrDefault gives null when no entry is named "USD", and it throws if more
                // than one entry is.
                _usdAmount = response.SingleOrDefault(x=> x.Name == "USD")?.Balance;
            }
            _userDialogs.HideLoading();
        }

        private async Task NextClicked()
        {
            // Navigation is wrapped on the main thread. When onboarding is not approved, the tap
            // does nothing.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                if (IsOBApprobed(_appSettings.OnBoardingStatus))
                {
                    await Shell.Current.GoToAsync("/cashin_amount");
                }
            });
        }
        private async Task LoadMoneyInCard()
        {
            if (IsOBApprobed(_appSettings.OnBoardingStatus))
            {
                if (_appSettings.NewCardId == string.Empty)
                {
                    _userDialogs.Alert(AppResources.NoCardYet);
                }
                else if(_usdAmount == null || _usdAmount <= 0)
                {
                    _userDialogs.Alert(AppResources.YouDoNotHaveEnoughBalance);
                }
                else
                {
                    // The amount is interpolated with the current culture. For example, 25.5
                    // becomes "Account_USD=25.5", or "25,5" under a comma-decimal culture.
                    await Shell.Current.GoToAsync($"/cashin_card_amount?Account_USD={_usdAmount}");
                }    
            }
        }
    }
}
