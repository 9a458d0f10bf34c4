/*
 * Shows the status of a shipping order from a tracking URL and shipping id that arrive as
 * URL-encoded Shell query values. The Url and Id keys match those CreateShippingOrderViewModel
 * puts on its shipping_order_status route. ConfirmDeliveryCommand confirms delivery of that
 * shipping id through the card service and moves on to link_your_card. CancelShippingCommand looks
 * up the user's current shipping order and cancels it, returning home on success and showing an
 * error otherwise. GoBackCommand returns to home by absolute route.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Models.Card.PedidosYa;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class ShippingOrderStatusViewModel : BaseViewModel, IQueryAttributable
    {
        private readonly ICardService _cardService;
        private readonly INotificationsService _notificationsService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;

        public ShippingOrderStatusViewModel(ILoggerService logger,  ICardService cardService, INotificationsService notificationsService, IAppSettings appSettings, IUserDialogs userDialogs) 
            : base(logger)
        {
            _cardService = cardService;
            _notificationsService = notificationsService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            ConfirmDeliveryCommand = new SandboxedCommand(ConfirmDelivery);
            GoBackCommand = new SandboxedCommand(GoBack);
            CancelShippingCommand = new SandboxedCommand(CancelShipping);
        }

        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            // An empty query leaves both properties unchanged. Once any query value is present,
            // both Url and Id must be, because the indexer throws on a missing key.
            if (query.Count > 0)
            {
                // Decoding undoes the UrlEncoder step applied by the sender and restores the
                // original tracking URL.
                Url = HttpUtility.UrlDecode(query["Url"]);
                ShippingIdentifier = HttpUtility.UrlDecode(query["Id"]);
            }
        }

        private SandboxedCommand _confirmDeliveryCommand;
        public SandboxedCommand ConfirmDeliveryCommand
        {
            get => _confirmDeliveryCommand;
            private set
            {
                if (Equals(_confirmDeliveryCommand, value)) return;
                _confirmDeliveryCommand = value;
                OnPropertyChanged(nameof(ConfirmDeliveryCommand));
            }
        }
        
        private SandboxedCommand _goBackCommand;
        public SandboxedCommand GoBackCommand
        {
            get => _goBackCommand;
            private set
            {
                if (Equals(_goBackCommand, value)) return;
                _goBackCommand = value;
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }

        private SandboxedCommand _cancelShippingCommand;
        public SandboxedCommand CancelShippingCommand
        {
            get => _cancelShippingCommand;
            // Unlike the other command properties, this setter is public, so a caller can replace
            // the cancel action.
            set
            {
                if (Equals(_cancelShippingCommand, value)) return;
                _cancelShippingCommand = value;
                OnPropertyChanged(nameof(CancelShippingCommand));
            }
        }

        private string _url;
        public string Url
        {
            get => _url;
            private set
            {
                if (string.Equals(_url, value, System.StringComparison.Ordinal)) return;
                _url = value;
                OnPropertyChanged(nameof(Url));
            }
        }

        private string _shippingIdentifier;
        public string ShippingIdentifier
        {
            get => _shippingIdentifier;
            private set
            {
                if (string.Equals(_shippingIdentifier, value, System.StringComparison.Ordinal)) return;
                _shippingIdentifier = value;
                OnPropertyChanged(nameof(ShippingIdentifier));
            }
        }

        private async Task GoBack()
        {
            await Shell.Current.GoToAsync("//home");
        }

        private async Task ConfirmDelivery()
        {
            var response =
                await _dialogService.ShowConfirmationDialogAsync(AppResources.ApplicationName,
                    AppResources.ConfirmShippingDescription, AppResources.Yes, AppResources.No);

            if (response)
            {
                _userDialogs.ShowLoading();
                // Sends the shipping id received through navigation. The call's result is not
                // checked before moving on.
                await _cardService.ConfirmDeliveryAsync(ShippingIdentifier);
                _userDialogs.HideLoading();
                // This relative route pushes the card-linking screen on top of this one.
                await Shell.Current.GoToAsync("link_your_card");
            }
        }

        private async Task CancelShipping()
        {
            var confirmation = await _dialogService.ShowConfirmationDialogAsync(AppResources.ApplicationName,
                AppResources.DoYouWantTocancelTheOrder, AppResources.Yes, AppResources.No);

            if (!confirmation) return;

            _userDialogs.ShowLoading();
            // The order to cancel is looked up by user id. Its Identifier, not the
            // ShippingIdentifier from the query, is what the cancel request uses.
            var status = await _cardService.GetShippingOrderStatus(_appSettings.UserId);

            if (status != null)
            {
                // The cancel reason is always the fixed text "Otro".
                CancelShippingOrderRequest request = new CancelShippingOrderRequest
                {
                    ReasonText = "Otro"
                };

                var response = await _cardService.CancelShippingOrder(request, status.Identifier);

                // On success the indicator is hidden before leaving for home, and the return skips
                // the error path below.
                if (response)
                {
                    _userDialogs.HideLoading();
                    await Shell.Current.GoToAsync("///home");
                    return;
                }
            }

            // Reached when no status was found or the cancel call returned false. Both cases end
            // with the same error dialog.
            _userDialogs.HideLoading();
            await _dialogService.ShowErrorDialogAsync(AppResources.Attention, AppResources.CancelShippingError);
        }
    }
}
