/*
 * Builds a coupon list view model from the page's logger and services resolved through
 * TypeLocator, then binds it as the page's data context.
 */
using FreshMvvm;
using Acr.UserDialogs;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.Languages;
using PelreRio.ViewModels.Benefits;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views.Benefits
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CouponListPage : BasePage
	{
		public CouponListPage()
		{
			InitializeComponent();
			var viewModel = new CouponListPageViewModel(this.LoggerService, TypeLocator.Resolve<IAppSettings>(), TypeLocator.Resolve<IOperationsService>(), TypeLocator.Resolve<IUserDialogs>());
			BindingContext = viewModel;
			// The title is the literal class name, "CouponListPage", not a localized string.
			viewModel.Title = nameof(CouponListPage);
        }
    }
}
