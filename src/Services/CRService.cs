using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.DTOs.Responses;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;

namespace Melrinix.X.Common.Core.Services;

/// <summary>
/// CRService: service with Create and Read abilities
/// </summary>
/// <typeparam name="TEntity">Entity type</typeparam>
/// <typeparam name="TEntityId">Entity's Id type</typeparam>
public class CRService<TEntity, TEntityId>: RService<TEntity, TEntityId>, ICRService<TEntity, TEntityId>
where TEntity : IEntity<TEntityId> {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="repo">A CRRepository instance</param>
    public CRService(ICRRepository<TEntity, TEntityId> repo): base(repo) { }
    /// <summary>
    /// Add an entity.
    /// </summary>
    /// <param name="t">entity to add</param>
    /// <param name="cancellationToken">cancellation token</param>
    /// <exception cref="ArgumentNullException"></exception>
    public virtual async Task AddAsync(TEntity t,
    CancellationToken cancellationToken = default) {
        if (t is null)
            throw new ArgumentNullException(nameof(t));
        // Repo is held as the base repository type; the cast relies on the constructor only ever
        // accepting an ICRRepository, which is expected to be an ICRepository.
        await ((ICRepository<TEntity, TEntityId>)Repo).AddAsync(t, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// Add an entity using request, returns added entity.
    /// </summary>
    /// <typeparam name="TResponse">Response type that derives from BaseResponse</typeparam>
    /// <typeparam name="TRequest">Request type that derives from AddRequest</typeparam>
    /// <param name="r">request used to create the entity</param>
    /// <param name="cancellationToken">cancellation token</param>
    /// <exception cref="InvalidOperationException">if request is an instance of IValidatable but does not pass the validation checks</exception>
    /// <returns>newly added entity's equivalent response</returns>
    public virtual async Task<TResponse> AddAsync<TResponse, TRequest>(TRequest r,
    CancellationToken cancellationToken = default)
    where TRequest : AddRequest<TEntity, TEntityId>
    where TResponse : BaseResponse<TEntity, TEntityId>, new() {
        // Requests are validated before GetEntity is called, so an invalid request never produces
        // an entity or reaches the repository.
        if (r is IValidatable validatable)
            await ValidateAsync(validatable, cancellationToken).ConfigureAwait(false);
        TEntity toAdd = r.GetEntity();
        await AddAsync(toAdd, cancellationToken).ConfigureAwait(false);
        // The response is filled from the same entity instance that was added, so values the
        // repository sets on it during the add show up in the response.
        TResponse result = new();
        result.Set(toAdd);
        // Details are filled after the add, so they can depend on the added entity. Nothing is
        // saved here; callers must call SaveChangesAsync to persist.
        await FillAdditionalDetailsAsync<TResponse>(result, cancellationToken);
        return result;
    }
    /// <summary>
    /// Add an entity using request, returns added entity.
    /// <para>Highly recommended to use <seealso cref="AddAsync{TResponse, TRequest}(TRequest, CancellationToken)"/> instead when possible.</para>
    /// </summary>
    /// <typeparam name="TRequest">Request type that derives from AddRequest</typeparam>
    /// <param name="r">request used to create the entity</param>
    /// <param name="cancellationToken">cancellation token</param>
    /// <exception cref="InvalidOperationException">if request is an instance of IValidatable but does not pass the validation checks</exception>
    /// <returns>newly added entity</returns>
    public virtual async Task<TEntity> AddAsync<TRequest>(TRequest r,
    CancellationToken cancellationToken = default)
    where TRequest : AddRequest<TEntity, TEntityId> {
        if (r is IValidatable validatable)
            await ValidateAsync(validatable, cancellationToken);
        TEntity entity = r.GetEntity();

        await AddAsync(entity, cancellationToken);
        return entity;
    }
    /// <summary>
    /// Add a range of entities.
    /// </summary>
    /// <param name="ts">entities to add</param>
    /// <param name="cancellationToken">cancellation token</param>
    /// <exception cref="ArgumentNullException"></exception>
    public virtual async Task AddRangeAsync(IEnumerable<TEntity> ts,
    CancellationToken cancellationToken = default) {
        // ts is enumerated once into an array so that the null checks and the repository call see
        // the same items and a lazy sequence is not run twice. A null ts throws from ToArray
        // before reaching the check below.
        TEntity[] toAdd = ts as TEntity[] ?? ts.ToArray();
        // An empty batch is rejected the same way as a null item, so callers must not pass an
        // empty collection expecting a no-op.
        if (toAdd is null || !toAdd.Any() || toAdd.Any(t => t is null))
            throw new ArgumentNullException(nameof(ts));
        await ((ICRepository<TEntity, TEntityId>)Repo).AddRangeAsync(toAdd, cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// Add a range of entities using requests, returns added entities.
    /// </summary>
    /// <typeparam name="TResponse">Response type that derives from BaseResponse</typeparam>
    /// <typeparam name="TRequest">Request type that derives from AddRequest</typeparam>
    /// <param name="r">requests used to create the entities</param>
    /// <param name="cancellationToken">cancellation token</param>
    /// <exception cref="InvalidOperationException">if requests are instances of IValidatable but do not pass the validation checks</exception>
    /// <returns>newly added entities' equivalent responses</returns>
    public virtual async Task<TResponse[]> AddRangeAsync<TResponse, TRequest>(IEnumerable<TRequest> r,
    CancellationToken cancellationToken = default)
    where TRequest : AddRequest<TEntity, TEntityId>
    where TResponse : BaseResponse<TEntity, TEntityId>, new() {
        // As in the single add, validation is decided per item by its runtime type, so items
        // declared as a base request type are still checked when they implement IValidatable.
        if (r.Any(x => x is IValidatable)) {
            IEnumerable<IValidatable> validatables = r.OfType<IValidatable>();
            await ValidateAsync(validatables, cancellationToken);
        }
        // Entities are built only after the whole batch has passed validation, so one invalid
        // request rejects the batch before anything reaches the repository.
        TEntity[] toAdd = r.Select(t => t.GetEntity()).ToArray();
        await AddRangeAsync(toAdd, cancellationToken).ConfigureAwait(false);
        List<TResponse> responses = new();
        // Responses are built in the same order as the requests, so the result at index i matches
        // request i.
        foreach(TEntity entity in toAdd) {
            TResponse response = new();
            response.Set(entity);
            responses.Add(response);
        }
        // Details are filled once for the whole list rather than once per response.
        await FillAdditionalDetailsAsync<TResponse>(responses, cancellationToken);
        return responses.ToArray();
    }
    /// <summary>
    /// Save context's changes asynchronously.
    /// </summary>
    /// <param name="cancellationToken">cancellation token</param>
    /// <returns>number of rows affected</returns>
    public virtual async Task<int> SaveChangesAsync(
    CancellationToken cancellationToken = default) {
        // Adds only stage entities on the repository; this call is what writes them, and it
        // returns the number of rows affected.
        return await ((ICRepository<TEntity, TEntityId>)Repo).SaveChangesAsync(cancellationToken).ConfigureAwait(false);
    }
    /// <summary>
    /// Validate an instance of IValidatable
    /// </summary>
    /// <param name="validatable">object to validate</param>
    /// <param name="cancellationToken">cancellation token</param>
    /// <exception cref="InvalidOperationException">if validation fails</exception>
    protected virtual Task ValidateAsync(IValidatable validatable,
    CancellationToken cancellationToken = default) {
        // The exception carries no message, so callers cannot tell from it which rule failed.
        if (!validatable.IsValid())
            throw new InvalidOperationException();
        return Task.CompletedTask;
    }
    /// <summary>
    /// Validate a collection of IValidatable
    /// </summary>
    /// <param name="validatables">objects to validate</param>
    /// <param name="cancellationToken">cancellation token</param>
    /// <exception cref="InvalidOperationException">if validation fails</exception>
    protected virtual Task ValidateAsync(IEnumerable<IValidatable> validatables,
    CancellationToken cancellationToken = default) {
        // Any stops at the first invalid item, so later items are not checked once one fails.
        if (validatables.Any(x => !x.IsValid()))
            throw new InvalidOperationException();
        return Task.CompletedTask;
    }
}
