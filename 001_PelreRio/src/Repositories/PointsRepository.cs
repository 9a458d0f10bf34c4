/*
 * Keeps Points records in the local SQLite database through the shared adapter connection, with
 * SQLiteNetExtensions handling their child relations. A read loads every row together with its
 * children and returns the first one, or null for an empty table. Writes run in a transaction and
 * hand back the same object they were given.
 */
using PelreRio.Models;
using SQLite;
using SQLiteNetExtensions.Extensions;
using SQLiteNetExtensionsAsync.Extensions;
using System.Linq;
using System.Threading.Tasks;

namespace PelreRio.Repositories
{
    public class PointsRepository : BaseSQLiteRepository<Points>, IPointsRepository
    {
        #region Properties

        private readonly ISQLiteAdapter _adapter;

        #endregion

        #region Constructors

        public PointsRepository(ISQLiteAdapter adapter) : base(adapter)
        {
            _adapter = adapter;
        }

        #endregion

        #region Public functions

        public async Task<Points> GetPointsAsync()
        {
            var allPoints = await _adapter.Connection.Table<Points>().ToListAsync().ConfigureAwait(false);

            foreach (var m in allPoints)
            {
                // Children are loaded recursively for every row, even though only the first row is
                // returned.
                await _adapter.Connection.GetChildrenAsync(m, true).ConfigureAwait(false);
            }

            return allPoints.FirstOrDefault();
        }

        public async Task<Points> PersistPointsAsync(Points points)
        {
            await _adapter.Connection.RunInTransactionAsync(conn =>
            {
                // Recursion is turned off here, unlike the bulk insert of notifications.
                conn.InsertWithChildren(points, false);

            }).ConfigureAwait(false);

            return points;
        }

        public async Task<Points> UpdatePointsAsync(Points points)
        {
            await _adapter.Connection.RunInTransactionAsync(conn =>
            {
                conn.UpdateWithChildren(points);

            }).ConfigureAwait(false);

            return points;
        }

        public async Task DeleteAllNotificationsAsync()
        {
            await _adapter.Connection.RunInTransactionAsync(conn =>
            {
                // Empties the Points table with a raw DELETE statement.
                conn.Query<Points>("DELETE FROM Points");

            }).ConfigureAwait(false);
        }

        #endregion
    }
}
