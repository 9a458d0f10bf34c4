/*
 * Loads the current month's card transactions for the signed-in user when the view model
 * initializes, and exposes them newest first in CardMovementsDetails. The month and year come from
 * local time. The list is replaced only when the service returns a result. GoBackCommand navigates
 * up one level of the Shell route.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Models.Card;
using PelreRio.Models.Card.Prisma;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class MovementsViewModel : BaseViewModel
    {
        private readonly ICardService _cardService;
        private readonly IUserDialogs _userDialogs;
        private readonly IAppSettings _appSettings;

        public MovementsViewModel(ILoggerService loggerService, ICardService cardService ,IUserDialogs userDialogs,IAppSettings appSettings) : base(loggerService)
        {
            _cardService = cardService;
            _userDialogs = userDialogs;
            _appSettings = appSettings;
            GoBackCommand = new SandboxedCommand(GoBack);
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            _userDialogs.ShowLoading();

            // The month is zero-padded to two digits, so March gives "03" and November gives "11".
            // The year is passed as plain digits.
            var monthNow = DateTime.Now.Month < 10 ? $"0{DateTime.Now.Month}" : DateTime.Now.Month.ToString();
            var yearNow = DateTime.Now.Year;
            var cardMovements = await _cardService.GetCardTransactions(_appSettings.UserId,monthNow,yearNow.ToString());
            // When the service returns null, the previous list stays in place; on first load that
            // is null.
            if (cardMovements != null)
            {
                // Sorted descending by Date, so the most recent movement comes first.
                CardMovementsDetails = cardMovements.OrderByDescending(m => m.Date).ToList();
            }

            // Hidden after the list update, whether or not data arrived.
            _userDialogs.HideLoading();
        }

        private List<TransactionDto> _cardMovementsDetails;
        public List<TransactionDto> CardMovementsDetails
        {
            get => _cardMovementsDetails;
            set
            {
                if (Equals(CardMovementsDetails, value)) return;
                _cardMovementsDetails = value;
                OnPropertyChanged(nameof(CardMovementsDetails));
            }
        }

        private SandboxedCommand _goBackCommand;
        public SandboxedCommand GoBackCommand
        {
            get => _goBackCommand;
            private set
            {
                if (Equals(_goBackCommand, value)) return;
                _goBackCommand = value;
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }

        private async Task GoBack()
        {
            await Shell.Current.GoToAsync("..");
        }
    }
}
