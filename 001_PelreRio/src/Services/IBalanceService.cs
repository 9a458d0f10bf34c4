/*
 * Reads a user's balances as a list, cashes in with a decimal amount and an integer currency id,
 * cashes out with a request object, and lists past cash-ins and cash-outs as UserMovements.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelreRio.Services
{
    public interface IBalanceService
    {
        Task<System.Collections.Generic.List<PelreRio.Models.UserBalance>> GetBalanceAsync(string userId);

        Task CashInAsync(string userId, decimal amount, int currencyId);

        Task CashOutAsync(string userId, PelreRio.Models.CashOutRequest cashOutRequest);

        Task<List<PelreRio.Models.UserMovements>> GetUserCashInsAsync(string userId);

        Task<List<PelreRio.Models.UserMovements>> GetUserCashOutsAsync(string userId);
    }
}
