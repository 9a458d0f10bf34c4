/*
 * Stores Notification rows in the local SQLite database through the shared adapter connection,
 * using SQLiteNetExtensions so related child objects are loaded and saved with them. Every write
 * runs in its own transaction. The bulk save treats NotificationTime as the duplicate key and
 * skips any notification whose time is already stored.
 */
using PelreRio.Models;
using SQLite;
using SQLiteNetExtensions.Extensions;
using SQLiteNetExtensionsAsync.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelreRio.Repositories
{
    public class NotificationsRepository : BaseSQLiteRepository<Notification>, INotificationsRepository
    {
        #region Properties

        private readonly ISQLiteAdapter _adapter;

        #endregion

        #region Constructors

        public NotificationsRepository(ISQLiteAdapter adapter) : base(adapter)
        {
            _adapter = adapter;
        }

        #endregion

        #region Public functions

        public async Task<List<Notification>> GetAllNotificationsAsync()
        {
            var notifications = await _adapter.Connection.Table<Notification>().ToListAsync().ConfigureAwait(false);

            // Children are fetched one notification at a time, and the true flag makes each load
            // recurse into nested relations.
            foreach (var m in notifications)
            {
                await _adapter.Connection.GetChildrenAsync(m, true).ConfigureAwait(false);
            }

            return notifications;
        }

        public async Task<Notification> GetNotificationByIdAsync(long id)
        {
            // sqlite-net turns the Where into SQL, and an unknown id gives null.
            return (await _adapter.Connection.Table<Notification>().Where(n => n.Id == id).ToListAsync().ConfigureAwait(false)).FirstOrDefault();
        }

        public async Task<List<Notification>> PersistNotificationsAsync(IEnumerable<Notification> notifications)
        {
            await _adapter.Connection.RunInTransactionAsync(conn =>
            {
                // Reading inside the transaction keeps the duplicate check and the insert in one
                // unit.
                var notificationsAlreadySaved = conn.Query<Notification>("SELECT * FROM Notification");

                // The check runs only against stored rows. If 10:00 is already stored, an incoming
                // 10:00 notification is dropped, yet two new notifications that are both at 11:00
                // are both inserted.
                var notificationsToPersist =
                    notifications.Where(n => !notificationsAlreadySaved.Any(ns => ns.NotificationTime == n.NotificationTime));

                // The true flag inserts nested children recursively.
                if (notificationsToPersist != null)
                    conn.InsertAllWithChildren(notificationsToPersist, true);
            }).ConfigureAwait(false);

            // Returns a copy of the full input, with the skipped notifications included.
            return new List<Notification>(notifications);
        }

        public async Task<Notification> PersistNotificationAsync(Notification notification)
        {
            await _adapter.Connection.RunInTransactionAsync(conn =>
            {
                conn.Insert(notification);

            }).ConfigureAwait(false);

            return notification;
        }

        public async Task<Notification> UpdateNotificationAsync(Notification notification)
        {
            await _adapter.Connection.RunInTransactionAsync(conn =>
            {
                // Saves the notification's relationships along with the row.
                conn.UpdateWithChildren(notification);

            }).ConfigureAwait(false);

            return notification;
        }

        public async Task DeleteNotificationAsync(Notification notification)
        {
            await _adapter.Connection.RunInTransactionAsync(conn =>
            {
                conn.Delete(notification);

            }).ConfigureAwait(false);
        }

        public async Task DeleteAllNotificationsAsync()
        {
            await _adapter.Connection.RunInTransactionAsync(conn =>
            {
                // Empties the table with a raw DELETE statement inside the transaction.
                conn.Query<Notification>("DELETE FROM Notification");

            }).ConfigureAwait(false);
        }

        #endregion
    }
}
