/*
 * A page that builds its own view model from resolved services, binds to it, and takes the contact
 * to act on from the "contact" navigation query value, sent as URL-escaped JSON.
 */
using System;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels.Transactions;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [QueryProperty(nameof(Contact), "contact")]
    public partial class TransactionsAskAmountPage : BasePage
    {
        private readonly TransactionsAskAmountViewModel _vm;
        public TransactionsAskAmountPage()
        {
            InitializeComponent();
            // The Contact setter writes straight into _vm, so the view model has to exist before
            // any query value is applied.
            _vm = new TransactionsAskAmountViewModel(
                LoggerService,
                TypeLocator.Resolve<ITransactionService>(),
                TypeLocator.Resolve<IAppSettings>(),
                TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>());

            BindingContext = _vm;
            _vm.Title = nameof(TransactionsAskAmountPage);
        }

        public string Contact
        {
            set
            {
                // The query value comes in URL-escaped, so it is unescaped first; malformed JSON
                // makes the deserializer throw.
                _vm.SelectedContact = JsonConvert.DeserializeObject<PelreRioContact>(Uri.UnescapeDataString(value));
            }
        }

    }
}
