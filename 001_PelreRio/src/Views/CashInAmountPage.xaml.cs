/*
 * Page for entering a cash-in amount. It builds its view model from services resolved through
 * TypeLocator and binds it, then keeps the amount editor digits-only and turns the view model's
 * IsEnabled on or off after each edit.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using PelreRio.ViewModels;
using PelreRio.ViewModels.Base;
using PelreRio.ViewModels.CashIn;
using PelreRio.Services;
using FFImageLoading.Forms;
using PelreRio.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    public partial class CashInAmountPage : BasePage
    {
        CashInAmountViewModel _vm;

        public CashInAmountPage() 
        {
            InitializeComponent ();
            _vm = new CashInAmountViewModel(LoggerService, TypeLocator.Resolve<IBalanceService>(), TypeLocator.Resolve<ITransactionService>(), TypeLocator.Resolve<IUserDialogs>(), TypeLocator.Resolve<IAppSettings>());
            BindingContext = _vm;
            _vm.Title = nameof(CashInAmountPage);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        void entryAmount_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Empty text passes this check, since All is true for no characters, so clearing the
            // field is allowed.
            if (!e.NewTextValue.ToCharArray().All(x => Char.IsDigit(x)))
            {
                // Putting the old text back raises this handler again with that digit-only text.
                entryAmount.Text = e.OldTextValue != null ? e.OldTextValue : String.Empty;
                return;
            }

            var amountEntry = (Editor)sender;

            // For example, "5" enables, while "" or "0" disables.
            _vm.IsEnabled = !string.IsNullOrEmpty(amountEntry.Text) && !amountEntry.Text.Equals("0");
        }
    }
}
