/*
 * Builds the page's view model from the inherited logger and the settings, transaction and dialog
 * services resolved through TypeLocator, binds it as the page's context, and titles it with the
 * page's class name.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelreRio.Services;
using PelreRio.ViewModels.Transactions;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NuveiSuccessPage : PelreRio.Views.BasePage
    {
        public NuveiSuccessPage()
        {
            InitializeComponent();
            var vm = new NuveiSuccessViewModel(LoggerService, TypeLocator.Resolve<Settings.IAppSettings>(), TypeLocator.Resolve<ITransactionService>(), TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>());
            BindingContext = vm;
            vm.Title = nameof(NuveiSuccessPage);
        }
    }
}
