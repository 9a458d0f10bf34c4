/*
 * Builds the benefits category page: services resolved through TypeLocator and the base page's
 * LoggerService go into a BenefitsCategoryPageViewModel, which becomes the page's binding source.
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
    
    public partial class BenefitsCategoryPage : BasePage
    {
        public BenefitsCategoryPage()
        {
            InitializeComponent();
            // The five resolved services come from TypeLocator when the page is constructed, so
            // they must be registered by then.
            var viewModel = new BenefitsCategoryPageViewModel(LoggerService,
               TypeLocator.Resolve<INotificationsService>(),
               TypeLocator.Resolve<INotificationsRepository>(),
               TypeLocator.Resolve<IAppSettings>(),
                TypeLocator.Resolve<IOperationsService>(),
                TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>());
            // The XAML binds GoBackCommand, IsWelvotraUser and CategoryList against this view
            // model.
            BindingContext = viewModel;
            // The title is a fixed string set in code, not taken from any injected service.
            viewModel.Title = "Benefits categories";
        }
    }
}
