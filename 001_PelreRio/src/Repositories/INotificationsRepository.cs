/*
 * Extends the generic SQLite repository for Notification with listing, lookup by a long id, single
 * and bulk persist, update, single delete and delete-all. The persist and update calls return
 * Notification values, and the bulk persist returns a list.
 */
using PelreRio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelreRio.Repositories
{
    public interface INotificationsRepository : ISQLiteRepository<Notification>
    {
        Task<List<Notification>> GetAllNotificationsAsync();

        Task<Notification> GetNotificationByIdAsync(long id);

        Task<List<Notification>> PersistNotificationsAsync(IEnumerable<Notification> notifications);

        Task<Notification> PersistNotificationAsync(Notification notification);

        Task<Notification> UpdateNotificationAsync(Notification notification);

        Task DeleteNotificationAsync(Notification notification);

        Task DeleteAllNotificationsAsync();
    }
}
