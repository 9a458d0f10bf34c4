/*
 * Builds the view model for a page around one coupon, using services resolved through TypeLocator
 * and the coupon passed in, then binds the page to it and sets its title.
 */
using PelreRio.Repositories;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels.Benefits;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views.Benefits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CouponPage : BasePage
    {
        readonly CouponPageViewModel vm;
        public CouponPage(Models.Benefits.Coupon coupon)
        {
            InitializeComponent();
            
            // The coupon is handed straight to the view model; the page keeps no other reference
            // to it.
            vm = new CouponPageViewModel(LoggerService, 
                TypeLocator.Resolve<INotificationsService>(),TypeLocator.Resolve<INotificationsRepository>(),
                TypeLocator.Resolve<IAppSettings>(),TypeLocator.Resolve<IOperationsService>(),
                TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>(),coupon);
            // Set after InitializeComponent, so the controls created from XAML bind to this view
            // model.
            BindingContext = vm;
            vm.Title = "Coupon";

        }
    }
}
