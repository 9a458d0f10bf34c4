/*
 * Exposes a list of authorization details and two purchase-authorization totals for data binding.
 * Each setter raises a property-change notification only when the assigned value differs from the
 * stored one. The constructor hands the logger to the base view model and keeps the card service
 * and dialog service for later use.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;

namespace PelreRio.ViewModels
{
    public class AuthorizationsViewModel : BaseViewModel
    {
        private readonly ICardService _cardService;
        private readonly IUserDialogs _userDialogs;
        
        private long _totalDollarPurchaseAuthorizations;
        private long _totalPurchaseAuthorizations;
        /// <summary>
        /// Initialized to an empty list so a binding reads an empty collection, not null, before
        /// any assignment.
        /// </summary>
        private List<AuthorizationsDetail> _authorizations = new List<AuthorizationsDetail>();
        
        public AuthorizationsViewModel(ILoggerService loggerService, ICardService cardService, IUserDialogs userDialogs) : base(loggerService)
        {
            _cardService = cardService;
            _userDialogs = userDialogs;
        }
        
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            _userDialogs.ShowLoading();
            _userDialogs.HideLoading();
        }
        
        public List<AuthorizationsDetail> Authorizations
        {
            get => _authorizations;
            private set
            {
                // Equals compares list references here, so assigning the same instance is ignored
                // while a new list with identical contents still raises a notification.
                if (Equals(Authorizations, value))
                    return;
                _authorizations = value;
                OnPropertyChanged(nameof(Authorizations));
            }
        }

        public long TotalDollarPurchaseAuthorizations
        {
            get => _totalDollarPurchaseAuthorizations;
            set
            {
                if (_totalDollarPurchaseAuthorizations == value)
                    return;
                _totalDollarPurchaseAuthorizations = value;
                OnPropertyChanged(nameof(TotalDollarPurchaseAuthorizations));
            }
        }
        
        public long TotalPurchaseAuthorizations { get => _totalPurchaseAuthorizations; set
        {
            if (_totalPurchaseAuthorizations == value)
                return;
            _totalPurchaseAuthorizations = value;
            OnPropertyChanged(nameof(TotalPurchaseAuthorizations));
        } }
    }
}
