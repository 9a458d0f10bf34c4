/*
 * Reads and writes the DollarQuote row kept in the local SQLite database through the shared
 * adapter connection. A read loads the whole table and returns its first row. Inserts and updates
 * each run in their own transaction and return the same object they were given.
 */
using PelreRio.Models;
using SQLite;
using System.Linq;
using System.Threading.Tasks;

namespace PelreRio.Repositories
{
    public class DollarQuoteRepository : BaseSQLiteRepository<DollarQuote>, IDollarQuoteRepository
    {
        #region Properties

        private readonly ISQLiteAdapter _adapter;

        #endregion

        #region Constructors

        public DollarQuoteRepository(ISQLiteAdapter adapter) : base(adapter)
        {
            _adapter = adapter;
        }

        #endregion

        #region Public functions

        public async Task<DollarQuote> GetDollarQuoteAsync()
        {
            // Loads every row, so with an empty table the FirstOrDefault below yields null.
            var dollarQuote = await _adapter.Connection.Table<PelreRio.Models.DollarQuote>().ToListAsync().ConfigureAwait(false);
            return dollarQuote.FirstOrDefault();
        }

        public async Task<DollarQuote> PersistDollarQuoteAsync(DollarQuote dollarQuote)
        {
            await _adapter.Connection.RunInTransactionAsync(conn =>
            {
                conn.Insert(dollarQuote);

            }).ConfigureAwait(false);

            return dollarQuote;
        }

        public async Task<DollarQuote> UpdateDollarQuoteAsync(DollarQuote dollarQuote)
        {
            await _adapter.Connection.RunInTransactionAsync(conn =>
            {
                // sqlite-net matches the row to update by its primary key.
                conn.Update(dollarQuote);

            }).ConfigureAwait(false);

            return dollarQuote;
        }

        #endregion
    }
}
