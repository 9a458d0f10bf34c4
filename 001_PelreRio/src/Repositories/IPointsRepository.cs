/*
 * Extends the generic SQLite repository for Points with get, persist and update, plus a delete-all
 * method named DeleteAllNotificationsAsync.
 */
using PelreRio.Models;
using System.Threading.Tasks;

namespace PelreRio.Repositories
{
    public interface IPointsRepository : ISQLiteRepository<Points>
    {
        Task<Points> GetPointsAsync();

        Task<Points> PersistPointsAsync(Points points);

        Task<Points> UpdatePointsAsync(Points points);

        Task DeleteAllNotificationsAsync();
    }
}
