/*
 * Declares the read side of the services. It covers lookups of one entity by id or by predicate,
 * and paged lists that can be filtered, ordered ascending or descending, and projected through a
 * selector into values of V. It also covers Exists and Count, and overloads that either map
 * entities into BaseResponse subclasses or select them with a GetQuery. Every paged method takes
 * an offset and a limit that defaults to 25, and every method takes an optional cancellation
 * token.
 */
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.DTOs.Responses;
using Melrinix.X.Common.Core.Entities;
using System.Linq.Expressions;

namespace Melrinix.X.Common.Core.Services;

/// <summary>
/// Read service: entity reads, projections, Exists and Count, and response-building reads.
/// </summary>
public interface IRService<TEntity, TEntityId> where TEntity : IEntity<TEntityId>
{
    /// <summary>
    /// Returns a non-nullable entity for a key, unlike the predicate overloads below, whose result
    /// type admits null when nothing matches.
    /// </summary>
    Task<TEntity> FindAsync(TEntityId id, CancellationToken cancellationToken = default);
    Task<TEntity?> FindAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default);
    Task<TEntity?> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default);
    /// <summary>
    /// Projects the first matching entity through the selector, so only the chosen fields come
    /// back; the nullable V leaves room for no match.
    /// </summary>
    Task<V?> GetFieldsAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default);

    /// <summary>
    /// Paged read: offset is how many entities to skip and limit is the most to return, 25 when
    /// left out; every other paged read takes the same pair.
    /// </summary>
    Task<TEntity[]> GetAsync(int offset, int limit = 25, CancellationToken cancellationToken = default);
    Task<V[]> GetFieldsAsync<V>(Expression<Func<TEntity, V>> selector, int offset, int limit = 25, CancellationToken cancellationToken = default);
    Task<TEntity[]> GetFilteredAsync(Expression<Func<TEntity, bool>> predicate, int offset, int limit = 25, CancellationToken cancellationToken = default);
    /// <summary>
    /// orderBy returns object, so a value-type key such as an int Id or a decimal price is boxed;
    /// the descending twin differs only in direction.
    /// </summary>
    Task<TEntity[]> GetFilteredAndOrderedAsync(Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);
    Task<TEntity[]> GetFilteredAndOrderedDescendinglyAsync(Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);
    Task<TEntity[]> GetOrderedAsync(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);
    Task<TEntity[]> GetOrderedDescendinglyAsync(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);
    /// <summary>
    /// The Fields variants return values of V built by the selector instead of whole entities,
    /// combined here with a predicate and an ordering.
    /// </summary>
    Task<V[]> GetFieldsFilteredAndOrderedAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);
    Task<V[]> GetFieldsFilteredAndOrderedDescendinglyAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);
    Task<V[]> GetFieldsFilteredAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, int offset, int limit = 25, CancellationToken cancellationToken = default);
    Task<V[]> GetFieldsOrderedAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);
    Task<V[]> GetFieldsOrderedDescendinglyAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default);

    Task<bool> ExistsAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default);
    Task<int> CountAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default);

    /// <summary>
    /// Reads the entities the query selects, each mapped into a new V.
    /// </summary>
    Task<V[]> GetAsync<V, TQuery>(TQuery query, CancellationToken cancellationToken = default)
        where V : BaseResponse<TEntity, TEntityId>, new()
        where TQuery : GetQuery<TEntity, TEntityId>;

    /// <summary>
    /// The new() constraint lets the service create the response object itself; the nullable result
    /// leaves room for an id with no record.
    /// </summary>
    Task<TResponse?> FindAsync<TResponse>(TEntityId id, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId>, new();

    Task<TResponse?> FindAsync<TResponse>(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId>, new();

    Task<TResponse?> FirstOrDefaultAsync<TResponse>(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId>, new();

    Task<int> CountAsync<TQuery>(TQuery query, CancellationToken cancellationToken = default)
        where TQuery : GetQuery<TEntity, TEntityId>;

    /// <summary>
    /// Applies the selector to the entities the query selects, giving a projection under a GetQuery
    /// without building responses.
    /// </summary>
    Task<V[]> GetFieldsAsync<V, TQuery>(Expression<Func<TEntity, V>> selector, TQuery query, CancellationToken cancellationToken = default)
        where TQuery : GetQuery<TEntity, TEntityId>;
}
