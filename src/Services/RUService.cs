using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.DTOs.Responses;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Melrinix.X.Common.Core.Services;

/// <summary>
/// Provides update operations on items for the specified entity types, along with any associated request and
/// response DTO types.
/// </summary>
/// <remarks>RUService enables modification of entities by accepting specialized request DTOs and returning
/// tailored response DTOs, promoting separation between the data model and external API contracts. This pattern is
/// intended for applications that require fine-grained control over updates and wish to optimize the data transferred
/// to and from the client. All methods are designed for use in asynchronous workflows and may throw standard exceptions
/// if arguments are null or invalid.</remarks>
/// <typeparam name="TEntity">The type of entity to update. Must implement the IEntity<TEntityId> interface, representing a persistable domain
/// object.</typeparam>
/// <typeparam name="TEntityId">The type representing the unique identifier for each entity.</typeparam>
public class RUService<TEntity, TEntityId> : RService<TEntity, TEntityId>, IRUService<TEntity, TEntityId>
    where TEntity : IEntity<TEntityId> {
    /// <summary>
    /// Initializes a new instance of the RUService class with the specified repository.
    /// </summary>
    /// <param name="repo">The repository used by the service to perform data access operations.</param>
    public RUService(IRURepository<TEntity, TEntityId> repo) : base(repo) { }

    /// <summary>
    /// Asynchronously updates the properties of the specified entity instance.
    /// </summary>
    /// <remarks>Override this method to implement custom update logic or to post-process updated entities.
    /// The update operation is performed asynchronously; callers should await the returned task to ensure the operation
    /// completes.</remarks>
    /// <param name="t">The entity instance containing updated values. Must not be null.</param>
    /// <param name="cancellationToken">A <see cref="CancellationToken"/> that can be used to cancel the update operation. The default value is <see
    /// cref="CancellationToken.None"/>.</param>
    /// <returns>A <see cref="Task"/> that represents the asynchronous update operation.</returns>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="t"/> is null.</exception>
    public virtual async Task UpdateAsync(TEntity t, CancellationToken cancellationToken = default) {
        // A null entity fails here, before the repository is reached.
        _ = t ?? throw new ArgumentNullException(nameof(t));
        // The changes are handed to the repository only. Writing them to storage needs a separate
        // SaveChangesAsync call.
        await ((IURepository<TEntity, TEntityId>)Repo).UpdateAsync(t, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Asynchronously updates an existing entity with values from the specified request and returns a response
    /// containing the updated entity and any additional details.
    /// </summary>
    /// <remarks>This method is intended for scenarios where update operations require request validation and
    /// optional post-processing. The method returns a response DTO that encapsulates the updated entity and any
    /// supplementary information relevant to the operation.</remarks>
    /// <typeparam name="TResponse">The type of the response DTO that will contain the updated entity and additional details.</typeparam>
    /// <typeparam name="TRequest">The type of the update request DTO. It contains the identifier of the entity to update and is
    /// validated if it implements IValidatable.</typeparam>
    /// <param name="r">The update request DTO containing the new values and the identifier of the entity to update. Cannot be null.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains a response DTO with the updated
    /// entity and any additional information, or a default value if no entity was found for the specified identifier.</returns>
    public virtual async Task<TResponse?> UpdateAsync<TResponse, TRequest>(TRequest r, CancellationToken cancellationToken = default) where TResponse : BaseResponse<TEntity, TEntityId>, new() where TRequest : UpdateRequest<TEntity, TEntityId> {
        // The lookup runs before validation. A request for a missing Id returns default without
        // being validated, even if it would have failed validation.
        var t = await FindAsync(x => x.Id!.Equals(r.Id), cancellationToken).ConfigureAwait(false);
        if (t is null) {
            return default;
        }

        // Validation runs only when the runtime request implements IValidatable, and it runs
        // before the record is mutated. A failed check leaves the loaded record unchanged.
        if (r is IValidatable v) {
            await ValidateAsync(v, cancellationToken).ConfigureAwait(false);
        }

        // The request copies its values onto the loaded record. The record is then passed to the
        // virtual single-record UpdateAsync, so overrides of that method also apply here.
        r.Update(t);
        await UpdateAsync(t, cancellationToken).ConfigureAwait(false);

        // The response is built from the already-updated record. Additional details are filled in
        // only after Set, so they can depend on the new values.
        var response = new TResponse();
        response.Set(t);
        await FillAdditionalDetailsAsync(response, cancellationToken).ConfigureAwait(false);

        return response;
    }

    /// <summary>
    /// Asynchronously updates the specified collection of entities in the data store.
    /// </summary>
    /// <param name="ts">The collection of entities to update. Cannot be null, empty or contain null entities.</param>
    /// <param name="cancellationToken">A <see cref="CancellationToken"/> that can be used to cancel the update operation. The default value is <see
    /// cref="CancellationToken.None"/>.</param>
    /// <returns>A <see cref="Task"/> that represents the asynchronous update operation.</returns>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="ts"/> is null, empty or contains a null entity.</exception>
    public virtual async Task UpdateRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default) {
        // An array is used as is. Any other sequence is copied once, so the null and empty checks
        // and the repository call all see the same materialized items.
        var array = ts as TEntity[] ?? [.. ts];
        // An empty sequence and a sequence holding a null item are both rejected with the same
        // ArgumentNullException as a null argument.
        if (array is not { Length: > 0 } || array.Any(t => t is null)) {
            throw new ArgumentNullException(nameof(ts));
        }

        await ((IURepository<TEntity, TEntityId>)Repo).UpdateRangeAsync(array, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Asynchronously updates a collection of entities using the specified requests and returns an array of response
    /// objects containing the updated entities and any additional details.
    /// </summary>
    /// <remarks>If the request type implements validation, all requests are validated before the corresponding
    /// entities are updated. The returned array contains a response for each updated entity. This method is typically
    /// used in scenarios where batch updates are required and both updated data and related metadata are needed in the
    /// response.</remarks>
    /// <typeparam name="TResponse">The type of the response object to be returned for each updated entity. Must derive from
    /// BaseResponse<TEntity, TEntityId> and have a public parameterless constructor.</typeparam>
    /// <typeparam name="TRequest">The type of the update request. Must derive from UpdateRequest<TEntity, TEntityId>.</typeparam>
    /// <param name="r">The update requests, each containing new values and the identifier of the entity to update.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>An array of response objects, each containing the updated entity and any additional information. If no
    /// requests are provided, the array will be empty.</returns>
    public virtual async Task<TResponse[]> UpdateRangeAsync<TResponse, TRequest>(IEnumerable<TRequest> r, CancellationToken cancellationToken = default) where TResponse : BaseResponse<TEntity, TEntityId>, new() where TRequest : UpdateRequest<TEntity, TEntityId> {
        if (r.Any()) {
            // As in the single update, validation is decided per request by its runtime type, so
            // requests declared as a base request type are still checked when they implement
            // IValidatable.
            if (r.Any(x => x is IValidatable)) {
                // All requests are validated before any record is loaded or changed. One invalid
                // request therefore stops the whole batch with no record modified.
                await ValidateAsync(r.OfType<IValidatable>(), cancellationToken).ConfigureAwait(false);
            }

            // This projection is deferred, so it is evaluated when the filter runs against the
            // requests.
            var ids = r.Select(x => x.Id);
            // The page size is the request count, so one query starting at offset 0 can return
            // every requested record. For example, 3 requests ask for at most 3 records. Keying by
            // Id lets each request find its record without scanning the list again.
            var entities = (await GetFilteredAsync(x => ids.Contains(x.Id), 0, r.Count(), cancellationToken).ConfigureAwait(false)).ToDictionary(x => x.Id);

            foreach (var x in r) {
                // Each request is applied to the record with its own Id. If a request's Id matched
                // no stored record, this indexer lookup throws rather than skipping that request.
                x.Update(entities[x.Id]);
            }

            // The changed records are handed to the repository through the virtual UpdateRangeAsync.
            await UpdateRangeAsync(entities.Values, cancellationToken).ConfigureAwait(false);

            var responses = new List<TResponse>();
            // Responses follow the order of the loaded dictionary, not the order of the requests.
            // They hold one entry per distinct record found.
            foreach (var item in entities) {
                var response = new TResponse();
                response.Set(item.Value);
                responses.Add(response);
            }

            // Additional details are filled for the whole list in one call, not once per response.
            await FillAdditionalDetailsAsync(responses, cancellationToken).ConfigureAwait(false);

            return [.. responses];
        }

        return [];
    }

    /// <summary>
    /// Asynchronously updates an existing entity with values from the specified request and returns the updated
    /// entity.
    /// </summary>
    /// <typeparam name="TRequest">The type of the update request. Must derive from UpdateRequest<TEntity, TEntityId>.</typeparam>
    /// <param name="r">The update request containing the new values and the identifier of the entity to update.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>The updated entity, or a default value if no entity was found for the specified identifier.</returns>
    public virtual async Task<TEntity?> UpdateAsync<TRequest>(TRequest r, CancellationToken cancellationToken = default) where TRequest : UpdateRequest<TEntity, TEntityId> {
        var t = await FindAsync(x => x.Id!.Equals(r.Id), cancellationToken).ConfigureAwait(false);
        if (t is null) {
            return default;
        }

        if (r is IValidatable v) {
            await ValidateAsync(v, cancellationToken).ConfigureAwait(false);
        }

        r.Update(t);
        await UpdateAsync(t, cancellationToken).ConfigureAwait(false);

        return t;
    }

    /// <summary>
    /// Asynchronously updates a collection of entities using the provided update requests and returns the updated
    /// entities.
    /// </summary>
    /// <typeparam name="TRequest">The type of the update request. Must derive from UpdateRequest<TEntity, TEntityId>.</typeparam>
    /// <param name="r">The update requests, each containing new values and the identifier of the entity to update.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>An array of updated entities corresponding to the provided requests. If no requests are provided, returns an
    /// empty array.</returns>
    public virtual async Task<TEntity[]> UpdateRangeAsync<TRequest>(IEnumerable<TRequest> r, CancellationToken cancellationToken = default) where TRequest : UpdateRequest<TEntity, TEntityId> {
        if (r.Any()) {
            if (r.Any(x => x is IValidatable)) {
                await ValidateAsync(r.OfType<IValidatable>(), cancellationToken).ConfigureAwait(false);
            }

            var ids = r.Select(x => x.Id);

            // The same one-page fetch as the response overload is used here: offset 0 and page
            // size equal to the request count, keyed by Id.
            var entities = (await GetFilteredAsync(x => ids.Contains(x.Id), 0, r.Count(), cancellationToken).ConfigureAwait(false)).ToDictionary(x => x.Id);
            foreach (var x in r) {
                x.Update(entities[x.Id]);
            }
            await UpdateRangeAsync(entities.Values, cancellationToken).ConfigureAwait(false);

            // The returned records are the same instances that the requests modified. Their order
            // follows the dictionary, not the requests.
            return [.. entities.Values];
        }

        return [];
    }

    /// <summary>
    /// Asynchronously saves all changes made in the repository to the underlying data store.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous save operation. The task result contains the number of entities written
    /// to the data store.</returns>
    public virtual async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default) => await ((IURepository<TEntity, TEntityId>)Repo).SaveChangesAsync(cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// Asynchronously validates the specified instance and throws an exception if validation fails.
    /// </summary>
    /// <param name="validatable">The object to validate. Must implement the IValidatable interface and cannot be null.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous validation operation. The task completes if validation succeeds; otherwise,
    /// it throws an exception.</returns>
    /// <exception cref="InvalidOperationException">Thrown if the specified object does not pass validation.</exception>
    protected virtual Task ValidateAsync(IValidatable validatable, CancellationToken cancellationToken = default) {
        // A failed check throws InvalidOperationException without a message. Callers learn that
        // validation failed but not which rule failed.
        if (!validatable.IsValid()) {
            throw new InvalidOperationException();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Asynchronously validates all objects in the provided collection.
    /// </summary>
    /// <remarks>Validation is performed on each object in the collection by calling its IsValid method.
    /// The operation is completed if all objects are valid; otherwise, an exception is thrown.</remarks>
    /// <param name="validatables">A collection of objects to validate.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous validation operation.</returns>
    /// <exception cref="InvalidOperationException">Thrown if any object in the collection fails validation.</exception>
    protected virtual Task ValidateAsync(IEnumerable<IValidatable> validatables, CancellationToken cancellationToken = default) {
        // Any stops at the first invalid item, so items after it are not checked. An empty
        // collection passes.
        if (validatables.Any(x => !x.IsValid())) {
            throw new InvalidOperationException();
        }

        return Task.CompletedTask;
    }
}
