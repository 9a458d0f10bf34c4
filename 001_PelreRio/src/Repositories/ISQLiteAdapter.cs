/*
 * Exposes a shared sqlite-net async connection and an asynchronous drop of the tables.
 */
using SQLite;
using System.Threading.Tasks;

namespace PelreRio.Repositories
{
    public interface ISQLiteAdapter
    {
        SQLiteAsyncConnection Connection { get; }

        Task DropTablesAsync();
    }
}
