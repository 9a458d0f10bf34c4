/*
 * Binds the page to a view model it creates itself, and copies the Shell query value "amount" into
 * that view model as a decimal.
 */
using PelreRio.ViewModels.CashInCard;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [QueryProperty("Amount", "amount")]
    public partial class CashInCardStatusPage : BasePage
    {
        private readonly CashInCardStatusViewModel _vm;

        public CashInCardStatusPage()
        {
            InitializeComponent();
            _vm = new CashInCardStatusViewModel(LoggerService);
            BindingContext = _vm;

            _vm.Title = "CashInCardStatusPage";


        }
        

        public String Amount
        {
            set
            {
                // Unescapes first, so "12%2E50" becomes "12.50"; parsing then uses the current
                // culture.
                _vm.Amount = decimal.Parse(Uri.UnescapeDataString(value));
            }
        }


    }
}
