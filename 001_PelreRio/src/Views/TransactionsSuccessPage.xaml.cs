/*
 * Builds a TransactionsSuccessViewModel from LoggerService and services resolved through
 * TypeLocator, binds it as the page's context, and blocks hardware back navigation.
 */
using Acr.UserDialogs;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels.Transactions;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace PelreRio.Views
{
    public partial class TransactionsSuccessPage : BasePage
    {
        public TransactionsSuccessPage()
        {
            InitializeComponent();

            var viewModel = new TransactionsSuccessViewModel(
                LoggerService, 
                TypeLocator.Resolve<ITransactionService>(), 
                TypeLocator.Resolve<IAppSettings>(), 
                TypeLocator.Resolve<IUserDialogs>()
                );

            BindingContext = viewModel;
            viewModel.Title = nameof(TransactionsSuccessPage);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the hardware back button cannot
            // leave this page.
            return true;
        }
    }
}
