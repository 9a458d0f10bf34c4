/*
 * Backs a paged list of discount products for one category. The constructor stores the category,
 * builds the commands, and starts the first fetch of 40 items at offset 0 without awaiting it.
 * Each fetch appends to DiscountsList and holds LoadingProducts true while it runs.
 * LoadMoreDiscounts advances the offset by 40 and fetches the next page unless a fetch is running
 * or the last page came back short. The map command first asks for location permission.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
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
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels.Benefits
{
    public class ProductsListPageViewModel : BaseViewModel
    {
        readonly INotificationsService _notificationsService;
        readonly INotificationsRepository _notificationsRepository;
        readonly IAppSettings _appSettings;
        readonly IUserDialogs _userDialogs;
        readonly IOperationsService _operationsService;
        ObservableCollection<DiscountProduct> _discountsList;
        Category _selectedCategory;

        public ObservableCollection<DiscountProduct> DiscountsList
        {
            get => _discountsList;
            set => SetProperty(ref _discountsList, value);
        }

        public Category SelectedCategory {
            get => _selectedCategory;
            set => SetProperty(ref _selectedCategory, value);
        }

        #region Constructor
        public ProductsListPageViewModel(
            ILoggerService loggerService,
            INotificationsService notificationsService,
            INotificationsRepository notificationsRepository,
            IAppSettings appSettings,
            IOperationsService operationsService,
            IUserDialogs userDialogs,
            Category category)
            : base(loggerService)
        {
            _notificationsService = notificationsService;
            _notificationsRepository = notificationsRepository;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            _operationsService = operationsService;
            // Created before the first fetch, because GetDiscountProducts appends to this
            // collection rather than replacing it.
            DiscountsList = new ObservableCollection<DiscountProduct>();
            RegisterCommands();
            // Must be set before GetDiscountProducts, which reads SelectedCategory.id for the
            // request.
            SelectedCategory = category;
            // async void, so the constructor returns while the first page is still loading.
            GetDiscountProducts(40, 0);

        }
        #endregion

        #region Commands
        private SandboxedCommand _goBackCommand;
        public SandboxedCommand GoBackCommand { get => _goBackCommand; private set => SetProperty(ref _goBackCommand, value); }

        private SandboxedCommand _goToHomeCommand;
        public SandboxedCommand GoToHomeCommand { get => _goToHomeCommand; set => SetProperty(ref _goToHomeCommand, value); }

        private SandboxedCommand<DiscountProduct> _seeCouponDetailsCommand;
        public SandboxedCommand<DiscountProduct> SeeCouponDetailsCommand {
            get => _seeCouponDetailsCommand;
            set => SetProperty(ref _seeCouponDetailsCommand, value);
        }

        private SandboxedCommand _loadMoreDiscountsCommand;
        public SandboxedCommand LoadMoreDiscountsCommand { get => _loadMoreDiscountsCommand; set => SetProperty(ref _loadMoreDiscountsCommand, value); }

        private SandboxedCommand _goToBenefitsMapCommand;
        public SandboxedCommand GoToBenefitsMapCommand { get => _goToBenefitsMapCommand; set => SetProperty(ref _goToBenefitsMapCommand, value); }
        #region Funcions
        private async Task GoBack()
        {
            await Shell.Current.GoToAsync("..");
        }

        private async Task GoToHome()
        {
            await Shell.Current.Navigation.PopToRootAsync();
        }

        private Task LoadMoreDiscounts()
        {

            // Blocks overlapping fetches and paging past the end; LoadingProducts is already true
            // from the start of a fetch until its finally block.
            if (!HasNoMoreProducts && !LoadingProducts)
            {
                try
                {
                    // The offset grows in steps of the page size: the first call fetches skip 40,
                    // the next skip 80.
                    ProductIndex += 40;
                    // Not awaited; fetch errors are handled inside GetDiscountProducts, which also
                    // clears LoadingProducts when the fetch completes.
                    GetDiscountProducts(40, ProductIndex);
                }
                catch (Exception e)
                {

                }
            }

            return Task.CompletedTask;
        }

        private async Task SeeCouponDetails(DiscountProduct product)
        {
            await Shell.Current.Navigation.PushAsync(new BenefitProductPage(product));
        }

        private async Task GoToBenefitsMap()
        {
            
            // Only a Granted status opens the map with the category id; any other status shows an
            // alert instead.
            var result = await PermissionsManager.CheckAndRequestLocationPermission();
            if (result.Equals(PermissionStatus.Granted))
            {
                await Shell.Current.Navigation.PushAsync(new ExploreMapPage(SelectedCategory.id));
            }
            else
            {
                _userDialogs.Alert("Permission denied");
            }
            
        }
        #endregion

        #endregion

        #region Helper Methods
        private void RegisterCommands()
        {
            GoBackCommand = new SandboxedCommand(GoBack);
            GoToHomeCommand = new SandboxedCommand(GoToHome);
            LoadMoreDiscountsCommand = new SandboxedCommand(LoadMoreDiscounts);
            SeeCouponDetailsCommand = new SandboxedCommand<DiscountProduct>(SeeCouponDetails);
            GoToBenefitsMapCommand = new SandboxedCommand(GoToBenefitsMap);
        }

        /// <summary>
        /// Set after each successful fetch; true when fewer than 40 items came back, e.g. 25 means
        /// the last page, which stops further loads.
        /// </summary>
        bool HasNoMoreProducts;
        int ProductIndex;
        bool _oadingProducts;
        public bool LoadingProducts
        {
            get { return _oadingProducts; }
            set
            {
                if (_oadingProducts == value) return;
                _oadingProducts = value;
                OnPropertyChanged(nameof(LoadingProducts));
                // Passing an empty name is the INotifyPropertyChanged convention for "all
                // properties changed", so every binding on this view model refreshes.
                OnPropertyChanged("");
            }
        }
        public async void GetDiscountProducts(int take, int skip)
        {
            // Set before the first await, so a LoadMoreDiscounts call arriving during the request
            // already sees a load in progress.
            LoadingProducts = true;
            try
            {
                var result = await _operationsService.GetCouponsFromCategorysAsync(take, skip, SelectedCategory.id, false);
                // Adds items one by one to the existing ObservableCollection, so earlier pages
                // stay and each add raises its own collection change.
                result.ForEach(x =>
                {
                    DiscountsList.Add(x);
                });

                // Compares against the fixed 40 rather than take; every call here passes 40, so
                // the two agree.
                HasNoMoreProducts = result.Count < 40;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs whether the fetch succeeded or threw; errors are swallowed, leaving
                // DiscountsList and HasNoMoreProducts unchanged, and clearing the flag lets paging
                // resume.
                LoadingProducts = false;
            }
        }
        #endregion
    }
}
