/*
 * Builds this page's view model from the inherited logger and the resolved app settings and
 * user-dialog services, then makes it the page's binding context.
 */
using PelreRio.Languages;
using PelreRio.Settings;
using PelreRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    public partial class OnBoardingRequestPermissionsPage : BasePage
    {

        private readonly OnBoardingRequestPermissionsViewModel _vm;
        public OnBoardingRequestPermissionsPage()
        {
            InitializeComponent();
            _vm = new OnBoardingRequestPermissionsViewModel(LoggerService, TypeLocator.Resolve<IAppSettings>(), TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>());
            // The view model is assigned as BindingContext only after InitializeComponent, so
            // bindings declared in XAML resolve against it.
            BindingContext = _vm;
            _vm.Title = nameof(OnBoardingRequestPermissionsPage);
        }
    }
}
