/*
 * Builds a Xamarin.Forms page that creates its own view model from shared services and binds to
 * it.
 */
using PelreRio.Helpers;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels.Transactions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    public partial class MacroInstertCardForPaymentPage : BasePage
    {
        public MacroInstertCardForPaymentPage()
        {
            InitializeComponent();

            // LoggerService is inherited from BasePage, while the other four dependencies are
            // resolved through TypeLocator, so each page instance gets a fresh view model.
            var vm = new MacroInsertCardForPaymentViewModel(LoggerService, TypeLocator.Resolve<ITransactionService>(),
                TypeLocator.Resolve<IAppSettings>(), TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>()
            ,TypeLocator.Resolve<IDateHelper>());

            this.BindingContext = vm;

            vm.Title = "MacroInstertCardForPaymentPage";
        }
    }
}
