using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Services;

/// <summary>
/// Read, update and delete service for deletable entities, with request-based delete and remove.
/// </summary>
public interface IRUDService<TEntity, TEntityId>
    : IRUService<TEntity, TEntityId>, IDService<TEntity, TEntityId>
    where TEntity : IDeletableEntity<TEntityId>
{
    Task DeleteAsync<TRequest>(TRequest t, CancellationToken cancellationToken = default)
        where TRequest : DeleteRequest<TEntity, TEntityId>;

    Task DeleteRangeAsync<TRequest>(IEnumerable<TRequest> ts, CancellationToken cancellationToken = default)
        where TRequest : DeleteRequest<TEntity, TEntityId>;

    Task RemoveAsync<TRequest>(TRequest t, CancellationToken cancellationToken = default)
        where TRequest : DeleteRequest<TEntity, TEntityId>;

    Task RemoveRangeAsync<TRequest>(IEnumerable<TRequest> ts, CancellationToken cancellationToken = default)
        where TRequest : DeleteRequest<TEntity, TEntityId>;

    /// <summary>
    /// Hides the inherited SaveChangesAsync declarations so that calls are not ambiguous.
    /// </summary>
    new Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
