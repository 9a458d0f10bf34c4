/*
 * Backs the page for one discount product: it shows the product, refreshes it from the server,
 * activates a coupon for it and opens a map of its locations. The constructor stores the product
 * passed in, then starts GetProductDetails with that product's id, which replaces Product with the
 * fetched copy when the call succeeds. ActivateCoupon sends a CouponHolderDto built from the
 * user's settings through IOperationsService. It then copies display fields from Product onto the
 * returned coupon and pushes a CouponPage for it. An IUserDialogs loading indicator surrounds each
 * server call.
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
using System.Threading.Tasks;
using Xamarin.Forms;
using DiscountProduct = PelreRio.Models.Benefits.DiscountProduct;

namespace PelreRio.ViewModels.Benefits
{
    
    public class BenefitProductPageViewModel : BaseViewModel
    {
        private readonly INotificationsService _notificationsService;
        private readonly INotificationsRepository _notificationsRepository;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private readonly IOperationsService _operationsService;
        private DiscountProduct discountProduct;
        private SandboxedCommand activateCouponCommad;
        private SandboxedCommand goBackCommand;
        /// <summary>
        /// Unlike the other commands here, the home command is a plain Xamarin.Forms Command
        /// wrapping the async void GoToHome.
        /// </summary>
        private Command goToHomeCommand;
        private SandboxedCommand goToBenefitsMapCommand;

        public DiscountProduct Product
        {
            get => this.discountProduct;
            set
            {
                if (object.Equals((object)this.discountProduct, (object)value))
                    return;
                this.discountProduct = value;
                this.OnPropertyChanged(nameof (Product));
            }
        }

        public BenefitProductPageViewModel(
          ILoggerService loggerService,
          INotificationsService notificationsService,
          INotificationsRepository notificationsRepository,
          IAppSettings appSettings,
          IOperationsService operationsService,
          IUserDialogs userDialogs,
          DiscountProduct product)
          : base(loggerService)
        {
            this._notificationsService = notificationsService;
            this._notificationsRepository = notificationsRepository;
            this._appSettings = appSettings;
            this._userDialogs = userDialogs;
            this._operationsService = operationsService;
            // Product is assigned before GetProductDetails reads Product.id, so the product
            // argument must not be null, or the constructor throws. GetProductDetails runs
            // synchronously up to its first await, so the loader is already showing when
            // RegisterCommands runs.
            this.Product = product;
            this.GetProductDetails(Product.id.ToString());
            this.RegisterCommands();
        }

        public SandboxedCommand ActivateCouponCommad
        {
            get => this.activateCouponCommad;
            set
            {
                if (object.Equals((object)this.activateCouponCommad, (object)value))
                    return;
                this.activateCouponCommad = value;
                this.OnPropertyChanged(nameof (ActivateCouponCommad));
            }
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

        public Command GoToHomeCommand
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

        private async Task ActivateCoupon()
        {
            try
            {
                _userDialogs.ShowLoading();
                // A BusinessPartnerId of 0 gets the TextNoCardAsosiateForBenefits alert, then the
                // loader is hidden and no coupon request is made.
                if (_appSettings.BusinessPartnerId.Equals(0L))
                {
                    await _userDialogs.AlertAsync(Languages.AppResources.TextNoCardAsosiateForBenefits, (string) null, (string) null,  new System.Threading.CancellationToken?());
                    _userDialogs.HideLoading();
                    return;
                }
                // Quantity is fixed at 1; the phone, email and id number come from IAppSettings,
                // not from the product.
                var activateCoupon = new CouponHolderDto()
                {
                    productId = this.Product.id.ToString(),
                    quantity = 1,
                    cellPhone = this._appSettings.UserPhoneNumber,
                    mail = this._appSettings.UserEmail,
                    memberId = this._appSettings.UserIdNumber
                };
                var activeCoupon = await _operationsService.ActivateCouponsAsync(activateCoupon);
                // The response is given the product's name, expiration date, pictures and logo, so
                // CouponPage shows these from this page's Product, not from the server reply; a
                // null response throws here and ends in the catch.
                activeCoupon.name = this.Product.name;
                activeCoupon.expirationDate = this.Product.expirationDate;
                activeCoupon.horizontalPicture = this.Product.horizontalPicture;
                activeCoupon.companyLogo = this.Product.companyLogo;
                await Xamarin.Forms.Shell.Current.Navigation.PushAsync((Page)new CouponPage(activeCoupon));
                // The loader is hidden only after the push completes; an exception from the
                // request or the navigation goes to the catch, which hides it without telling the
                // user.
                _userDialogs.HideLoading();
            }
            catch (Exception)
            {
                _userDialogs.HideLoading();
            }
        }

        private async Task GoBack() => await Xamarin.Forms.Shell.Current.GoToAsync((ShellNavigationState)"..");

        private async void GoToHome() => await Xamarin.Forms.Shell.Current.Navigation.PopToRootAsync(true);

        private async Task GoToBenefitsMap()
        {
            // With no productLocations the method returns before asking for location permission,
            // so the command does nothing.
            if (this.Product.productLocations == null)
                return;
            if (!(await PermissionsManager.CheckAndRequestLocationPermission()).Equals((object)Xamarin.Essentials.PermissionStatus.Granted))
            {
                this._userDialogs.Alert("Permission denied", (string)null, (string)null);
            }
            else
            {
                await Xamarin.Forms.Shell.Current.Navigation.PushAsync((Page)new ExploreMapPage(this.Product));
            }
        }

        private void RegisterCommands()
        {
            this.ActivateCouponCommad = new SandboxedCommand(this.ActivateCoupon);
            this.GoBackCommand = new SandboxedCommand(this.GoBack);
            // Because GoToHome is async void, this action returns at the first await, and a
            // failure in the pop never reaches the command.
            this.GoToHomeCommand = new Command(() => GoToHome());
            this.GoToBenefitsMapCommand = new SandboxedCommand(this.GoToBenefitsMap);
        }

        /// <summary>
        /// This method is async void, so failures cannot reach the constructor that calls it; if
        /// the fetch fails, the loader is hidden and the product passed in stays shown.
        /// </summary>
        public async void GetProductDetails(string productId)
        {
            try
            {
                _userDialogs.ShowLoading();
                // The id makes a round trip through text, for example 42 to "42" and back to 42;
                // text that is not a valid int, or is out of int range, makes int.Parse throw and
                // lands in the catch.
                var product = await _operationsService.GetProductsDetailsAsync(int.Parse(productId));
                // On success the fetched product replaces the constructor's one and
                // PropertyChanged updates the bindings; a null result is assigned as well.
                Product = product;
                _userDialogs.HideLoading();
            }
            catch
            {
                _userDialogs.HideLoading();
            }
        }
    }
}
