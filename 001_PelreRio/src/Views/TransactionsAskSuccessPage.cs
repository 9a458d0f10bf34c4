/*
 * A Xamarin.Forms page shows the ask-transaction success screen, binding to a view model built
 * with the base page's logger and resolved app settings.
 */
using PelreRio.ViewModels.Transactions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionsAskSuccessPage : BasePage
    {
        public TransactionsAskSuccessPage()
        {
            InitializeComponent();

            var vm = new TransactionsAskSuccessViewModel(LoggerService, TypeLocator.Resolve<Settings.IAppSettings>());
            BindingContext = vm;
            vm.Title = nameof(TransactionsAskSuccessPage);
        }
        /// <summary>
        /// Returning true consumes the hardware back press, so this page cannot be left with the
        /// back button.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;
    }
}
