/*
 * Each time the page appears, it reloads the user's onboarding record into the shared app settings
 * and moves the Shell to the screen that fits that state. The constructor resolves its services
 * and builds a view model that shares the same card service, settings and dialogs. Users whose
 * onboarding passed or was approved have their shipping order checked. A confirmed order opens the
 * tracking page and a delivered one opens card linking. View model messages are registered on
 * appearing and removed on disappearing, so the two calls pair up.
 */
using System;
using System.Text.Encodings.Web;
using Acr.UserDialogs;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels.Card;
using Xamarin.Forms;

namespace PelreRio.Views
{
    public partial class RequestCardPage : BasePage
    {
        private readonly IOnBoardingService _onboardingService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private readonly ICardService _cardService;

        RequestCardViewModel Vm;
        public RequestCardPage()
        {
            InitializeComponent();
            _onboardingService = TypeLocator.Resolve<IOnBoardingService>();
            _appSettings = TypeLocator.Resolve<IAppSettings>();
            _userDialogs = TypeLocator.Resolve<IUserDialogs>();
            _cardService = TypeLocator.Resolve<ICardService>();
            this.BindingContext = Vm = new RequestCardViewModel(LoggerService, _cardService, _appSettings, _userDialogs);
            Vm.Title = "RequestCardPage";
        }

        protected async override void OnAppearing()
        {
            Vm.RegisterMessages();
            _userDialogs.ShowLoading();
            try
            {
            var onBoardingStatus = await _onboardingService.GetUserOnboardingDataAsync(_appSettings.UserId);
            // Settings are stored before branching because the checks below read the stored
            // status.
            _appSettings.OnBoardingStatus = onBoardingStatus.OnboardingStatus;
            _appSettings.CardId = onBoardingStatus.CardId;
            _appSettings.NewCardId = onBoardingStatus.NewCardId;
            
            // Statuses are compared as enum member names in string form.
            if(_appSettings.OnBoardingStatus == OnBordingStatus.Passed.ToString() ||
                _appSettings.OnBoardingStatus == OnBordingStatus.MetamapApproved.ToString())
            {
                var shippingStatus = await _cardService.GetShippingOrderStatus(_appSettings.UserId);
                if (shippingStatus != null)
                {
                    // A null result or any status other than Confirmed or Delivered leaves the
                    // user on this page.
                    if (shippingStatus.Status == "Confirmed")
                    {
                        var encoder = UrlEncoder.Create();
                        // Encoding keeps the URL's own '?' and '&' from breaking the outer query;
                        // "a?b=1" becomes "a%3Fb%3D1".
                        shippingStatus.LocationUrl = encoder.Encode(shippingStatus.LocationUrl);
                        await Shell.Current.GoToAsync($"///shippingorderstatus?Url={shippingStatus.LocationUrl}&Id={shippingStatus.Identifier}");
                    }
                    else if(shippingStatus.Status == "Delivered")
                    {
                        await Shell.Current.GoToAsync("link_your_card");
                    }
                }
            }
            else
            {
                // Any status not listed here causes no navigation.
                switch (_appSettings.OnBoardingStatus)
                {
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
            }
            catch (Exception ex)
            {
                // Failures are only written to debug output, and the page stays where it is.
                System.Diagnostics.Debug.WriteLine(ex);
            }
            finally
            {
                // Runs after a failure or a navigation as well, so the loading dialog is always
                // hidden.
                _userDialogs.HideLoading();
            }
        }

        protected override void OnDisappearing()
        {
            // Removes what RegisterMessages added, so repeated appearances do not stack
            // subscriptions.
            Vm.UnSubscribeMessages();
            base.OnDisappearing();
        }
    }
}
