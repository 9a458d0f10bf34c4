/*
 * Owns the one SQLite connection that the repositories share. It opens a database file in the
 * documents folder that holds the Notification, Points and DollarQuote tables, and it can drop and
 * rebuild those tables.
 */
using PelreRio.Extensions;
using PelreRio.Models;
using SQLite;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PelreRio.Repositories
{
    public class SQLiteAdapter : ISQLiteAdapter
    {
        #region Constants

        private const string DATABASE_NAME = "pelrerio.sqlite";

        #endregion

        #region Constructors

        public SQLiteAdapter()
        {
            // This call is not awaited. OpenConnectionAsync assigns Connection before its first
            // await, so Connection is set once the constructor returns, but table creation may
            // still be running.
            OpenConnectionAsync().RunInSandbox();
        }

        #endregion

        #region Properties

        public SQLiteAsyncConnection Connection { get; private set; }

        #endregion

        #region Public functions

        public async Task DropTablesAsync()
        {
            // The three drops run concurrently, and then the tables are created again, empty.
            await Task.WhenAll(new Task<int>[]
            {
                Connection.DropTableAsync<Notification>(),
                Connection.DropTableAsync<Points>(),
                Connection.DropTableAsync<DollarQuote>()
            }).ConfigureAwait(false);

            await InitializeAsync().ConfigureAwait(false);

        }

        #endregion

        #region Private functions

        private async Task InitializeAsync()
        {
            // Creating the tables leaves any existing tables and rows in place, and AutoIncPK
            // makes the primary keys autoincrement.
            await Connection.CreateTablesAsync<Notification, Points, DollarQuote>(CreateFlags.AutoIncPK).ConfigureAwait(false);
        }

        private async Task OpenConnectionAsync()
        {
            // FullMutex serializes use of the connection across threads.
            var flags = SQLiteOpenFlags.ReadWrite |
                        SQLiteOpenFlags.Create |
                        SQLiteOpenFlags.FullMutex |
                        SQLiteOpenFlags.SharedCache;

            // Passing false stores DateTime values as text rather than as ticks.
            Connection = new SQLiteAsyncConnection(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), DATABASE_NAME),
                flags,
                false);

            await InitializeAsync().ConfigureAwait(false);
        }

        #endregion
    }
}
