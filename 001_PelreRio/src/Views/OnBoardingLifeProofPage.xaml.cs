/*
 * Sets up the life-proof onboarding page by loading its XAML, creating a view model with the
 * inherited logger, binding to it, and giving it the page's class name as title.
 */
using PelreRio.ViewModels.OnBoarding;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingLifeProofPage : BasePage
    {
        public OnBoardingLifeProofPage()
        {
            InitializeComponent();
            var vm = new OnBoardingLifeProofViewModel(LoggerService);
            BindingContext = vm;
            vm.Title = nameof(OnBoardingLifeProofPage);
        }
    }
}
