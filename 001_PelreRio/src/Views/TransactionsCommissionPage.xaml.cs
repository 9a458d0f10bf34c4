/*
 * Builds a Xamarin.Forms page and, in its constructor, creates a view model from the base page's
 * logger plus services resolved through TypeLocator, then binds it as the page's data context.
 */
using PelreRio.Helpers;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels;
using PelreRio.ViewModels.Transactions;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionsCommissionPage : BasePage
    {
        public TransactionsCommissionPage()
        {
            // The compiled XAML loads first, so its elements exist when BindingContext is set
            // below.
            InitializeComponent();
            var viewModel = new TransactionsCommissionViewModel(
                LoggerService,
                TypeLocator.Resolve<ITransactionService>(),
                TypeLocator.Resolve<IOperationsService>(),
                TypeLocator.Resolve<IAppSettings>(),
                TypeLocator.Resolve<IOnBoardingService>(),
                TypeLocator.Resolve<IUserDialogs>());
            BindingContext = viewModel;
            // The title is the class name text "TransactionsCommissionPage", produced by nameof.
            viewModel.Title = nameof(TransactionsCommissionPage);
        }
    }
}
