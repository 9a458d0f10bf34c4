/*
 * Serves as a common base for content pages: its constructor builds a logger through the type
 * locator using the app's tracking transparency status, and turns on the iOS safe area. On
 * appearing and disappearing, it passes the event to the binding context when that context is a
 * BaseViewModel.
 */
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace PelreRio.Views
{
    public class BasePage : ContentPage
    {
        public ILoggerService LoggerService;

        public BasePage()
        {
            var loggerFactory = TypeLocator.Resolve<ILoggerFactory>();
            var appSettings = TypeLocator.Resolve<IAppSettings>();
            
            // The tracking transparency status read from the app settings is passed to the factory
            // that creates the logger.
            LoggerService = loggerFactory.Create<ILoggerService>(appSettings.TrackingTransparencyStatus);

            SetiOSSafeArea();
        }

        /// <summary>
        /// Null when the binding context is unset or is not a BaseViewModel.
        /// </summary>
        public BaseViewModel ViewModel => BindingContext as BaseViewModel;

        #region Binding

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetupBinding(BindingContext);
        }

        protected override void OnDisappearing()
        {
            // Teardown runs before the base call, the reverse of the order in OnAppearing.
            TearDownBinding(BindingContext);
            base.OnDisappearing();
        }

        protected void SetupBinding(object bindingContext)
        {
            var viewModel = bindingContext as BaseViewModel;
            if (viewModel is not null)
            {
                viewModel.OnAppearing();
            }
        }

        protected void TearDownBinding(object bindingContext)
        {
            var viewModel = bindingContext as BaseViewModel;
            if (viewModel is not null)
            {
                viewModel.OnDisappearing();
            }
        }

        #endregion
        
        /// <summary>
        /// With innerNavigation set, the flyout icon becomes a platform-specific back arrow;
        /// otherwise the user toolbar icon is used. This acts on Shell.Current.
        /// </summary>
        protected void SetFlyoutIcon(bool innerNavigation = false)
        {
            if (innerNavigation)
            {
                Shell.Current.FlyoutIcon = DeviceInfo.Platform == DevicePlatform.Android ? "arrow_back_droid.png" : "arrow_back_ios.png";
                return;
            }

            Shell.Current.FlyoutIcon = "ic_toolbar_user";
        }

        /// <summary>
        /// The constructor calls this with true; subclasses can pass false to turn off the iOS safe
        /// area.
        /// </summary>
        protected void SetiOSSafeArea(bool useSafeAre = true)
        {
            On<iOS>().SetUseSafeArea(useSafeAre);
        }
    }
}
