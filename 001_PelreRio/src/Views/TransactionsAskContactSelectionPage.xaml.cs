/*
 * Builds the page's view model from services resolved through TypeLocator and makes it the binding
 * context. Each time the page appears, it fetches the user's onboarding status, copies it into app
 * settings, and sends the user to a Shell onboarding route when the status calls for it. Typing in
 * the search bar filters the view model's contacts into the contacts list control.
 */
using System;
using System.Linq;
using PelreRio.Helpers;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels.Transactions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionsAskContactSelectionPage
    {
        private readonly TransactionsAskContactSelectionViewModel _vm;
        private readonly IOnBoardingService _onboardingService;
        private readonly IAppSettings _appSettings;
        private readonly Acr.UserDialogs.IUserDialogs _userDialogs;
        
        public TransactionsAskContactSelectionPage()
        {
            InitializeComponent();
            _onboardingService = TypeLocator.Resolve<IOnBoardingService>();
            _appSettings = TypeLocator.Resolve<IAppSettings>();
            _userDialogs = TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>();
            // The view model receives the same settings and dialog objects this page holds.
            _vm = new TransactionsAskContactSelectionViewModel(LoggerService, TypeLocator.Resolve<IContactsService>(), TypeLocator.Resolve<IContactsHelper>(), _appSettings, _userDialogs);
            BindingContext = _vm;
            _vm.Title = nameof(TransactionsAskContactSelectionPage);
        }

        /// <summary>
        /// Any status other than the listed strings, such as "Complete", matches no case and leaves
        /// the user on this page.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                UserOnboardingData userOnboardingData = await _onboardingService.GetUserOnboardingDataAsync(_appSettings.UserId);
                _appSettings.OnBoardingStatus = userOnboardingData.OnboardingStatus;
                switch (_appSettings.OnBoardingStatus) {
                    case "Incomplete":
                        await Shell.Current.GoToAsync("///onboarding");
                        break;
                    case "Verifying":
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
                // Any failure while fetching the status or navigating ends up here. The loading
                // indicator is hidden before the error alert is awaited.
                _userDialogs.HideLoading();
                await _userDialogs.AlertAsync(Languages.AppResources.TextErrorGettingData, "PelreRio", Languages.AppResources.Accept);
            }
        }
        
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            string keyword = searchBar.Text;
            // When no contacts are loaded, the list keeps what it already shows.
            if (_vm.Contacts.Count > 0)
            {
                // The match is a case-insensitive substring test on name, email or phone, and null
                // fields are skipped. For example, the keyword "AN" matches the name "Ana". An
                // empty keyword matches every contact that has at least one non-null field.
                contactsList.Contacts = _vm.Contacts.Where((c) => (c.Name != null && c.Name.ToLower().Contains(keyword.ToLower()))
                                    || (c.Email != null && c.Email.ToLower().Contains(keyword.ToLower()))
                                    || (c.PhoneNumber != null && c.PhoneNumber.ToLower().Contains(keyword.ToLower())));
            }
        }
    }
}
