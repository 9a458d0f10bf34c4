/*
 * Receives an amount through Shell's "amount" query parameter, unescapes it, parses it to a
 * decimal and passes it to a view model built and bound in the constructor; the page also hides
 * the tab bar and blocks back navigation.
 */
using PelreRio.ViewModels.CashIn;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Amount), "amount")]
    public partial class CashInStatusPage : BasePage
    {
        private readonly CashInStatusViewModel _vm;
        public CashInStatusPage()
        {
            InitializeComponent();

            _vm = new CashInStatusViewModel(LoggerService);
            BindingContext = _vm;

            _vm.Title = nameof(CashInStatusPage);
        }

        protected override void OnAppearing()
        {
            Shell.SetTabBarIsVisible(this, false);
            base.OnAppearing();
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the hardware back button does not
            // leave this page.
            return true;
        }

        public string Amount
        {
            set
            {
                // Parsing uses the current culture and throws FormatException on non-numeric text;
                // _vm is always set here because the constructor runs first.
                _vm.Amount = decimal.Parse(Uri.UnescapeDataString(value));
            }
        }
    }
}
