using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Melrinix.X.Common.Core.Repositories
{
    /// <summary>
    /// Read-Only Repository
    /// </summary>
    public interface IRRepository<TEntity, TEntityId, TQuery>
        where TEntity : IEntity<TEntityId>
        where TQuery : GetQuery<TEntity, TEntityId>
    {
        /// <summary>
        /// Takes all filter, paging and sort settings as one query object instead of separate
        /// arguments. TQuery must derive from GetQuery for the same entity and key types, so a
        /// query built for another entity cannot be passed.
        /// </summary>
        IEnumerable<TEntity> Get(TQuery query);
        Task<IEnumerable<TEntity>> GetAsync(TQuery query);

        /// <summary>
        /// Looks up one entity by its key. The return type is TEntity with no Task or collection,
        /// so callers get a single record and must handle whatever an implementation returns when
        /// the key matches nothing.
        /// </summary>
        TEntity Find(TEntityId id);

        /// <summary>
        /// Same name as the key lookup, but this overload takes a condition. Overload resolution
        /// picks it whenever the argument is a lambda over TEntity.
        /// </summary>
        TEntity Find(Expression<Func<TEntity, bool>> predicate);

        /// <summary>
        /// Returns the first match of the condition. No orderBy is accepted, so when several
        /// records match, which one counts as first depends on the store.
        /// </summary>
        TEntity FirstOrDefault(Expression<Func<TEntity, bool>> predicate);

        /// <summary>
        /// Projects only the selected fields of one record that matches the predicate. Example: a
        /// selector returning a name string gives V as string, so the whole entity is not returned.
        /// </summary>
        V GetFields<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate);

        // get all
        IEnumerable<TEntity> Get(int offset, int limit = 25);

        // get all filtered
        IEnumerable<TEntity> GetFiltered(Expression<Func<TEntity, bool>> predicate, int offset, int limit = 25);

        // get all ordered ascendingly
        IEnumerable<TEntity> GetOrdered(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25);

        // get all ordered descendingly
        IEnumerable<TEntity> GetOrderedDescendingly(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25);

        // get all filtered and ordered ascendingly
        IEnumerable<TEntity> GetFilteredAndOrdered(
            Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all filtered and ordered descendingly
        IEnumerable<TEntity> GetFilteredAndOrderedDescendingly(
            Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all fields
        IEnumerable<V> GetFields<V>(
            Expression<Func<TEntity, V>> selector
            , int offset, int limit = 25
            );

        // get all filtered fields
        IEnumerable<V> GetFieldsFiltered<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, bool>> predicate
            , int offset, int limit = 25
            );

        // get all ordered ascendingly fields
        IEnumerable<V> GetFieldsOrdered<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all ordered descendingly fields
        IEnumerable<V> GetFieldsOrderedDescendingly<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all filtered and ordered ascendingly fields
        IEnumerable<V> GetFieldsFilteredAndOrdered<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all filtered and ordered descendingly fields
        IEnumerable<V> GetFieldsFilteredAndOrderedDescendingly<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        /// <summary>
        /// Reports only whether any record matches, so callers that need just a yes or no can skip
        /// loading records. The paged methods below share offset and limit with a default page size
        /// of 25, e.g. offset 50 and limit 25 gives the third page.
        /// </summary>
        bool Exists(Expression<Func<TEntity, bool>> predicate);

        /// <summary>
        /// Counts the matching records, independent of any offset or limit. The count is an int, so
        /// it caps at int.MaxValue.
        /// </summary>
        int Count(Expression<Func<TEntity, bool>> predicate);

        /// <summary>
        /// The Async members mirror the synchronous ones with the same arguments. Each returns a
        /// Task wrapping the same result type.
        /// </summary>
        Task<TEntity> FindAsync(TEntityId id);
        Task<TEntity> FindAsync(Expression<Func<TEntity, bool>> predicate);
        Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate);
        Task<V> GetFieldsAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate);
        // get all
        Task<IEnumerable<TEntity>> GetAsync(int offset, int limit = 25);
        // get all filtered
        Task<IEnumerable<TEntity>> GetFilteredAsync(Expression<Func<TEntity, bool>> predicate, int offset, int limit = 25);
        // get all ordered ascendingly
        Task<IEnumerable<TEntity>> GetOrderedAsync(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25);
        // get all ordered descendingly
        Task<IEnumerable<TEntity>> GetOrderedDescendinglyAsync(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25);
        // get all filtered and ordered ascendingly
        Task<IEnumerable<TEntity>> GetFilteredAndOrderedAsync(
            Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );
        // get all filtered and ordered descendingly
        Task<IEnumerable<TEntity>> GetFilteredAndOrderedDescendinglyAsync(
            Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all fields
        Task<IEnumerable<V>> GetFieldsAsync<V>(
            Expression<Func<TEntity, V>> selector
            , int offset, int limit = 25
            );

        // get all filtered fields
        Task<IEnumerable<V>> GetFieldsFilteredAsync<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, bool>> predicate
            , int offset, int limit = 25
            );

        // get all ordered ascendingly fields
        Task<IEnumerable<V>> GetFieldsOrderedAsync<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all ordered descendingly fields
        Task<IEnumerable<V>> GetFieldsOrderedDescendinglyAsync<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all filtered and ordered ascendingly fields
        Task<IEnumerable<V>> GetFieldsFilteredAndOrderedAsync<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all filtered and ordered descendingly fields
        Task<IEnumerable<V>> GetFieldsFilteredAndOrderedDescendinglyAsync<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        /// <summary>
        /// Asynchronous form of Exists, with the same predicate rules.
        /// </summary>
        Task<bool> ExistsAsync(Expression<Func<TEntity, bool>> predicate);

        /// <summary>
        /// Asynchronous form of Count. The same int range applies.
        /// </summary>
        Task<int> CountAsync(Expression<Func<TEntity, bool>> predicate);
    }

    /// <summary>
    /// Read-only repository of the current version: every read takes a cancellation token, lists
    /// come back as arrays, and query objects are GetQuery instances for the same entity.
    /// </summary>
    public interface IRRepository<TEntity, TEntityId>
        where TEntity : IEntity<TEntityId>
    {
        Task<TEntity> FindAsync(TEntityId id, CancellationToken cancellationToken = default);
        Task<TEntity?> FindAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default);
        Task<TEntity?> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default);
        Task<V?> GetFieldsAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default);

        Task<TEntity[]> GetAsync(int offset, int limit = 25, CancellationToken cancellationToken = default);
        Task<TEntity[]> GetFilteredAsync(Expression<Func<TEntity, bool>> predicate, int offset, int limit = 25, CancellationToken cancellationToken = default);
        Task<TEntity[]> GetOrderedAsync(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);
        Task<TEntity[]> GetOrderedDescendinglyAsync(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);
        Task<TEntity[]> GetFilteredAndOrderedAsync(Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);
        Task<TEntity[]> GetFilteredAndOrderedDescendinglyAsync(Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);

        Task<V[]> GetFieldsAsync<V>(Expression<Func<TEntity, V>> selector, int offset, int limit = 25, CancellationToken cancellationToken = default);
        Task<V[]> GetFieldsFilteredAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, int offset, int limit = 25, CancellationToken cancellationToken = default);
        Task<V[]> GetFieldsOrderedAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);
        Task<V[]> GetFieldsOrderedDescendinglyAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);
        Task<V[]> GetFieldsFilteredAndOrderedAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);
        Task<V[]> GetFieldsFilteredAndOrderedDescendinglyAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);

        Task<bool> ExistsAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default);
        Task<int> CountAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default);

        /// <summary>
        /// The query filters, sorts and pages the records.
        /// </summary>
        Task<TEntity[]> GetAsync(GetQuery<TEntity, TEntityId> query, CancellationToken cancellationToken = default);

        /// <summary>
        /// Counts the records the query's filter keeps, without its paging.
        /// </summary>
        Task<int> CountAsync(GetQuery<TEntity, TEntityId> query, CancellationToken cancellationToken = default);

        Task<V[]> GetFieldsAsync<V>(Expression<Func<TEntity, V>> selector, GetQuery<TEntity, TEntityId> query, CancellationToken cancellationToken = default);
    }
}
