/*
 * Exposes the ITransactionApi REST interface as async methods for movements, sending and asking
 * for money, card recharges, payments, currency changes and receipts. Most methods get a client
 * from GetRestServiceFor<ITransactionApi>() and pass the API call as a lambda to the inherited
 * ExecuteRequest. They then return the Data of the result. GenerateTransactionReceiptAsync handles
 * its result differently: it treats the result as HTTP content and takes a file name from the
 * Content-Disposition header. It stores the body under the Xamarin.Essentials
 * FileSystem.AppDataDirectory and returns that local path.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using PelreRio.ApiClient;
using PelreRio.ApiClient.ApisInterfaces;
using PelreRio.Models;
using PelreRio.Models.Transactions;
using Xamarin.Essentials;

namespace PelreRio.Services
{
    public class TransactionService : PelreRioBaseService, ITransactionService
    {
        public TransactionService(IAppHttpClient httpClientSingleton, IApiExceptionManager apiExceptionManager) : base(httpClientSingleton, apiExceptionManager)
        {

        }

        /// <summary>
        /// userId, allMovements and count are forwarded unchanged, and the returned list is
        /// whatever Data holds; nothing is filtered here.
        /// </summary>
        public async Task<List<MovementResponse>> GetTransactionsAsync(string userId, bool allMovements, int count)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<ITransactionApi>().GetTransactionsAsync(userId, allMovements, count)).ConfigureAwait(false);

            return res.Data;
        }

        /// <summary>
        /// Takes the same SendMoneyRequest type as SendMoneyAsync; only the API endpoint it calls
        /// differs.
        /// </summary>
        public async Task<SendMoneyResponse> AskMoneyAsync(string userId, SendMoneyRequest askMoneyRequest)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<ITransactionApi>().AskMoneyAsync(userId, askMoneyRequest)).ConfigureAwait(false);

            return res.Data;
        }

        public async Task<SendMoneyResponse> SendMoneyAsync(string userId, SendMoneyRequest sendMoneyRequest)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<ITransactionApi>().SendMoneyAsync(userId, sendMoneyRequest)).ConfigureAwait(false);

            return res.Data;
        }

        /// <summary>
        /// amount stays a string and is passed along unparsed, together with the payment request.
        /// </summary>
        public async Task<bool> RechargeCardAsync(string amount, PaymentRequest paymentRequest)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<ITransactionApi>().RechargeCardAsync(amount, paymentRequest)).ConfigureAwait(false);

            return res.Data;
        }

        public async Task<List<PaymentMethodDto>> GetPaymentMethodsAsync()
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<ITransactionApi>().GetPaymentMethodsAsync()).ConfigureAwait(false);

            return res.Data;
        }

        public async Task<string> GetIpClientAddressAsync()
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<ITransactionApi>().GetIpClientAddressAsync()).ConfigureAwait(false);

            return res.Data;
        }

        public async Task<string> GetNuveiLinkAsync(string email, string amount)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<ITransactionApi>().GetNuveiLinkAsync(email, amount)).ConfigureAwait(false);

            return res.Data;
        }

        public async Task<bool> PostNuveiPaymentAsync(Models.Transactions.NuveiDto nuveiObject)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<ITransactionApi>().PostNuveiPaymentAsync(nuveiObject)).ConfigureAwait(false);

            return res.Data;
        }

        public async Task<List<MovementResponse>> GetPendingMoneySends(string userId)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<ITransactionApi>().GetPendingMoneySends(userId)).ConfigureAwait(false);

            return res.Data;
        }

        public async Task<bool> UpdatePendingTransaction(AcceptSendMoneyRequest operationObject)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<ITransactionApi>().UpdatePendingTransaction(operationObject)).ConfigureAwait(false);

            return res.Data;
        }

        public async Task<bool> ChangeCurrency(Conversion conversionData)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<ITransactionApi>().ChangeCurrency(conversionData)).ConfigureAwait(false);

            return res.Data;
        }

        /// <summary>
        /// Unlike the other methods, this result is read as HTTP content rather than through Data.
        /// The file name comes from the response headers and the body is cached on disk. A later
        /// request whose response carries the same file name gets the existing path back without
        /// its body being read.
        /// </summary>
        public async Task<string> GenerateTransactionReceiptAsync(ReceiptRequest receiptRequest)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<ITransactionApi>().GenerateTransactionReceiptAsync(receiptRequest)).ConfigureAwait(false);

            // A null result yields null instead of a file path.
            if (res != null)
            {
               
                // Quotes around the header's file name are removed and Path.GetFileName drops any
                // directory part, so only a bare name is joined to AppDataDirectory. For example,
                // "receipt.pdf" with quotes becomes receipt.pdf.
                var filename = Path.GetFileName(res.Headers.ContentDisposition.FileName.Replace("\"", ""));
                string filePath = Path.Combine(FileSystem.AppDataDirectory, filename);
                // An existing file with the same name is reused as is; its content is not compared
                // with the new response.
                if (File.Exists(filePath))
                {
                    return filePath;
                }

                // The body is read only when no file with that name exists yet; WriteAllBytes
                // creates the file, or replaces one if it appeared in the meantime.
                byte[] Bytes = await res.ReadAsByteArrayAsync();
                File.WriteAllBytes(filePath, Bytes);
                return filePath;
            }
            return null;
        }



        /// <summary>
        /// Returns the int held in the response's Data as received.
        /// </summary>
        public async Task<int> GetPendingMovementsAsync(string userId)
        {

            var res = await ExecuteRequest(
                () => GetRestServiceFor<ITransactionApi>().GetPendingMovementsAsync(userId)).ConfigureAwait(false);

            return res.Data;

        }

    }
}
