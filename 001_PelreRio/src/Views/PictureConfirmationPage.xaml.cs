/*
 * Builds the page's view model by hand from the inherited LoggerService and three services
 * resolved through TypeLocator, binds it, and then sets its Title.
 */
using FreshMvvm;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels.OnBoarding;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using ResourceLoader = Xamarin.Forms.Internals.ResourceLoader;

namespace PelreRio.Views
{
    public partial class PictureConfirmationPage : BasePage
    {
            public PictureConfirmationPage()
            {
                InitializeComponent();

                var viewModel = new PictureConfirmationViewModel(LoggerService, TypeLocator.Resolve<IOnBoardingService>(), TypeLocator.Resolve<IAppSettings>(), TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>());
                // Runs after InitializeComponent, so the elements loaded from XAML inherit this
                // view model as their binding context.
                BindingContext = viewModel;
                viewModel.Title = "PictureConfirmationPage";
            }

    }
}
