/*
 * Shows the result of a completed send. On initialization it rebuilds the Transaction from the
 * JSON in CurrentTransactionObject, which TransactionsCommissionViewModel writes after a
 * successful send, and its single command takes the user back to the home route.
 */
using System.Threading.Tasks;
using PelreRio.Commands;
using PelreRio.Helpers;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels.Transactions
{
    public class TransactionsAskSuccessViewModel : BaseViewModel
    {
        #region Attributes

        private readonly IAppSettings _appSettings;

        private Transaction _transaction;
        private SandboxedCommand _returnHomeCommand;

        #endregion

        #region Constructor

        public TransactionsAskSuccessViewModel(ILoggerService loggerService, 
            IAppSettings appSettings) : base(loggerService)
        {
            _appSettings = appSettings;

            ReturnHomeCommand = new SandboxedCommand(ReturnHomeClicked);
        }

        #endregion

        #region Overrides

        protected override Task InitializeAsync()
        {
            var transaction = _appSettings.CurrentTransactionObject;

            // An empty or missing stored value yields a blank Transaction instead of null, so
            // bindings to its members still have an object to read.
            Transaction = !string.IsNullOrEmpty(transaction)
                    ? JsonConvert.DeserializeObject<Transaction>(transaction)
                    : new Transaction();



            return Task.CompletedTask;
        }




        #endregion

        #region Properties


        public Transaction Transaction
        {
            get => _transaction;
            set
            {
                if (Equals(_transaction, value))
                    return;

                _transaction = value;
                OnPropertyChanged();
            }
        }

        public SandboxedCommand ReturnHomeCommand
        {
            get => _returnHomeCommand;
            private set
            {
                if (Equals(_returnHomeCommand, value))
                    return;

                _returnHomeCommand = value;
                OnPropertyChanged();
            }
        }




        #endregion

        #region Methods





        private async Task ReturnHomeClicked()
        {
            // The navigation stack is cleared first, without animation, and then the absolute
            // ///home route is selected, so the transaction pages behind this one are removed
            // rather than left in the back history.
            await Shell.Current.Navigation.PopToRootAsync(false);
            await Shell.Current.GoToAsync($"///home");

        }





        #endregion

    }
}
