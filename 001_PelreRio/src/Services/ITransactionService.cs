/*
 * Asynchronous contract for the account's money operations: listing movements, sending and asking
 * for money, card recharges, payment methods, the Nuvei link and payment calls, handling pending
 * transfers, currency conversion and receipt generation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PelreRio.Models;
using PelreRio.Models.Transactions;

namespace PelreRio.Services
{
    public interface ITransactionService
    {
        Task<List<MovementResponse>> GetTransactionsAsync(string userId, bool allMovements, int count);

        /// <summary>
        /// Asking and sending take the same SendMoneyRequest type and return the same
        /// SendMoneyResponse type.
        /// </summary>
        Task<SendMoneyResponse> AskMoneyAsync(string userId, SendMoneyRequest askMoneyRequest);

        Task<SendMoneyResponse> SendMoneyAsync(string userId, SendMoneyRequest sendMoneyRequest);

        /// <summary>
        /// The amount arrives as a string rather than a number.
        /// </summary>
        Task<bool> RechargeCardAsync(string amount, PaymentRequest paymentRequest);

        Task<List<PaymentMethodDto>> GetPaymentMethodsAsync();

        Task<string> GetIpClientAddressAsync();

        Task<string> GetNuveiLinkAsync(string email, string amount);

        Task<bool> PostNuveiPaymentAsync(NuveiDto nuveiObject);

        Task<List<MovementResponse>> GetPendingMoneySends(string userId);

        Task<bool> UpdatePendingTransaction(AcceptSendMoneyRequest operationObject);

        Task<bool> ChangeCurrency(Conversion conversionData);

        Task<string> GenerateTransactionReceiptAsync(ReceiptRequest receiptRequest);

        /// <summary>
        /// Returns only a count, whereas GetPendingMoneySends returns the pending movements
        /// themselves.
        /// </summary>
        Task<int> GetPendingMovementsAsync(string userId);
    }
}
