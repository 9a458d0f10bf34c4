/*
 * Builds the confirm-shipping-order page and binds it to a view model made from the logger,
 * services resolved through TypeLocator and the given order, which may be null.
 */
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmShippingOrderPage : BasePage
    {
        private readonly ConfirmShippingOrderViewModel _vm;

        /// <summary>
        /// The confirm_shipping_order route hands on no order: the page opens without one.
        /// </summary>
        public ConfirmShippingOrderPage() : this(null)
        {
        }

        public ConfirmShippingOrderPage(ShippingOrderResponse shippingOrder)
        {
            InitializeComponent();
            // Services are resolved each time a page is built; shippingOrder is null when the page
            // is opened through the parameterless constructor.
            _vm = new ConfirmShippingOrderViewModel(
                LoggerService,
                TypeLocator.Resolve<ICardService>(),
                TypeLocator.Resolve<IAppSettings>(),
                TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>(),
                shippingOrder);
            // Set after InitializeComponent, so the XAML-declared bindings resolve against this
            // view model.
            BindingContext = _vm;
        }
    }
}
