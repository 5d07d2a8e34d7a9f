/*
 * Service contract for create, read, update and delete on deletable entities. Each operation comes
 * in an entity form and a request form: update requests can return the entity or a mapped
 * response, and delete requests return nothing. The Delete, Remove and SaveChangesAsync members
 * repeat inherited signatures, so through this interface they resolve to these declarations.
 */
using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.DTOs.Responses;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Services;

public interface ICRUDService<TEntity, TEntityId> : ICService<TEntity, TEntityId>, IRService<TEntity, TEntityId>, IUService<TEntity, TEntityId>, IDService<TEntity, TEntityId>
    where TEntity : IDeletableEntity<TEntityId>
{
    Task UpdateAsync(TEntity t, CancellationToken cancellationToken = default);
    Task UpdateRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default);

    Task<TEntity> UpdateAsync<TRequest>(TRequest r, CancellationToken cancellationToken = default)
        where TRequest : UpdateRequest<TEntity, TEntityId>;

    /// <summary>
    /// TResponse appears only in the return type, so it cannot be inferred and callers must write
    /// both type arguments, e.g. UpdateAsync&lt;MyResponse, MyRequest&gt;(r). The new() constraint
    /// lets an implementation build responses, for instance through BaseResponse.Get.
    /// </summary>
    Task<TResponse> UpdateAsync<TResponse, TRequest>(TRequest r, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId>, new()
        where TRequest : UpdateRequest<TEntity, TEntityId>;

    Task<TEntity[]> UpdateRangeAsync<TRequest>(IEnumerable<TRequest> r, CancellationToken cancellationToken = default)
        where TRequest : UpdateRequest<TEntity, TEntityId>;

    /// <summary>
    /// Batch form of the mapped update, returning an array of responses.
    /// </summary>
    Task<TResponse[]> UpdateRangeAsync<TResponse, TRequest>(IEnumerable<TRequest> r, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId>, new()
        where TRequest : UpdateRequest<TEntity, TEntityId>;

    /// <summary>
    /// These four match IDService's signatures, so through this interface they hide the inherited
    /// declarations.
    /// </summary>
    Task DeleteAsync(TEntity t, CancellationToken cancellationToken = default);
    Task DeleteRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default);
    Task RemoveAsync(TEntity t, CancellationToken cancellationToken = default);
    Task RemoveRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike the update overloads, deletes driven by a request yield neither an entity nor a
    /// response.
    /// </summary>
    Task DeleteAsync<TRequest>(TRequest t, CancellationToken cancellationToken = default)
        where TRequest : DeleteRequest<TEntity, TEntityId>;

    Task DeleteRangeAsync<TRequest>(IEnumerable<TRequest> ts, CancellationToken cancellationToken = default)
        where TRequest : DeleteRequest<TEntity, TEntityId>;

    Task RemoveAsync<TRequest>(TRequest t, CancellationToken cancellationToken = default)
        where TRequest : DeleteRequest<TEntity, TEntityId>;

    Task RemoveRangeAsync<TRequest>(IEnumerable<TRequest> ts, CancellationToken cancellationToken = default)
        where TRequest : DeleteRequest<TEntity, TEntityId>;

    /// <summary>
    /// Redeclared with new so the several inherited SaveChangesAsync members collapse into one
    /// here.
    /// </summary>
    new Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
