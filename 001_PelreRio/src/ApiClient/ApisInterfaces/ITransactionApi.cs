/*
 * Refit interface for the transactions service. It covers listing movements, sending and
 * requesting money, recharging through payment methods, Nuvei payment links and posts, pending
 * transfers, currency conversion and receipts. Most calls return a NewApiResponse wrapper, but
 * receipt generation returns the raw HttpContent instead.
 */
using PelreRio.Models;
using PelreRio.Models.Transactions;
using Refit;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace PelreRio.ApiClient.ApisInterfaces
{
    public interface ITransactionApi
    {
        [Get("/transactions/v1/transaction-new?userId={userId}&allMovements={allMovements}&count={count}")]
        Task<NewApiResponse<List<MovementResponse>>> GetTransactionsAsync(string userId, bool allMovements, int count);

        /// <summary>
        /// AskMoneyAsync and SendMoneyAsync share SendMoneyRequest and SendMoneyResponse and differ
        /// only in their endpoint.
        /// </summary>
        [Post("/transactions/v1/request-money?userId={userId}")]
        Task<NewApiResponse<SendMoneyResponse>> AskMoneyAsync(string userId, [Body(BodySerializationMethod.Serialized)] SendMoneyRequest askMoneyRequest);

        [Post("/transactions/v1/transaction?userId={userId}")]
        Task<NewApiResponse<SendMoneyResponse>> SendMoneyAsync(string userId, [Body(BodySerializationMethod.Serialized)] SendMoneyRequest sendMoneyRequest);

        /// <summary>
        /// amount has no placeholder in the route, so Refit sends it as a query parameter alongside
        /// the serialized payment body.
        /// </summary>
        [Post("/transactions/v1/macro/payment")]
        Task<NewApiResponse<bool>> RechargeCardAsync(string amount, [Body(BodySerializationMethod.Serialized)] PaymentRequest paymentRequest);

        [Get("/transactions/v1/macro/payment-methods")]
        Task<NewApiResponse<List<PaymentMethodDto>>> GetPaymentMethodsAsync();

        [Get("/transactions/v1/macro/client-ip-address")]
        Task<NewApiResponse<string>> GetIpClientAddressAsync();

        /// <summary>
        /// Both email and amount are strings placed straight into the query, and amount is not
        /// formatted on the way.
        /// </summary>
        [Get("/transactions/v1/nuvei/get-link?email={email}&amount={amount}")]
        Task<NewApiResponse<string>> GetNuveiLinkAsync(string email, string amount);

        [Post("/transactions/v1/nuvei/post-payment")]
        Task<NewApiResponse<bool>> PostNuveiPaymentAsync(NuveiDto nuveiObject);

        [Get("/transactions/v1/pending-money-sends?userId={userId}")]
        Task<NewApiResponse<List<MovementResponse>>> GetPendingMoneySends(string userId);

        [Put("/transactions/v1/accept-money-receipt")]
        Task<NewApiResponse<bool>> UpdatePendingTransaction(AcceptSendMoneyRequest operationObject);

        [Post("/transactions/v1/conversion-new")]
        Task<NewApiResponse<bool>> ChangeCurrency(Conversion conversionData);

        /// <summary>
        /// This returns HttpContent rather than a wrapped result, so the caller reads the receipt
        /// body itself, for example as a stream or as bytes.
        /// </summary>
        [Post("/transactions/v1/generate-receipt")]
        Task<HttpContent> GenerateTransactionReceiptAsync([Body(BodySerializationMethod.Serialized)] ReceiptRequest receiptRequest);

        [Get("/transactions/v1/quantity-pending-movements?userId={userId}")]
        Task<NewApiResponse<int>> GetPendingMovementsAsync(string userId);
    }
}
