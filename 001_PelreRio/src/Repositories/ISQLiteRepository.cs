/*
 * Generic async data access over sqlite-net entities; the class and new() constraints let the
 * library create rows of T. The two list queries differ in the case of their names: GetallAsync
 * only filters, while GetAllAsync also orders by a key selector, ascending by default. Saves and
 * deletes take one entity or a sequence of them, and a delete also works by id.
 */
using System;
using System.Threading.Tasks;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Threading;

namespace PelreRio.Repositories
{
    public interface ISQLiteRepository<T> where T : class, new()
    {
        Task<List<T>> GetallAsync(Expression<Func<T, bool>> wherePredicate = null, CancellationToken cancellationToken = default);

        Task<List<T>> GetAllAsync<TOrderValue>(
            Expression<Func<T, bool>> wherePredicate = null,
            Expression<Func<T, TOrderValue>> orderBy = null,
            bool orderByAscending = true,
            CancellationToken cancellationToken = default);

        Task<T> GetAsync(object id, CancellationToken cancellationToken = default);

        Task SaveAllAsync(IEnumerable<T> entities);

        Task SaveAsync(T entity);

        Task DeleteAllAsync(IEnumerable<T> entities);

        Task DeleteAsync(T entity);

        Task DeleteAsync(object id);
    }
}
