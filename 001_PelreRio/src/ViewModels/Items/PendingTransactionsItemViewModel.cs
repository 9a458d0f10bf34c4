/*
 * Wraps one pending movement as a list item that the user can approve or reject through the
 * transaction service. The constructor copies the movement's fields and binds two commands to the
 * approve and reject methods. Approving a movement of type 3 first checks the user's USD balance,
 * using the balance service and the user id from app settings. Both paths show a loading dialog,
 * send the reference code with an accept flag, and then set IsHidden so the view can drop the
 * item.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Models.Transactions;
using PelreRio.Services;
using PelreRio.Settings;
using Xamarin.Forms;
using ContentPage = Xamarin.Forms.ContentPage;

namespace PelreRio.ViewModels.Items
{
    /// <summary>
    /// Inheriting MovementResponse lets the item expose the same fields as the response it wraps.
    /// </summary>
    public class PendingTransactionsItemViewModel : MovementResponse, System.ComponentModel.INotifyPropertyChanged
    {

        private readonly ITransactionService _transactionService;
        private readonly IUserDialogs _userDialogs;
        private IBalanceService _balanceService;
       private IAppSettings _appSettings;

        bool _isHidden;
        public bool IsHidden
        {
            get => _isHidden;
            set
            {
                // An unchanged value returns early, so no redundant change notification is raised.
                if (_isHidden == value)
                    return;

                _isHidden = value;
                OnPropertyChanged();
            }
        }

        SandboxedCommand _approveOperationCommand;
        public SandboxedCommand ApproveOperationCommand
        {
            get => _approveOperationCommand;
            set
            {
                if (Equals(_approveOperationCommand, value))
                    return;

                _approveOperationCommand = value;
                OnPropertyChanged();
            }
        }

        SandboxedCommand _rejectOperationCommand;
        public SandboxedCommand RejectOperationCommand
        {
            get => _rejectOperationCommand;
            set
            {
                if (Equals(_rejectOperationCommand, value))
                    return;

                _rejectOperationCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Fields are assigned one by one, so any MovementResponse field not listed here keeps its
        /// default on the item. The commands are created last, once every field they read is set.
        /// </summary>
        public PendingTransactionsItemViewModel(ITransactionService transactionService, IUserDialogs userDialogs,IBalanceService balanceService,IAppSettings appSettings, MovementResponse movementResponse)
        {
            _transactionService = transactionService;
            _userDialogs = userDialogs;

            UserToName = movementResponse.UserToName;
            UserFromName = movementResponse.UserFromName;
            UserFromEmail = movementResponse.UserFromEmail;
            UserToEmail = movementResponse.UserToEmail;
            ReferenceCode = movementResponse.ReferenceCode;
            UserFromMobilePhone = movementResponse.UserFromMobilePhone;
            UserToMobilePhone = movementResponse.UserToMobilePhone;
            Amount = movementResponse.Amount;
            AmountAfterCommission = movementResponse.AmountAfterCommission;
            Concept = movementResponse.Concept;
            Date = movementResponse.Date;
            MovementTypeId = movementResponse.MovementTypeId;
            _balanceService = balanceService;
            _appSettings = appSettings;

            ApproveOperationCommand = new SandboxedCommand(ApproveOperation);
            RejectOperationCommand = new SandboxedCommand(RejectOperation);
        }


        /// <summary>
        /// The loading dialog is shown before the try block and hidden on each exit path. The early
        /// false return never calls the service and leaves the item visible.
        /// </summary>
        private async Task<bool> ApproveOperation()
        {
            _userDialogs.ShowLoading();
            try
            {
            var operationObject = new AcceptSendMoneyRequest
            {
                MovementReferenceCode = ReferenceCode,
                Accept = true
            };

            // Only type 3 checks the balance, and it compares Amount, not AmountAfterCommission.
            // For example, a balance of 50 against an Amount of 80 raises the alert and returns
            // false.
            if (MovementTypeId == 3)
            {
                var balance = await GetBalances();
                if (balance < Amount)
                {
                    _userDialogs.Alert(AppResources.SendRequestExeedsBalance);
                    _userDialogs.HideLoading();
                    return false;
                }
            }


            var response = await _transactionService.UpdatePendingTransaction(operationObject);

            // The item is hidden whatever the service returned, true or false.
            IsHidden = true;
            OnPropertyChanged(nameof(IsHidden));
            _userDialogs.HideLoading();


            return response;
            }
            catch
            {
                // The loading dialog is closed before rethrowing, so the command still sees the
                // exception and IsHidden stays false.
                _userDialogs.HideLoading();
                throw;
            }
        }

        /// <summary>
        /// Rejecting needs no balance check and sends Accept = false for the same reference code.
        /// </summary>
        private async Task<bool> RejectOperation()
        {
            _userDialogs.ShowLoading();
            try
            {
            var operationObject = new AcceptSendMoneyRequest
            {
                MovementReferenceCode = ReferenceCode,
                Accept = false
            };

            var response = await _transactionService.UpdatePendingTransaction(operationObject);

            IsHidden = true;
            OnPropertyChanged(nameof(IsHidden));
            _userDialogs.HideLoading();
            return response;
            }
            catch
            {
                _userDialogs.HideLoading();
                throw;
            }
        }

        /// <summary>
        /// Because the class lists INotifyPropertyChanged itself, view bindings through that
        /// interface attach to this event rather than to the inherited one it hides.
        /// </summary>
        public new event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the name of the calling property setter.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Looks up the current user's balance entry named "USD". A missing entry yields 0, so any
        /// positive Amount then fails the check.
        /// </summary>
        private async Task<decimal> GetBalances()
        {
            var defaultUsd = 0m;
            var myBalances = await _balanceService.GetBalanceAsync(_appSettings.UserId);
            var userBalanceUsd = myBalances.FirstOrDefault(x => x.Name == "USD");

            return Convert.ToDecimal(userBalanceUsd?.Balance ?? defaultUsd);
        }

    }

}
