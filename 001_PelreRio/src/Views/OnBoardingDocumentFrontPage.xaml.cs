/*
 * Creates the onboarding document front page, giving it a new view model built from the inherited
 * logger and the app settings, and binding the page to it.
 */
using PelreRio.Settings;
using PelreRio.ViewModels.OnBoarding;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingDocumentFrontPage : BasePage
    {
        public OnBoardingDocumentFrontPage()
        {
            InitializeComponent();
            // LoggerService comes from BasePage, while the settings are looked up through
            // TypeLocator when the page is constructed.
            var viewModel = new OnBoardingDocumentFrontViewModel(LoggerService, TypeLocator.Resolve<IAppSettings>());
            BindingContext = viewModel;
            viewModel.Title = "OnBoardingDocumentFrontPage";
        }
    }
}
