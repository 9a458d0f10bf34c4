/*
 * Offers two ways to get a card: requesting a virtual card, or ordering a physical card by
 * delivery. The physical order is allowed only inside the delivery hours and when the device's
 * location resolves to a serviced area. A virtual-card request may need a promotion code. That
 * code comes either from settings or from a popup that answers asynchronously through the
 * "SetPromotionalCode" message. Both paths end in CreateVirtualCard, which stores the new card id
 * and marks the card as virtual. The shared PromotionalCode field carries the code between these
 * steps.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Languages;
using PelreRio.Models.Card.Prisma;
using PelreRio.Sandbox;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.Utilities;
using PelreRio.ViewModels.PopUps;
using PelreRio.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace PelreRio.ViewModels.Card
{
    public class RequestCardViewModel : BaseViewModel
    {
        private readonly ICardService _cardService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private bool _requestingVirtualCard;
        public bool RequestingVirtualCard
        {
            get => _requestingVirtualCard;
            set
            {
                if (_requestingVirtualCard == value)
                    return;

                _requestingVirtualCard = value;
                OnPropertyChanged(nameof(RequestingVirtualCard));
            }
        }
        /// <summary>
        /// Derived from settings on every read, so it reflects whatever the last card creation or
        /// link wrote.
        /// </summary>
        public bool HasPhysicalCard { get => !_appSettings.HasVirtualCard; }
        private bool _obApproval;
        public bool ObApproval
        {
            get => _obApproval;
            set
            {
                if (_obApproval == value)
                    return;

                _obApproval = value;
                OnPropertyChanged(nameof(ObApproval));
            }
        }
        /// <summary>
        /// Set just before each CreateVirtualCard call, whether it comes from the dynamic link, the
        /// popup message or an explicit empty value for "no code".
        /// </summary>
        private string PromotionalCode = string.Empty;
        public SandboxedCommand NextCommand
        {
            get;
        }
        public SandboxedCommand GoBackCommand
        {
            get;

        }
        private SandboxedCommand createShippingOrderCommand;
        public SandboxedCommand CreateShippingOrderCommand
        {
            get => createShippingOrderCommand;
            private set
            {
                if (Equals(createShippingOrderCommand, value))
                    return;

                createShippingOrderCommand = value;
                OnPropertyChanged(nameof(CreateShippingOrderCommand));
            }
        }
        private SandboxedCommand requestVirtualCardCommand;
        public SandboxedCommand RequestVirtualCardCommand
        {
            get => requestVirtualCardCommand;
            set
            {
                if (Equals(requestVirtualCardCommand, value))
                    return;

                requestVirtualCardCommand = value;
                OnPropertyChanged(nameof(RequestVirtualCardCommand));
            }
        }
        public RequestCardViewModel(ILoggerService loggerService, ICardService cardService, IAppSettings appSettings, IUserDialogs userDialogs) : base(loggerService)
        {
            NextCommand = new SandboxedCommand(NextClicked);
            GoBackCommand = new SandboxedCommand(GoBack);
            // Both commands route through Execute and report themselves non-executable while
            // IsBusy is true, so a second tap during a running request is refused.
            CreateShippingOrderCommand = new SandboxedCommand(async () => await Execute(CreateShippingOrder), () => !IsBusy);
            RequestVirtualCardCommand = new SandboxedCommand(async () => await Execute(RequestVirtualCard), () => !IsBusy);
            _cardService = cardService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            // Computed once, at construction. A later change to the onboarding status in settings
            // is not reflected here until a new instance is built.
            ObApproval = IsOBApprobed(_appSettings.OnBoardingStatus);
        }
        private async Task GoBack()
        {
            await Shell.Current.GoToAsync("..");
        }
        private async Task NextClicked()
        {
            await Shell.Current.GoToAsync("insert_card");
        }
        /// <summary>
        /// A dynamic-link code skips the promotion question entirely. When the user says they have
        /// a code, this method only opens the popup. The card is then created by the message
        /// handler, so that path depends on RegisterMessages having been called.
        /// </summary>
        private async Task RequestVirtualCard()
        {
            if (!await _dialogService.ShowConfirmationDialogAsync(AppResources.RequesVirtualCard, AppResources.DoYouWantTocreateViertualCard, AppResources.Yes, AppResources.No))
                return;

            if (!string.IsNullOrEmpty(_appSettings.DynamicLinksPromCode))
            {
                PromotionalCode = _appSettings.DynamicLinksPromCode;
                await CreateVirtualCard();
                return;
            }
            if (await _dialogService.ShowConfirmationDialogAsync(AppResources.RequesVirtualCard, AppResources.DoYouHaveAPromotionalCode, AppResources.Yes, AppResources.No))
                await PopupNavigation.Instance.PushAsync(new PromotionalCodePopUpPage(), true);
            else
            {
                PromotionalCode = string.Empty;
                await CreateVirtualCard();
            }
        }
        public void RegisterMessages()
        {
            UnSubscribeMessages();
            // Creates the card as soon as the popup sends a code, which completes the request that
            // RequestVirtualCard started.
            MessagingCenter.Subscribe<PromotionalCodePopUpViewModel, string>(this, "SetPromotionalCode", async (sender, promCode) =>
            {
                PromotionalCode = promCode;
                await CreateVirtualCard();
            });
        }
        public void UnSubscribeMessages()
        {
            MessagingCenter.Unsubscribe<PromotionalCodePopUpViewModel, string>(this, "SetPromotionalCode");
        }

        /// <summary>
        /// A null response from CreateVirtualCard shows an error dialog and leaves the settings
        /// untouched. Either way, IsBusy is reset and the loader is hidden at the end.
        /// </summary>
        private async Task CreateVirtualCard()
        {
            _userDialogs.ShowLoading(AppResources.CreatingCard);
            var request = new CreateVirtualCardDto
            {
                cardHolderId = _appSettings.UserIdNumber,
                promotionCode = PromotionalCode
            };
            var response = await _cardService.CreateVirtualCard(request);
            if (response != null)
            {
                _appSettings.NewCardId = response.CardId;
                _appSettings.HasVirtualCard = true;
                await Shell.Current.GoToAsync("card_details");
            }
            else
                await _dialogService.ShowErrorDialogAsync(AppResources.Attention, AppResources.SomethingWentWrongDuringTheCreationOfTheCard);
            IsBusy = false;
            _userDialogs.HideLoading();
        }
        /// <summary>
        /// Checks run in order: hours first, then location permission, then the resolved area. Each
        /// exit hides the loader, so it is never left on after a dialog.
        /// </summary>
        private async Task CreateShippingOrder()
        {
            _userDialogs.ShowLoading();
            if (IsOutOfHours())
            {
                await _dialogService.ShowErrorDialogAsync(AppResources.OutOfDeliverHour, AppResources.RequestCardSuggestion);
                _userDialogs.HideLoading();
                return;
            }
            var permission = await PermissionsManager.CheckAndRequestLocationPermission();

            if (permission.Equals(PermissionStatus.Granted))
            {
                var location = await Geolocation.GetLastKnownLocationAsync() ?? await Geolocation.GetLocationAsync();
                // GetLastKnownLocationAsync can return null, and so can FirstOrDefault; an unknown
                // area is treated as out of range.
                var placemarks = location == null ? null : await Geocoding.GetPlacemarksAsync(location.Latitude, location.Longitude);
                var placemark = placemarks?.FirstOrDefault();
                // The place name is read from a different placemark field per platform: AdminArea
                // on iOS and SubAdminArea elsewhere. A name containing "CABA" or "Comuna" counts
                // as in range.
                var currentLocation = Device.RuntimePlatform == "iOS" ?
                    placemark?.AdminArea : placemark?.SubAdminArea;
                if (currentLocation != null && (currentLocation.Contains("CABA") || currentLocation.Contains("Comuna")))
                    await Shell.Current.GoToAsync("/create_shipping_order");
                else
                    await _dialogService.ShowErrorDialogAsync(AppResources.OutOfDeliverRange, AppResources.RequestCardSuggestion);
            }
            else
            {
                await _dialogService.ShowErrorDialogAsync(AppResources.DenaiedPermission, AppResources.LocationDenaidDescription);
            }
            _userDialogs.HideLoading();
        }
        /// <summary>
        /// Uses the device's local clock. Weekends are always out of hours. On weekdays both bounds
        /// are inclusive: 17:00:00 is still within hours, while 17:00:01 and 09:59 are out.
        /// </summary>
        public static bool IsOutOfHours()
        {
            var dayOfWeek = DateTime.Today.DayOfWeek;
            if (dayOfWeek == DayOfWeek.Sunday || dayOfWeek == DayOfWeek.Saturday)
                return true;
            var currentTime = DateTime.Now.TimeOfDay;
            var limitStartTime = new TimeSpan(10, 0, 0);
            var limitEndTime = new TimeSpan(17, 0, 0);
            if (currentTime < limitStartTime || currentTime > limitEndTime)
                return true;
            return false;
        }
    }
}
