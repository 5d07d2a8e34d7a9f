/*
 * Service contract for create, read and update without delete, so any IEntity qualifies. Updates
 * take either entities or UpdateRequest payloads, and the request forms return the updated entity
 * or a mapped response, singly or as an array. SaveChangesAsync is redeclared so one member
 * answers calls through this interface.
 */
using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.DTOs.Responses;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Services;

public interface ICRUService<TEntity, TEntityId>
    : ICService<TEntity, TEntityId>, IRService<TEntity, TEntityId>, IUService<TEntity, TEntityId>
    where TEntity : IEntity<TEntityId>
{
    Task UpdateAsync(TEntity t, CancellationToken cancellationToken = default);
    Task UpdateRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default);

    Task<TEntity> UpdateAsync<TRequest>(TRequest r, CancellationToken cancellationToken = default)
        where TRequest : UpdateRequest<TEntity, TEntityId>;

    /// <summary>
    /// TResponse is used only in the return type, so callers must supply both type arguments
    /// explicitly.
    /// </summary>
    Task<TResponse> UpdateAsync<TResponse, TRequest>(TRequest r, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId>, new()
        where TRequest : UpdateRequest<TEntity, TEntityId>;

    Task<TEntity[]> UpdateRangeAsync<TRequest>(IEnumerable<TRequest> r, CancellationToken cancellationToken = default)
        where TRequest : UpdateRequest<TEntity, TEntityId>;

    /// <summary>
    /// The new() constraint on TResponse lets an implementation create one response per updated
    /// entity.
    /// </summary>
    Task<TResponse[]> UpdateRangeAsync<TResponse, TRequest>(IEnumerable<TRequest> r, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId>, new()
        where TRequest : UpdateRequest<TEntity, TEntityId>;

    /// <summary>
    /// Hides the SaveChangesAsync inherited from the combined service interfaces.
    /// </summary>
    new Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
