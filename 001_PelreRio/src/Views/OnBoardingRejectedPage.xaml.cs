/*
 * Builds the rejected-onboarding page: it loads the XAML, binds a new view model built with the
 * page's LoggerService, and sets the view model's title to the page class name.
 */
using PelreRio.Helpers;
using PelreRio.ViewModels.OnBoarding;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingRejectedPage : BasePage
    {
        public OnBoardingRejectedPage()
        {
            InitializeComponent();

            var viewModel = new OnBoardingRejectedViewModel(LoggerService);

            BindingContext = viewModel;
            viewModel.Title = nameof(OnBoardingRejectedPage);
        }
    }
}
