/*
 * Shows one discount product: the constructor builds the compiled XAML, then creates a view model
 * from the product and services resolved through TypeLocator, and binds the page to it.
 */
using Acr.UserDialogs;
using FFImageLoading.Forms;
using PelreRio.Models.Benefits;
using PelreRio.ViewModels;
using PelreRio.ViewModels.Benefits;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelreRio.Models;
using PelreRio.Repositories;
using PelreRio.Services;
using PelreRio.Settings;
using MagicGradients;

namespace PelreRio.Views.Benefits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BenefitProductPage : BasePage
	{
        private readonly BenefitProductPageViewModel vm;

		public BenefitProductPage (DiscountProduct product)
		{
			InitializeComponent ();
            
			vm = new BenefitProductPageViewModel(LoggerService, TypeLocator.Resolve<INotificationsService>(), TypeLocator.Resolve<INotificationsRepository>(), TypeLocator.Resolve<IAppSettings>(), TypeLocator.Resolve<IOperationsService>(), TypeLocator.Resolve<IUserDialogs>(), product);
            // Set after InitializeComponent, so the controls created from the XAML already exist
            // when their bindings resolve against the view model.
            BindingContext = vm;
            vm.Title = "Benefits product";
        }
	}
}
