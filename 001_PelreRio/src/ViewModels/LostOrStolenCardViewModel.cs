/*
 * Lets the user report a card as stolen or lost, which marks it BLOCKED through the card service
 * after a confirmation dialog. Shell navigation delivers the card number as a URL-encoded query
 * value, and ApplyQueryAttributes decodes it into CardNumber. The status change itself uses
 * NewCardId from app settings. Both report commands follow the same sequence: confirm, show
 * loading, send the status, hide loading, show an acknowledgement and return home. CloseCommand
 * goes back one level.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Languages;
using PelreRio.Models.Card;
using PelreRio.Models.Card.Prisma;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class LostOrStolenCardViewModel : BaseViewModel, IQueryAttributable
    {
        private readonly ICardService _cardService;
        private readonly IUserDialogs _userDialogs;
        private readonly IAppSettings _appSettings;

        public LostOrStolenCardViewModel(ILoggerService loggerService, ICardService cardService,IUserDialogs userDialogs,IAppSettings appSettings) : base(loggerService)
        {
            _cardService = cardService;
            _userDialogs = userDialogs;
            _appSettings = appSettings;
            CloseCommand = new SandboxedCommand(Close);
            ReportStolenCommand = new SandboxedCommand(ReportStolen);
            ReportLostCommand = new SandboxedCommand(ReportLost);
        }

        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            // The indexer expects a CardNumber entry and throws when the key is absent. Decoding
            // reverses the percent-encoding the value carried in the route query.
            CardNumber = HttpUtility.UrlDecode(query["CardNumber"]);
        }

        private string _cardNumber;
        public string CardNumber
        {
            get => _cardNumber;
            private set
            {
                if (string.Equals(_cardNumber, value, System.StringComparison.Ordinal)) return;
                _cardNumber = value;
                OnPropertyChanged(nameof(CardNumber));
            }
        }

        private SandboxedCommand _closeCommand;
        public SandboxedCommand CloseCommand
        {
            get => _closeCommand;
            private set
            {
                if (Equals(_closeCommand, value)) return;
                _closeCommand = value;
                OnPropertyChanged(nameof(CloseCommand));
            }
        }

        private SandboxedCommand _reportStolenCommand;
        public SandboxedCommand ReportStolenCommand
        {
            get => _reportStolenCommand;
            private set
            {
                if (Equals(_reportStolenCommand, value)) return;
                _reportStolenCommand = value;
                OnPropertyChanged(nameof(ReportStolenCommand));
            }
        }

        private SandboxedCommand _reportLostCommand;
        public SandboxedCommand ReportLostCommand
        {
            get => _reportLostCommand;
            private set
            {
                if (Equals(_reportLostCommand, value)) return;
                _reportLostCommand = value;
                OnPropertyChanged(nameof(ReportLostCommand));
            }
        }

        private async Task Close()
        {
            await Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// Asks for confirmation through the dialog service inherited from the base class.
        /// Declining returns before anything is shown or sent.
        /// </summary>
        private async Task ReportStolen()
        {
            var confirmation= await _dialogService.ShowConfirmationDialogAsync(AppResources.ApplicationName, AppResources.AreYouSureYouWantToReportThisCardAsStolen + "\n" + AppResources.RememberThatItWillBeUnusableAfterThisAction, AppResources.Yes, AppResources.No);

           if (!confirmation) return;

           _userDialogs.ShowLoading();

           // The enum names are sent as strings, so the request carries "BLOCKED" and
           // "ISSUER_INTERNAL_REASON". ReportLost sends the same pair.
           CardStatus cardStatus = new CardStatus
           {
               State = CardStatusType.BLOCKED.ToString(),
               Reason = CardStatusChangeReasonType.ISSUER_INTERNAL_REASON.ToString()
           };

           // The finally block hides the loading indicator even when the service call throws. In
           // that case the exception leaves the method, and the acknowledgement and navigation
           // below are skipped.
           try
           {
               await _cardService.ChangeCardStatus(_appSettings.NewCardId, cardStatus);
           }
           finally
           {
               _userDialogs.HideLoading();
           }

           // Reached only when the status call returned without throwing. The result of
           // ChangeCardStatus is not inspected.
           await _dialogService.ShowOkDialogAsync(AppResources.ApplicationName,AppResources.CardReportedDescription);

           // Absolute route back to home after the report.
           await Shell.Current.GoToAsync("///home");
        }

        /// <summary>
        /// Same sequence as ReportStolen; only the confirmation text differs, naming the card as
        /// lost.
        /// </summary>
        private async Task ReportLost()
        {
            var confirmation= await _dialogService.ShowConfirmationDialogAsync(AppResources.ApplicationName, AppResources.AreYouSureYouWantToReportThisCardAsLost + "\n" + AppResources.RememberThatItWillBeUnusableAfterThisAction, AppResources.Yes, AppResources.No);

           if (!confirmation) return;

           _userDialogs.ShowLoading();

           CardStatus cardStatus = new CardStatus
           {
               State = CardStatusType.BLOCKED.ToString(),
               Reason = CardStatusChangeReasonType.ISSUER_INTERNAL_REASON.ToString()
           };

           try
           {
               // Targets NewCardId from settings, not the CardNumber received through navigation.
               await _cardService.ChangeCardStatus(_appSettings.NewCardId, cardStatus);
           }
           finally
           {
               _userDialogs.HideLoading();
           }

           await _dialogService.ShowOkDialogAsync(AppResources.ApplicationName,AppResources.CardReportedDescription);

           await Shell.Current.GoToAsync("///home");
        }
    }
 }
