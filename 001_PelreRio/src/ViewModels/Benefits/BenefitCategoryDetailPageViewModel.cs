/*
 * Backs the detail page of one benefit category: it lists that category's subcategories and offers
 * navigation back, to the root page, to a product's coupon page, to a subcategory's product list
 * and to a location map. The constructor stores the chosen Category in SelectedCategory and then
 * starts FillProductsList, which fetches subcategories through IOperationsService by that
 * category's id and publishes them as ProductsList. That load is async void, so the constructor
 * returns before the list arrives. The view learns of the list only through the PropertyChanged
 * raised by the ProductsList setter. All navigation goes through Xamarin.Forms Shell, wrapped in
 * commands that RegisterCommands creates once.
 */
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Models.Benefits;
using PelreRio.Repositories;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.Utilities;
using PelreRio.Views;
using PelreRio.Views.Benefits;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using DiscountProduct = PelreRio.Models.Benefits.DiscountProduct;

namespace PelreRio.ViewModels.Benefits
{
    public class BenefitCategoryDetailPageViewModel : BaseViewModel
    {
        private readonly INotificationsService _notificationsService;
        private readonly INotificationsRepository _notificationsRepository;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private readonly IOperationsService _operationsService;
        /// <summary>
        /// Backing field for ProductsList; despite the element type it holds the subcategories
        /// returned for SelectedCategory, and stays null until FillProductsList gets a non-null
        /// result.
        /// </summary>
        private ObservableCollection<Category> categorys;
        private ObservableCollection<DiscountProduct> discountProducts;
        private Category selectedCategory;
        private SandboxedCommand goBackCommand;
        private SandboxedCommand goToHomeCommand;
        private SandboxedCommand<DiscountProduct> seeCouponDetailsCommand;
        private SandboxedCommand goToBenefitsMapCommand;
        private SandboxedCommand<Category> seeAllProductsCommad;

        public ObservableCollection<Category> ProductsList
        {
            get => this.categorys;
            set
            {
                // Each setter in this class compares with object.Equals and returns early, so
                // assigning the same reference or an equal value raises no PropertyChanged and the
                // view does not rebind.
                if (object.Equals((object)this.ProductsList, (object)value))
                    return;
                this.categorys = value;
                this.OnPropertyChanged(nameof(ProductsList));
            }
        }

        public ObservableCollection<DiscountProduct> DiscountsList
        {
            get => this.discountProducts;
            set
            {
                if (object.Equals((object)this.DiscountsList, (object)value))
                    return;
                this.discountProducts = value;
                this.OnPropertyChanged(nameof (DiscountsList));
            }
        }

        public Category SelectedCategory
        {
            get => this.selectedCategory;
            set
            {
                if (object.Equals((object) this.selectedCategory, (object) value))
                    return;
                this.selectedCategory = value;
                this.OnPropertyChanged(nameof (SelectedCategory));
            }
        }

        public BenefitCategoryDetailPageViewModel(ILoggerService loggerService, INotificationsService notificationsService, 
            INotificationsRepository notificationsRepository, IAppSettings appSettings, IOperationsService operationsService, IUserDialogs userDialogs, 
            Category category) : base(loggerService)
        {
            this._notificationsService = notificationsService;
            this._notificationsRepository = notificationsRepository;
            this._appSettings = appSettings;
            this._userDialogs = userDialogs;
            this._operationsService = operationsService;
            // DiscountsList starts as an empty collection, so a view bound to it gets a non-null
            // source from the first binding.
            this.DiscountsList = new ObservableCollection<DiscountProduct>();
            this.RegisterCommands();
            // SelectedCategory must be set before FillProductsList runs, because the fetch reads
            // SelectedCategory.id; a null category makes that read throw inside the try of
            // FillProductsList, where it is only written to debug output.
            this.SelectedCategory = category;
            this.FillProductsList();
        }

        public SandboxedCommand GoBackCommand
        {
            get => this.goBackCommand;
            private set
            {
                if (object.Equals((object)this.goBackCommand, (object)value))
                    return;
                this.goBackCommand = value;
                this.OnPropertyChanged(nameof (GoBackCommand));
            }
        }

        public SandboxedCommand GoToHomeCommand
        {
            get => this.goToHomeCommand;
            set
            {
                if (object.Equals((object)this.goToHomeCommand, (object)value))
                    return;
                this.goToHomeCommand = value;
                this.OnPropertyChanged(nameof (GoToHomeCommand));
            }
        }

