/*
 * Shows the products of one benefits category. The constructor builds a view model from that
 * category and from services resolved through the type locator, sets it as the binding context and
 * gives it a title. The collection view's scroll and remaining-items handlers have empty bodies.
 */
namespace PelreRio.Views.Benefits
{
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class ProductsListPage : global::PelreRio.Views.BasePage
	{
		/// <summary>
		/// Set once in the constructor and also held as the page's binding context, so both refer
		/// to the same view model.
		/// </summary>
		private readonly global::PelreRio.ViewModels.Benefits.ProductsListPageViewModel vm;
		public ProductsListPage(global::PelreRio.Models.Benefits.Category category)
		{
			// Loads the XAML-defined controls before the binding context is set, so their bindings
			// resolve against the view model created below.
			InitializeComponent();
			vm = new global::PelreRio.ViewModels.Benefits.ProductsListPageViewModel(LoggerService, TypeLocator.Resolve<global::PelreRio.Services.INotificationsService>(), TypeLocator.Resolve<global::PelreRio.Repositories.INotificationsRepository>(), TypeLocator.Resolve<global::PelreRio.Settings.IAppSettings
			>(), TypeLocator.Resolve<global::PelreRio.Services.IOperationsService>(), TypeLocator.Resolve<global::Acr.UserDialogs.IUserDialogs>(), category);
			((global::Xamarin.Forms.BindableObject)this).BindingContext = (object)vm;
			((global::PelreRio.ViewModels.Benefits.ProductsListPageViewModel)((global::Xamarin.Forms.BindableObject)this).BindingContext).Title = "Benifits products list";
		}

		private void CollectionView_Scrolled(object sender, global::Xamarin.Forms.ItemsViewScrolledEventArgs e)
		{
		}

		private void CollectionView_RemainingItemsThresholdReached(object sender, global::System.EventArgs e)
		{
		}
	}
}
