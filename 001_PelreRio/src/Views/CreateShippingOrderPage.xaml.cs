/*
 * Builds the page, creates its view model from the base page's logger and services resolved
 * through TypeLocator, and binds it as data context.
 */
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels;

namespace PelreRio.Views
{
    public partial class CreateShippingOrderPage : BasePage
    {
        public CreateShippingOrderPage()
        {
            InitializeComponent();
            var vm = new CreateShippingOrderViewModel(LoggerService, TypeLocator.Resolve<IAppSettings>(), TypeLocator.Resolve<ICardService>(), TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>());
            BindingContext = vm;
            // The title is the literal text "CreateShippingOrderPage", set on the view model after
            // binding.
            vm.Title = nameof(CreateShippingOrderPage);
        }
    }
}
