/*
 * Lets the user pick a contact for a transaction, with the view model as binding context and the
 * contact list filtered from the search bar. Each time the page appears it fetches the user's
 * onboarding status, stores it in app settings, and leaves for an onboarding route unless
 * onboarding is finished. Typing in the search bar replaces the list control's contacts with a
 * filtered subset of the view model's contacts. Leaving the page clears the search text.
 */
using Acr.UserDialogs;
using PelreRio.Converters;
using PelreRio.Helpers;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels.Transactions;
using System;
using System.Linq;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionsContactSelectionPage : BasePage
    {
        private readonly TransactionsContactSelectionViewModel _vm;
        private readonly IOnBoardingService _onboardingService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        public TransactionsContactSelectionPage()
        {
            InitializeComponent();

            _onboardingService = TypeLocator.Resolve<IOnBoardingService>();
            _appSettings = TypeLocator.Resolve<IAppSettings>();
            _userDialogs = TypeLocator.Resolve<IUserDialogs>();

            // The view model receives the same settings and dialog instances the page uses.
            _vm = new TransactionsContactSelectionViewModel(LoggerService, TypeLocator.Resolve<IContactsService>(), TypeLocator.Resolve<IContactsHelper>(), _appSettings, _userDialogs);

            BindingContext = _vm;

            _vm.Title = "TransactionsContactSelectionPage";
        }

        protected override async void OnAppearing()
        {
            try
            {
                UserOnboardingData userOnboardingData = await _onboardingService.GetUserOnboardingDataAsync(_appSettings.UserId);
                // The status is written to settings before routing, so it is saved whichever
                // branch runs.
                _appSettings.OnBoardingStatus = userOnboardingData.OnboardingStatus;
                // Any status not listed below leaves the user on this page.
                switch (_appSettings.OnBoardingStatus)
                {
                    case "Incomplete":
                        await Shell.Current.GoToAsync("///onboarding");
                        break;
                    case "Verifying":
                    // Both verifying states lead to the same success route.
                    case "MetamapVerifying":
                        await Shell.Current.GoToAsync("///onboardingsuccess");
                        break;
                    case "Rejected":
                        await Shell.Current.GoToAsync("///onboardingrejected");
                        break;
                }
            }
            catch
            {
                // Any visible loading indicator is hidden before the error alert is shown.
                _userDialogs.HideLoading();
                await _userDialogs.AlertAsync(Languages.AppResources.TextErrorGettingData, "PelreRio", Languages.AppResources.Accept);
            }
        }

        protected override void OnDisappearing()
        {
            searchBar.Text = string.Empty;
            
            base.OnDisappearing();
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            string keyword = searchBar.Text;
            // With no contacts loaded, the list control keeps what it already shows.
            if (_vm.Contacts.Count > 0)
            {
                // The match is case-insensitive and checks name, email and phone. For example,
                // "ana" matches the name "Mariana". An empty keyword keeps every contact that has
                // at least one non-null field.
                contactsList.Contacts = _vm.Contacts.Where(c => (c.Name != null && c.Name.ToLower().Contains(keyword.ToLower())) ||
                                                                (c.Email != null && c.Email.ToLower().Contains(keyword.ToLower())) ||
                                                                (c.PhoneNumber != null && c.PhoneNumber.ToLower().Contains(keyword.ToLower())));
            }
        }
    }
}
