using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.DTOs.Responses;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Services;

/// <summary>
/// Read and update service with request-based update overloads.
/// </summary>
public interface IRUService<TEntity, TEntityId>
    : IRService<TEntity, TEntityId>, IUService<TEntity, TEntityId>
    where TEntity : IEntity<TEntityId>
{
    /// <summary>
    /// Returns the updated entity mapped into a new TResponse, or null when no record has the id.
    /// </summary>
    Task<TResponse?> UpdateAsync<TResponse, TRequest>(TRequest r, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId>, new()
        where TRequest : UpdateRequest<TEntity, TEntityId>;

    Task<TResponse[]> UpdateRangeAsync<TResponse, TRequest>(IEnumerable<TRequest> r, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId>, new()
        where TRequest : UpdateRequest<TEntity, TEntityId>;

    Task<TEntity?> UpdateAsync<TRequest>(TRequest r, CancellationToken cancellationToken = default)
        where TRequest : UpdateRequest<TEntity, TEntityId>;

    Task<TEntity[]> UpdateRangeAsync<TRequest>(IEnumerable<TRequest> r, CancellationToken cancellationToken = default)
        where TRequest : UpdateRequest<TEntity, TEntityId>;
}
