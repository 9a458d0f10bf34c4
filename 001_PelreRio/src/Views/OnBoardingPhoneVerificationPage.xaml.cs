/*
 * Builds the page's XAML, then creates its view model from the base page's logger and three
 * services resolved through TypeLocator, and binds the view to it.
 */
using Acr.UserDialogs;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingPhoneVerificationPage : BasePage
    {
        private readonly OnBoardingPhoneVerificationViewModel _vm;

        public OnBoardingPhoneVerificationPage()
        {
            InitializeComponent();
            _vm = new OnBoardingPhoneVerificationViewModel(LoggerService, TypeLocator.Resolve<IOnBoardingService>(), TypeLocator.Resolve<IAppSettings>(), TypeLocator.Resolve<IUserDialogs>());
            // XAML bindings resolve against this view model.
            BindingContext = _vm;
            // The title is the page class name.
            _vm.Title = nameof(OnBoardingPhoneVerificationPage);
        }
    }
}
