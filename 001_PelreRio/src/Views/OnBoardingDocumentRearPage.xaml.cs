/*
 * Creates an onboarding view model with the page's LoggerService, binds it as the page's data
 * context, and sets its title.
 */
using PelreRio.ViewModels.OnBoarding;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    public partial class OnBoardingDocumentRearPage : BasePage
    {
        public OnBoardingDocumentRearPage()
        {
            InitializeComponent();

            // Each page instance builds its own view model rather than sharing one.
            var viewModel = new OnBoardingDocumentRearViewModel(LoggerService);
            BindingContext = viewModel;
            viewModel.Title = "OnBoardingDocumentRearPage";
        }
    }
}
