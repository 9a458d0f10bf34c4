/*
 * Extends the generic SQLite repository for DollarQuote with get, persist and update calls, each
 * returning a DollarQuote.
 */
using PelreRio.Models;
using System.Threading.Tasks;

namespace PelreRio.Repositories
{
    public interface IDollarQuoteRepository : ISQLiteRepository<DollarQuote>
    {
        Task<DollarQuote> GetDollarQuoteAsync();

        Task<DollarQuote> PersistDollarQuoteAsync(DollarQuote dollarQuote);

        Task<DollarQuote> UpdateDollarQuoteAsync(DollarQuote dollarQuote);
    }
}
