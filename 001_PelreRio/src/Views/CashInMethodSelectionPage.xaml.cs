/*
 * Shows the cash-in method selection page and, each time it appears, refreshes the user's
 * onboarding data before the user can continue. The constructor resolves services through
 * TypeLocator and passes the same settings and dialog instances to the view model. On appearing,
 * the page shows a loading dialog while it fetches data, then copies the card and status fields
 * into app settings. It then sends the user to the onboarding, onboarding success or onboarding
 * rejected shell route based on that status.
 */
using Acr.UserDialogs;
using PelreRio.Enums;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels.CashIn;
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CashInMethodSelectionPage : BasePage
    {
        private readonly IOnBoardingService _onboardingService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        public CashInMethodSelectionPage()
        {
            InitializeComponent();
            _onboardingService = TypeLocator.Resolve<IOnBoardingService>();
            _appSettings = TypeLocator.Resolve<IAppSettings>();
            _userDialogs = TypeLocator.Resolve<IUserDialogs>();

            var viewModel = new CashInMethodSelectionViewModel(LoggerService, TypeLocator.Resolve<IBalanceService>(), _appSettings, _userDialogs);
            this.BindingContext = viewModel;
            // The title is the page's class name.
            viewModel.Title = nameof(CashInMethodSelectionPage);
        }

        /// <summary>
        /// Because this is async void, its caller cannot observe failures, so every failure is
        /// caught here.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                _userDialogs.ShowLoading();
                var userData = await _onboardingService.GetUserOnboardingDataAsync(_appSettings.UserId);
                // The loading dialog is hidden before navigating, so it does not stay over the
                // next page.
                _userDialogs.HideLoading();
                _appSettings.CardId = userData.CardId;
                _appSettings.OnBoardingStatus = userData.OnboardingStatus;
                _appSettings.NewCardId = userData.NewCardId;

                if (_appSettings.OnBoardingStatus != nameof(OnBordingStatus.Passed) || _appSettings.OnBoardingStatus != nameof(OnBordingStatus.MetamapApproved))
                {
                    // Statuses with no case here, such as Passed, cause no navigation and leave
                    // the user on this page.
                    switch (_appSettings.OnBoardingStatus)
                    {
                        case nameof(OnBordingStatus.Incomplete):
                            // The "///" prefix makes this an absolute Shell route.
                            await Shell.Current.GoToAsync("///onboarding");
                            break;
                        case nameof(OnBordingStatus.Verifying):
                        case nameof(OnBordingStatus.MetamapVerifying):
                            await Shell.Current.GoToAsync("///onboardingsuccess");
                            break;
                        case nameof(OnBordingStatus.Rejected):
                            await Shell.Current.GoToAsync("///onboardingrejected");
                            break;
                    }
                }

                base.OnAppearing();
            }
            catch (Exception e)
            {
                // The fetch can throw while the loading dialog is still shown, so it is hidden
                // here. On this path base.OnAppearing is not called.
                _userDialogs.HideLoading();
            }
        }
    }
}
