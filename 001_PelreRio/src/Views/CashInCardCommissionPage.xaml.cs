/*
 * Builds a commission view model from resolved services, binds the page to it, and passes the USD
 * amount from the "amount" navigation query parameter into it.
 */
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels.CashInCard;
using Xamarin.Forms;

namespace PelreRio.Views
{
    [QueryProperty(nameof(Amount), "amount")]
    public partial class CashInCardCommissionPage : BasePage
    {
        private readonly CashInCardCommissionViewModel _vm;
        public CashInCardCommissionPage ()
        {
            InitializeComponent ();
            _vm = new CashInCardCommissionViewModel(LoggerService, TypeLocator.Resolve<IBalanceService>(),TypeLocator.Resolve<IAppSettings>());
            BindingContext = _vm;
            _vm.Title = "CashInCardCommissionPage";
        }

        public string Amount
        {
            // The query value arrives URL-escaped, so "12%2E5" becomes "12.5" before
            // decimal.Parse, which reads it in the current culture and throws on non-numeric text.
            set => _vm.Amount_USD = decimal.Parse(System.Uri.UnescapeDataString(value));
        }
    }
}
