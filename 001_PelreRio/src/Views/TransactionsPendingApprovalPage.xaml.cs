using Acr.UserDialogs;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    /// <summary>
    /// Página que muestra los movimientos pendientes por aprobación
    /// </summary>
    public partial class TransactionsPendingApprovalPage : BasePage
    {
        public TransactionsPendingApprovalPage()
        {
            InitializeComponent();
            // Each service must be registered with TypeLocator before this page is constructed.
            var viewModel = new TransactionsPendingApprovalViewModel(
                LoggerService,
                TypeLocator.Resolve<ITransactionService>(),
                TypeLocator.Resolve<IAppSettings>(),
                TypeLocator.Resolve<IBalanceService>(),
                TypeLocator.Resolve<IUserDialogs>()
                );
            BindingContext = viewModel;
            // The title is the page's class name as a string, so renaming the class changes the
            // displayed title.
            viewModel.Title = nameof(TransactionsPendingApprovalPage);
        }
    }

    /// <summary>
    /// One pending entry of the received list (PendingReceiptTemplate.xaml). Bindings in
    /// the XAML resolve against the item the list supplies.
    /// </summary>
    public partial class PendingReceiptTemplate : ContentView
    {
        public PendingReceiptTemplate() => InitializeComponent();
    }
}
