/*
 * Shows an amount-entry page whose view model is created and bound when the page is constructed;
 * Shell navigation then passes the chosen contact as a "contact" query value, which is decoded and
 * handed to that view model.
 */
using PelreRio.ViewModels.Transactions;
using PelreRio.Models;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using System;
using PelreRio.Services;
using Acr.UserDialogs;
using PelreRio.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PelreRio.Views
{
    [QueryProperty("Contact", "contact")]
    public partial class TransactionsAmountPage : BasePage
    {
        readonly TransactionsAmountViewModel _vm;
        public TransactionsAmountPage()
        {
            InitializeComponent();
            _vm = new TransactionsAmountViewModel(LoggerService, TypeLocator.Resolve<IAppSettings>(), TypeLocator.Resolve<IUserDialogs>());
            BindingContext = _vm;
            _vm.Title = "TransactionsAmountPage";
        }
        public string Contact
        {
            set
            {
                // The query value arrives percent-encoded, so it is unescaped before JSON parsing;
                // malformed JSON makes the deserializer throw here.
                _vm.SelectedContact = JsonConvert.DeserializeObject<PelreRioContact>(Uri.UnescapeDataString(value));
            }
        }
    }
}
