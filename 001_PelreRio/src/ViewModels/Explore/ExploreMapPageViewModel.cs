/*
 * Shows discount products as pins on a map: either the single product the view model was built
 * with, or the products fetched for a category near the device's location. The category
 * constructor starts the fetch at once. The single-product constructor leaves CategoryId at zero,
 * so InitializeAsync builds the list from Product instead. Both paths end in CreatePinList, which
 * filters locations by place and sends the pins out through MessagingCenter, while a tapped pin
 * comes back through SetSelectedPin to set SelectedProduct for the coupon details command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FreshMvvm;
using PelreRio.Commands;
using PelreRio.Models.Benefits;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Views;
using PelreRio.Views.Benefits;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;



namespace PelreRio.ViewModels.Explore
{
    public class ExploreMapPageViewModel : BaseViewModel
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IOperationsService _operationsService;

        /// <summary>
        /// Holds the products the current pins were built from, and SetSelectedPin searches it. It
        /// stays null until the fetch or InitializeAsync fills it.
        /// </summary>
        private List<DiscountProduct> _discountProducts;
        private DiscountProduct _selectedProduct;

        /// <summary>
        /// Set to true by InitializeAsync when the map shows only the single product passed in.
        /// </summary>
        public bool IsLocalBranchMapType;

        private int _categoryId;
        public int CategoryId 
        {
            get => _categoryId;
            set
            {
                if (_categoryId == value)
                {
                    return;
                }

                _categoryId = value;
                OnPropertyChanged(nameof(CategoryId));
            }
        }

        private DiscountProduct _product;
        public DiscountProduct Product
        {
            get => _product;
            set
            {
                if (Equals(_product, value))
                {
                    return;
                }

                _product = value;
                OnPropertyChanged(nameof(Product));
            }
        }

        public ExploreMapPageViewModel(ILoggerService loggerService,
            IOperationsService operationsService,
            IUserDialogs userDialogs,
            DiscountProduct product) : base(loggerService)
        {
            _userDialogs = userDialogs;
            _operationsService = operationsService;
            Product = product;

            RegisterCommands();
        }

        public ExploreMapPageViewModel(ILoggerService loggerService,
            IOperationsService operationsService,
            IUserDialogs userDialogs,
            int categoryId) : base(loggerService)
        {
            _userDialogs = userDialogs;
            _operationsService = operationsService;
            CategoryId = categoryId;

            // This is an async void call, so the constructor returns before the products arrive
            // and the pins are sent later. Failures are handled inside the method itself.
            GetProductsNervy(CategoryId);
            
            RegisterCommands();
        }
        protected override async Task InitializeAsync()
        {
            try
            {
                // Zero means no category was given, which is the case after the single-product
                // constructor. The category path has already started its own fetch.
                if (CategoryId == 0)
                {
                    IsLocalBranchMapType = true;

                    var singleProductList = new List<DiscountProduct>();
                    singleProductList.Add(Product);
                    _discountProducts = singleProductList;

                    CreatePinList(singleProductList);
                }
            }
            catch { }
            
            // The base initialization still runs if building the pins threw, because the empty
            // catch above swallows that exception.
            await base.InitializeAsync();
        }

        private SandboxedCommand _getBackCommand;
        public SandboxedCommand GoBackCommand
        {
            get => _getBackCommand;
            private set
            {
                if (Equals(_getBackCommand, value))
                {
                    return;
                }

                _getBackCommand = value;
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }


        private SandboxedCommand _goToHomeCommand;
        public SandboxedCommand GoToHomeCommand
        {
            get => _goToHomeCommand;
            set
            {
                if (Equals(_goToHomeCommand, value))
                {
                    return;
                }

                _goToHomeCommand = value;
                OnPropertyChanged(nameof(GoToHomeCommand));
            }
        }


        private SandboxedCommand _seeCouponDetailsCommand;
        public SandboxedCommand SeeCouponDetailsCommand
        {
            get => _seeCouponDetailsCommand;
            set
            {
                if (Equals(_seeCouponDetailsCommand, value))
                {
                    return;
                }

                _seeCouponDetailsCommand = value;
                OnPropertyChanged(nameof(SeeCouponDetailsCommand));
            }
        }


        public DiscountProduct SelectedProduct {
            get => _selectedProduct;
            set
            {
                if (Equals(_selectedProduct, value))
                {
                    return;
                }

                _selectedProduct = value;
                OnPropertyChanged(nameof(SelectedProduct));
                // An empty property name tells bindings that every property may have changed.
                // Anything bound to values of the selected product refreshes along with
                // SelectedProduct.
                OnPropertyChanged("");
            }
        }


        private async Task SeeCouponDetails()
        {
            var navigation = Xamarin.Forms.Shell.Current.Navigation;
            // Opens the product page for whatever SelectedProduct holds when the command runs,
            // which is set by the last tapped pin.
            await navigation.PushAsync(new BenefitProductPage(SelectedProduct));
        }

        private async Task GoBack()
        {
            // In Shell routing, ".." goes back one page relative to the current route.
            await Shell.Current.GoToAsync("..");
        }

        private async Task GoToHome()
        {
            var navigation = Shell.Current.Navigation;
            // Pops every page above the root of the current navigation stack, with animation.
            await navigation.PopToRootAsync(true);
        }

        public async void GetProductsNervy(int productId)
        {
            try
            {
                _userDialogs.ShowLoading();

                // Tries the cached position first, then a fresh medium-accuracy fix with a
                // five-second timeout, then the fixed fallback point below. This way the search
                // always has coordinates to send.
                var locationToSearch = await Geolocation.GetLastKnownLocationAsync();

                if (locationToSearch == null)
                {
                    var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(5));
                    CancellationTokenSource cts = new CancellationTokenSource();

                    locationToSearch = await Geolocation.GetLocationAsync(request, cts.Token);
                }

                if (locationToSearch == null)
                {
                    locationToSearch = new Location(-34.603691, - 58.381811);
                }

                // ToString uses the current culture, so where the decimal separator is a comma,
                // -34.603691 becomes "-34,603691", and Replace turns it back into "-34.603691".
                // The parameter named productId carries the category id passed by the constructor.
                var discountProductResponse = await _operationsService.GetNervyProductsAsync(locationToSearch.Latitude.ToString().Replace(",","."),
                    locationToSearch.Longitude.ToString().Replace(",", "."), productId);

                _discountProducts = discountProductResponse;

                CreatePinList(_discountProducts);
            }
            catch (Exception ex)
            {
                // Because this method is async void, an exception rethrown here would reach the
                // synchronization context rather than any caller, so it is written out instead.
                // The finally block still hides the loading dialog.
                System.Diagnostics.Debug.WriteLine(ex);
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }
        

        private void CreatePinList(List<DiscountProduct> products)
        {
            // Only locations whose place exactly equals one of these strings get a pin. Other
            // locations are skipped, and a product with none of them adds no pin at all.
            var initialProvinces = new string[]
            {
            "Gran Buenos Aires Norte", "Capital Federal"
            };

            var gmapsPins = new List<Pin>();
            var pinIconList = GetPinIcons();

            foreach (DiscountProduct prod in products)
            {
                foreach (ProductLocation pl in prod.productLocations)
                {
                    if (initialProvinces.Contains(pl.place))
                    {
                        // The product id goes in Tag so SetSelectedPin can map a tapped pin back
                        // to its product; every location of one product shares that id. Each pin
                        // takes the first icon, which is the only one loaded.
                        var gmapsPin = new Pin
                        {
                            Address = pl.address,
                            Label = prod.name,
                            Position = new Position(pl.latitude, pl.longitude),
                            Tag = prod.id,
                            Icon = pinIconList.FirstOrDefault()
                        };

                        gmapsPins.Add(gmapsPin);
                    }
                }
            }

            // The pins are handed off as a message rather than returned, so whatever subscribes to
            // "GeneratePins" from this view model type draws them. An empty list is sent as well
            // when nothing matched.
            MessagingCenter.Send(this, "GeneratePins", gmapsPins);
        }


        public void SetSelectedPin(Pin selectedPin)
        {
            // Looks up the product in the fetched list by parsing the pin tag back to a long. In
            // single-product mode that list holds only the given product.
            SelectedProduct = _discountProducts.Where(p => p.id == long.Parse(selectedPin.Tag.ToString())).FirstOrDefault();
        }

        /// <summary>
        /// Builds one BitmapDescriptor per resource name, in array order, and CreatePinList takes
        /// the first.
        /// </summary>
        private List<BitmapDescriptor> GetPinIcons()
        {
            var resources = new[]
            {
                "map_shop.png",
            };
            var assembly = typeof(ExploreMapPage).GetTypeInfo().Assembly;

            var result = new List<BitmapDescriptor>();
            // Each icon comes from an embedded resource named "PelreRio.Resources." plus the file
            // name, in the assembly that holds ExploreMapPage. Renaming the file or moving the
            // folder changes that lookup name.
            result.AddRange(resources.Select(fileName => BitmapDescriptorFactory.FromStream(GetResourceStream(fileName, assembly), fileName)));

            return result;
        }

        private static System.IO.Stream GetResourceStream(string fileName, Assembly assembly)
        {
            // GetManifestResourceStream returns null when the assembly has no resource with that
            // name.
            return assembly.GetManifestResourceStream("PelreRio.Resources." + fileName);
        }

        private void RegisterCommands()
        {
            // Wraps each navigation method in a SandboxedCommand. Both constructors call this, so
            // the commands exist whichever path built the view model.
            SeeCouponDetailsCommand = new SandboxedCommand(SeeCouponDetails);
            GoBackCommand = new SandboxedCommand(GoBack);
            GoToHomeCommand = new SandboxedCommand(GoToHome);
        }
    }
}
