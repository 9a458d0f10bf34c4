/*
 * Posts a payment result received through Shell navigation and then lets the user leave the page.
 * ApplyQueryAttributes decodes the NuveiObject query value from URL-encoded JSON into a NuveiDto
 * and stamps it with the user's ids from settings. InitializeAsync then sends whatever NuveiObject
 * holds with PostNuveiPaymentAsync while a loading dialog is shown, so it relies on the query
 * having been applied first. NextCommand routes either home or to the operation URI stored in
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Models;
using PelreRio.Models.Transactions;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace PelreRio.ViewModels.Transactions
{
    public class NuveiSuccessViewModel : BaseViewModel, IQueryAttributable
    {
        private readonly IAppSettings _appSettings;
        private readonly ITransactionService _transactionService;
        private readonly IUserDialogs _userDialogs;

        private NuveiDto nuveiObject;
        private SandboxedCommand<string> nextCommand;

        public NuveiSuccessViewModel(
            ILoggerService loggerService,
            IAppSettings appSettings,
            ITransactionService transactionService,
            IUserDialogs userDialogs) : base(loggerService)
        {
            _appSettings = appSettings;
            _transactionService = transactionService;
            _userDialogs = userDialogs;

            NextCommand = new SandboxedCommand<string>((param) => NextClicked(param));
        }

        protected override async Task InitializeAsync()
        {
            _userDialogs.ShowLoading();
            // The finally block hides the loading dialog even when the base initialization or the
            // post throws; the exception itself still propagates to the caller.
            try
            {
                await base.InitializeAsync();
                await _transactionService.PostNuveiPaymentAsync(NuveiObject);
            }
            
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            // The query must contain NuveiObject, and the decoded text must deserialize to a
            // non-null object, because the next two lines write to it.
            NuveiObject = JsonConvert.DeserializeObject<NuveiDto>(HttpUtility.UrlDecode(query["NuveiObject"]));
            NuveiObject.UserId = _appSettings.UserId;
            NuveiObject.UserIdNumber = _appSettings.UserIdNumber;
        }

        public NuveiDto NuveiObject
        {
            get => nuveiObject;
            set
            {
                if (Equals(nuveiObject, value))
                    return;

                nuveiObject = value;
                OnPropertyChanged();
            }
        }

        public SandboxedCommand<string> NextCommand
        {
            get => nextCommand;
            private set
            {
                if (Equals(NextCommand, value))
                    return;

                nextCommand = value;
                OnPropertyChanged();
            }
        }

        private async Task NextClicked(string parameter)
        {
            if (parameter == "Home")
            {
                await Shell.Current.Navigation.PopToRootAsync(false);
                await Shell.Current.GoToAsync("///home");
            }
            else
            {
                // CurrentOperation must hold text that System.Uri accepts as an absolute URI; a
                // relative path makes the constructor throw UriFormatException.
                var appSettings = TypeLocator.Resolve<IAppSettings>();
                await Shell.Current.GoToAsync(new Uri(appSettings.CurrentOperation));
            }
        }
    }
}
