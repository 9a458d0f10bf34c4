/*
 * Shows a shipping order handed in at construction and lets the user go back to order creation or
 * confirm the order. On initialization it asks the card service for the user's shipping order
 * status and leaves the screen when that status is Confirmed or Delivered; a null status or any
 * other value keeps it open. Confirming calls the service with the order's ShippingId and
 * navigates to the status screen with the returned location URL and id. Both paths to that screen
 * URL-encode the location first.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Text.Encodings.Web;

namespace PelreRio.ViewModels
{
    public class ConfirmShippingOrderViewModel :BaseViewModel
    {
        private readonly ICardService _cardService;
        private readonly IUserDialogs _userDialogs;
        private readonly IAppSettings _appSettings;
        
        public ConfirmShippingOrderViewModel(ILoggerService logger, ICardService cardService, 
            IAppSettings appSettings, IUserDialogs userDialogs, ShippingOrderResponse shippingOrder) : base(logger)
        {
            _cardService = cardService;
            _userDialogs = userDialogs;
            _appSettings = appSettings;

            // Commands are created in the constructor, so they are available as soon as the view
            // model exists.
            GoBackCommand = new SandboxedCommand(GoBack);
            NextCommand = new SandboxedCommand(Next);
            ShippingData = shippingOrder;
        }

        protected override async Task InitializeAsync()
        {
             var status = await _cardService.GetShippingOrderStatus(_appSettings.UserId);

             if (status != null)
             {
                 switch (status.Status)
                 {
                     case "Confirmed":
                         // Encoding turns characters such as '&' or '?' into percent escapes, so
                         // the location URL stays a single query value inside the route and
                         // doesn't cut off the Id parameter.
                         var encoder = UrlEncoder.Create();
                         status.LocationUrl = encoder.Encode(status.LocationUrl);
                         // Hides any loading dialog still showing before leaving for the status
                         // screen.
                         _userDialogs.HideLoading();
                         await Shell.Current.GoToAsync("shipping_order_status?Url=" + status.LocationUrl + "&Id="+ status.Identifier);
                         break;
                     case "Delivered":
                         // A delivered order goes straight to linking the card.
                         await Shell.Current.GoToAsync("link_your_card");
                         break;
                 }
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

        public SandboxedCommand NextCommand
        {
            get => _nextCommand;
            private set
            {
                if (Equals(_nextCommand, value))
                    return;
                _nextCommand = value;
                OnPropertyChanged(nameof(NextCommand));
            }
        }
        
        public ShippingOrderResponse ShippingData
        {
            get => _shippingData;
            set
            {
                if (Equals(_shippingData, value))
                    return;
                _shippingData = value;
                OnPropertyChanged(nameof(ShippingData));
            }
        }

        private async Task GoBack()
        {
            await Shell.Current.GoToAsync("/create_shipping_order");
        }

        private async Task Next()
        {
            _userDialogs.ShowLoading();
            try
            {
            // Uses the ShippingId of the order passed to the constructor.
            var response = await _cardService.ConfirmShippingOrderAsync(ShippingData.ShippingId);
            var encoder = UrlEncoder.Create();
            // Encoded for the same reason as in InitializeAsync, since the URL becomes the Url
            // query value.
            response.ShareLocationUrl = encoder.Encode(response.ShareLocationUrl);
            _userDialogs.HideLoading();
            // The loading dialog is hidden before navigation, and also when an exception is
            // thrown.
            await Shell.Current.GoToAsync("shipping_order_status?Url=" +
                                    response.ShareLocationUrl + "&Id=" + response.ShippingId);
            }
            catch
            {
                _userDialogs.HideLoading();
                throw;
            }
        }

        private SandboxedCommand _goBackCommand;
        private SandboxedCommand _nextCommand;
        private ShippingOrderResponse _shippingData;
    }
}
