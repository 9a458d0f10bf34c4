/*
 * Builds the on-boarding page from its XAML and binds it to a fresh view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PelreRio.ViewModels.OnBoarding;

namespace PelreRio.Views
{
    public partial class OnBoardingPage : BasePage
    {
        public OnBoardingPage()
        {
            InitializeComponent();

            // The view model gets the page's LoggerService and an IUserDialogs resolved through
            // TypeLocator.
            var vm = new OnBoardingViewModel(LoggerService, TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>());
            BindingContext = vm;
            vm.Title = "OnBoardingPage";
        }
    }
}
