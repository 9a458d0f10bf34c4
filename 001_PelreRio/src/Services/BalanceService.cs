/*
 * Wraps the IBalanceApi client so callers can read a user's balances and movement history and post
 * cash-in and cash-out requests, each through the base class's ExecuteRequest. Reads return the
 * Data of the wrapped response, while the two writes await the request and discard its result. No
 * state is kept between calls, and every method takes the user id explicitly.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PelreRio.ApiClient;
using PelreRio.ApiClient.ApisInterfaces;
using PelreRio.Models;

namespace PelreRio.Services
{
    public class BalanceService : PelreRioBaseService, IBalanceService
    {
        public BalanceService(IAppHttpClient httpClientSingleton, IApiExceptionManager apiExceptionManager) : base(httpClientSingleton, apiExceptionManager)
        {

        }

        public async Task<List<UserBalance>> GetBalanceAsync(string userId)
        {
            var data = await ExecuteRequest(() => { return GetRestServiceFor<IBalanceApi>().GetBalanceAsync(userId); }).ConfigureAwait(false);
            return data.Data;
        }

        /// <summary>
        /// Amount and currency id go to the API as given; nothing here checks sign or range, so a
        /// zero or negative amount is passed on unchanged.
        /// </summary>
        public async Task CashInAsync(string userId, decimal amount, int currencyId)
        {
            await ExecuteRequest(() => { return GetRestServiceFor<IBalanceApi>().CashInAsync(userId, amount, currencyId); }).ConfigureAwait(false);
        }

        /// <summary>
        /// Cash-outs take a CashOutRequest model instead of separate amount and currency arguments.
        /// </summary>
        public async Task CashOutAsync(string userId, CashOutRequest cashOutRequest)
        {
            await ExecuteRequest(() => { return GetRestServiceFor<IBalanceApi>().CashOutAsync(userId, cashOutRequest); }).ConfigureAwait(false);
        }

        /// <summary>
        /// Cash-ins and cash-outs come from separate endpoints, so a full history needs both calls;
        /// they share the UserMovements type.
        /// </summary>
        public async Task<List<UserMovements>> GetUserCashInsAsync(string userId)
        {
            var data = await ExecuteRequest(() => { return GetRestServiceFor<IBalanceApi>().GetUserCashInsAsync(userId); }).ConfigureAwait(false);
            return data.Data;
        }

        public async Task<List<UserMovements>> GetUserCashOutsAsync(string userId)
        {
            var data = await ExecuteRequest(() => { return GetRestServiceFor<IBalanceApi>().GetUserCashOutsAsync(userId); }).ConfigureAwait(false);
            return data.Data;
        }
    }
}