        public SandboxedCommand<DiscountProduct> SeeCouponDetailsCommand
        {
            get => this.seeCouponDetailsCommand;
            set
            {
                if (object.Equals((object)this.SeeCouponDetailsCommand, (object)value))
                    return;
                this.seeCouponDetailsCommand = value;
                this.OnPropertyChanged(nameof (SeeCouponDetailsCommand));
            }
        }

        public SandboxedCommand GoToBenefitsMapCommand
        {
            get => this.goToBenefitsMapCommand;
            set
            {
                if (object.Equals((object)this.goToBenefitsMapCommand, (object)value))
                    return;
                this.goToBenefitsMapCommand = value;
                this.OnPropertyChanged(nameof (GoToBenefitsMapCommand));
            }
        }

        public SandboxedCommand<Category> SeeAllProductsCommad
        {
            get => this.seeAllProductsCommad;
            set
            {
                if (object.Equals((object)this.SeeAllProductsCommad, (object)value))
                    return;
                this.seeAllProductsCommad = value;
                this.OnPropertyChanged(nameof (SeeAllProductsCommad));
            }
        }

        public bool LoadingProducts
        {
            get => this._oadingProducts;
            set
            {
                if (this._oadingProducts == value)
                    return;
                this._oadingProducts = value;
                this.OnPropertyChanged(nameof (LoadingProducts));
                // An empty property name tells INotifyPropertyChanged listeners that every
                // property may have changed, so all bindings on this view model refresh, not only
                // LoadingProducts.
                this.OnPropertyChanged("");
            }
        }

        private bool _oadingProducts;

        /// <summary>
        /// The ".." route pops one level of Shell navigation, back to the page that pushed this
        /// one.
        /// </summary>
        private async Task GoBack() => await Xamarin.Forms.Shell.Current.GoToAsync((ShellNavigationState)"..");

        /// <summary>
        /// Passing true animates the return to the first page of the current navigation stack.
        /// </summary>
        private async Task GoToHome() => await Xamarin.Forms.Shell.Current.Navigation.PopToRootAsync(true);

        private async Task SeeCouponDetails(DiscountProduct product) => await Xamarin.Forms.Shell.Current.Navigation.PushAsync(new BenefitProductPage(product));

        private async Task GoToBenefitsMap()
        {
            // Any status other than PermissionStatus.Granted, for example Denied or Unknown, shows
            // an alert and does not open the map.
            if (!(await PermissionsManager.CheckAndRequestLocationPermission()).Equals((object)Xamarin.Essentials.PermissionStatus.Granted))
            {
                this._userDialogs.Alert("Permission denied", (string)null, (string)null);
            }
            else
            {
                // The map page receives only the id of SelectedCategory, not the Category object.
                await Xamarin.Forms.Shell.Current.Navigation.PushAsync((Page)new ExploreMapPage(this.SelectedCategory.id));
            }
        }

        private async Task SeeAllProducts(Category category) => await Xamarin.Forms.Shell.Current.Navigation.PushAsync(new ProductsListPage(category));

        private void RegisterCommands()
        {
            this.GoBackCommand = new SandboxedCommand(this.GoBack);
            this.GoToHomeCommand = new SandboxedCommand(this.GoToHome);
            // The generic commands are built over handlers that take a DiscountProduct and a
            // Category, and each of those handlers pushes a new page built from its argument.
            this.SeeCouponDetailsCommand = new SandboxedCommand<DiscountProduct>(this.SeeCouponDetails);
            this.GoToBenefitsMapCommand = new SandboxedCommand(this.GoToBenefitsMap);
            this.SeeAllProductsCommad = new SandboxedCommand<Category>(this.SeeAllProducts);
        }

        /// <summary>
        /// Async void, so no caller can await it or see its failures. The fetched items are copied
        /// into a new ObservableCollection that replaces the old one in a single assignment. A null
        /// result leaves ProductsList as it was. Any exception, including a failed request, is only
        /// written to the debug output, so the page shows no error.
        /// </summary>
        private async void FillProductsList()
        {
            try
            {
                var descuentos = await _operationsService.GetSubCategorysAsync(SelectedCategory.id);
                if (descuentos != null)
                {
                    ProductsList = new ObservableCollection<Category>(descuentos);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
           
        }
    }
}
