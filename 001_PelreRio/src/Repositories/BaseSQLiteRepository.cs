/*
 * Gives each table type generic reads and writes through the SQLite-net async connection of the
 * shared ISQLiteAdapter. Queries start from Table<T> and take an optional filter and order. They
 * become SQL only when ToListAsync runs. Saves and deletes go by T's primary key.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace PelreRio.Repositories
{
    /// <summary>
    /// Generic reads and writes of one table on the shared connection.
    /// </summary>
    public abstract class BaseSQLiteRepository<T> : ISQLiteRepository<T> where T : class, new()
    {
        private readonly ISQLiteAdapter _sqliteAdapter;

        protected BaseSQLiteRepository(ISQLiteAdapter sqliteAdapter)
        {
            _sqliteAdapter = sqliteAdapter;
        }

        public Task<List<T>> GetallAsync(Expression<Func<T, bool>> wherePredicate = null, CancellationToken cancellationToken = default)
        {
            var query = _sqliteAdapter.Connection.Table<T>();
            // A null predicate returns the whole table.
            return (wherePredicate == null ? query : query.Where(wherePredicate)).ToListAsync();
        }

        public Task<List<T>> GetAllAsync<TOrderValue>(
            Expression<Func<T, bool>> wherePredicate = null,
            Expression<Func<T, TOrderValue>> orderBy = null,
            bool orderByAscending = true,
            CancellationToken cancellationToken = default)
        {
            var query = _sqliteAdapter.Connection.Table<T>();
            if (wherePredicate != null)
                query = query.Where(wherePredicate);
            if (orderBy != null)
                query = orderByAscending ? query.OrderBy(orderBy) : query.OrderByDescending(orderBy);
            return query.ToListAsync();
        }

        public Task<T> GetAsync(object id, CancellationToken cancellationToken = default)
            => _sqliteAdapter.Connection.FindAsync<T>(id);

        public Task SaveAllAsync(IEnumerable<T> entities)
            => _sqliteAdapter.Connection.RunInTransactionAsync(conn =>
            {
                foreach (var entity in entities)
                    conn.InsertOrReplace(entity);
            });

        /// <summary>
        /// InsertOrReplace overwrites any row that has the same primary key.
        /// </summary>
        public Task SaveAsync(T entity) => _sqliteAdapter.Connection.InsertOrReplaceAsync(entity);

        public Task DeleteAllAsync(IEnumerable<T> entities)
            => _sqliteAdapter.Connection.RunInTransactionAsync(conn =>
            {
                foreach (var entity in entities)
                    conn.Delete(entity);
            });

        public Task DeleteAsync(T entity) => _sqliteAdapter.Connection.DeleteAsync(entity);

        public Task DeleteAsync(object id) => _sqliteAdapter.Connection.DeleteAsync<T>(id);
    }
}
