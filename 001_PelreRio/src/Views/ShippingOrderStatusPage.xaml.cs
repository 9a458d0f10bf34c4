/*
 * Builds the shipping order status screen: it loads the XAML layout, creates a view model from the
 * page's LoggerService and four services resolved through TypeLocator, binds it as the page's data
 * context, and sets its title.
 */
using Acr.UserDialogs;
using PelreRio.Languages;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels;
using Xamarin.Forms;

namespace PelreRio.Views
{
    /// <seealso cref="BasePage" />
    public partial class ShippingOrderStatusPage : BasePage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShippingOrderStatusPage"/> class.
        /// </summary>
        public ShippingOrderStatusPage()
        {
            // Creates the XAML-defined controls so the binding context assigned below applies to
            // them.
            InitializeComponent();
            // Services are resolved each time the page is constructed.
            var viewModel = new ShippingOrderStatusViewModel(
                                                           LoggerService, 
                                                           TypeLocator.Resolve<ICardService>(),
                                                           TypeLocator.Resolve<INotificationsService>(),
														   TypeLocator.Resolve<IAppSettings>(),
														   TypeLocator.Resolve<IUserDialogs>());
            BindingContext = viewModel;
            // The title is a fixed literal set on the view model after binding.
            viewModel.Title = "ShippingOrderStatusPage";
        }
    }
}
