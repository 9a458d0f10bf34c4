/*
 * Hosts the cash-in-by-card amount screen: the constructor builds its view model from resolved
 * services and binds to it, while Shell navigation query values for amount and USD account are
 * unescaped and parsed into that view model. On appearing, the view model is enabled only when an
 * amount is set.
 */
using System;
using Acr.UserDialogs;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels.CashInCard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Amount), nameof(Amount))]
    [QueryProperty(nameof(Account_USD), nameof(Account_USD))]
    public partial class CashInCardAmountPage : BasePage
    {
        private readonly CashInCardAmountViewModel _vm;

        public CashInCardAmountPage()
        {
            InitializeComponent();

            _vm = new CashInCardAmountViewModel(
                LoggerService,
                TypeLocator.Resolve<IUserDialogs>(),
                TypeLocator.Resolve<IBalanceService>(),
                TypeLocator.Resolve<IAppSettings>(),
                TypeLocator.Resolve<IOperationsService>(),
                TypeLocator.Resolve<IOnBoardingService>(),
                TypeLocator.Resolve<ITransactionService>()
            );

            BindingContext = _vm;
            _vm.Title = nameof(CashInCardAmountPage);
        }

        protected override void OnAppearing()
        {
            // An amount of 0 leaves the view model disabled; any nonzero amount, such as 25.50,
            // enables it.
            _vm.IsEnabled = !_vm.Amount.Equals(decimal.Zero);
            base.OnAppearing();
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only a fully cleared entry resets the view model; partial edits pass through
            // untouched.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                _vm.ResetFields();
            }
        }

        public string Amount
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // Query values arrive URL-escaped, so they are unescaped before parsing; text
                    // that is not a valid decimal makes decimal.Parse throw, and an empty value
                    // leaves the amount unchanged.
                    _vm.Amount = decimal.Parse(Uri.UnescapeDataString(value));
                }
            }
        }

        public string Account_USD
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // The USD account value is parsed the same way as the amount.
                    _vm.Account_USD = decimal.Parse(Uri.UnescapeDataString(value));
                }
            }
        }
    }
}
