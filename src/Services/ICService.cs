/*
 * Create-side service contract. Entities or AddRequest payloads can be added, with results
 * returned as entities or as mapped responses, and saving is a separate SaveChangesAsync call.
 */
using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.DTOs.Responses;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Services;

public interface ICService<TEntity, TEntityId> where TEntity : IEntity<TEntityId>
{
    Task AddAsync(TEntity t, CancellationToken cancellationToken = default);
    Task AddRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default);
    /// <summary>
    /// The response type V comes first and cannot be inferred, so callers must write AddAsync&lt;V,
    /// R&gt;(r) in full.
    /// </summary>
    Task<V> AddAsync<V, R>(R r, CancellationToken cancellationToken = default)
        where V : BaseResponse<TEntity, TEntityId>, new()
        where R : AddRequest<TEntity, TEntityId>;

    Task<V[]> AddRangeAsync<V, R>(IEnumerable<R> r, CancellationToken cancellationToken = default)
        where V : BaseResponse<TEntity, TEntityId>, new()
        where R : AddRequest<TEntity, TEntityId>;

    /// <summary>
    /// Has a single type parameter that is inferred from the argument and returns the created
    /// entity itself.
    /// </summary>
    Task<TEntity> AddAsync<TRequest>(TRequest r, CancellationToken cancellationToken = default)
        where TRequest : AddRequest<TEntity, TEntityId>;

    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
