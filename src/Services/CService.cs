using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.DTOs.Responses;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Melrinix.X.Common.Core.Services;

/// <summary>
/// Represents commands for an entity service.
/// </summary>
/// <typeparam name="TEntity">
/// The entity type.
/// </typeparam>
/// <typeparam name="TEntityId">
/// The type of the entity identifier.
/// </typeparam>
/// <seealso cref="ICService{TEntity, TEntityId}"/>
public class CService<TEntity, TEntityId> : ICService<TEntity, TEntityId>
    where TEntity : IEntity<TEntityId>
{
    /// <summary>
    /// Represents the repository for the specified entity type and identifier type.
    /// </summary>
    protected readonly ICRepository<TEntity, TEntityId> Repo;

    /// <summary>
    /// Initializes a new instance of the <see cref="CService{TEntity, TEntityId}"/> class.
    /// </summary>
    /// <param name="repo">
    /// The repository.
    /// </param>
    public CService(ICRepository<TEntity, TEntityId> repo)
    {
        Repo = repo;
    }

    /// <summary>
    /// Asynchronously adds the specified entity.
    /// </summary>
    /// <param name="t">
    /// The entity t be added.
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    /// <returns>
    /// A task representing the operation.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="t"/> is <see langword="null"/>.
    /// </exception>
    public virtual async Task AddAsync(TEntity t, CancellationToken cancellationToken = default)
    {
        // Null is rejected before the repository is called, so the repository is never asked to
        // add a null entity.
        if (t is null) { throw new ArgumentNullException(nameof(t)); }
        await Repo.AddAsync(t, cancellationToken).ConfigureAwait(false);
    }

    public virtual async Task<TResponse> AddAsync<TResponse, TRequest>(TRequest r, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId>, new()
        where TRequest : AddRequest<TEntity, TEntityId>
    {
        // Validation depends on the runtime type of this request. A request that does not
        // implement IValidatable is added without any check.
        if (r is IValidatable validatable)
        {
            await ValidateAsync(validatable, cancellationToken);
        }
        // The entity is built only after validation passes, so an invalid request never reaches
        // GetEntity or the repository.
        TEntity toAdd = r.GetEntity();
        await AddAsync(toAdd, cancellationToken).ConfigureAwait(false);
        TResponse response = new();
        // The response is filled after the add call returns, so it reflects the entity as the
        // repository left it.
        response.Set(toAdd);
        return response;
    }

    public virtual async Task<TEntity> AddAsync<TRequest>(TRequest r, CancellationToken cancellationToken = default)
        where TRequest : AddRequest<TEntity, TEntityId>
    {
        if (r is IValidatable validatable)
        {
            await ValidateAsync(validatable, cancellationToken);
        }
        // This overload follows the same order as the response-returning one, validate then build
        // then add, but hands back the entity itself.
        TEntity entity = r.GetEntity();
        await AddAsync(entity, cancellationToken);
        return entity;
    }

    /// <summary>
    /// Asynchronously adds the specified range of entities.
    /// </summary>
    /// <param name="ts">
    /// The entities to be added.
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    /// <returns>
    /// A task representing the operation.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="ts"/> is <see langword="null"/>, empty, or has <see langword="null"/> objects.
    /// </exception>
    public virtual async Task AddRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default)
    {
        // A sequence that is not already an array is copied once, so the checks below and the
        // repository all see the same items and a lazy source is not run again.
        TEntity[]? array = ts as TEntity[] ?? ts.ToArray();
        // An empty batch is rejected the same way as a null one, so callers get
        // ArgumentNullException for both.
        if (array is null || !array.Any() || array.Any(t => t is null))
        { throw new ArgumentNullException(nameof(ts)); }
        await Repo.AddRangeAsync(array, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Asynchronously adds the specified range of entities.
    /// </summary>
    /// <param name="r">
    /// The entities to be added.
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    /// <returns>
    /// A task representing the operation.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="r"/> is <see langword="null"/>, empty, or has <see langword="null"/> objects.
    /// </exception>
    public virtual async Task<TResponse[]> AddRangeAsync<TResponse, TRequest>(IEnumerable<TRequest> r, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId>, new()
        where TRequest : AddRequest<TEntity, TEntityId>
    {
        // As in the single add, validation is decided per element by its runtime type, so
        // elements declared as a base request type are still checked when they implement
        // IValidatable.
        if (r.Any(x => x is IValidatable))
        {
            // Only the elements that implement IValidatable are checked.
            IEnumerable<IValidatable> validatables = r.OfType<IValidatable>();
            await ValidateAsync(validatables, cancellationToken);
        }
        // The requests are enumerated again here, after validation, so the sequence must yield the
        // same requests both times. Materialising to an array means the repository and the
        // responses share the same entity instances.
        TEntity[] toAdd = r.Select(t => t.GetEntity()).ToArray();
        await AddRangeAsync(toAdd, cancellationToken).ConfigureAwait(false);
        List<TResponse> responses = new();
        // Responses follow the order of the requests, one per entity. For example, three requests
        // give three responses in the same order.
        foreach (TEntity entity in toAdd)
        {
            TResponse response = new();
            response.Set(entity);
            responses.Add(response);
        }
        return responses.ToArray();
    }

    /// <summary>
    /// Saves all changes to the database.
    /// </summary>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// The number of entities saved so far.
    /// </returns>
    public virtual async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        // Nothing in this service saves on its own; adds become persistent only when this is
        // called.
        return await Repo.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Asynchronously validates the specified entity.
    /// </summary>
    /// <param name="validatable">
    /// The entity to be validated.
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    /// <returns>
    /// A task representing the operation.
    /// </returns>
    /// <exception cref="InvalidOperationException">
    /// <paramref name="validatable"/> is not valid.
    /// </exception>
    protected virtual Task ValidateAsync(IValidatable validatable, CancellationToken cancellationToken = default)
    {
        // An invalid object throws InvalidOperationException with no message. The method is
        // virtual, so derived services can add asynchronous checks.
        if (!validatable.IsValid()) { throw new InvalidOperationException(); }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Asynchronously validates the specified entities.
    /// </summary>
    /// <param name="validatables">
    /// The entities to be validated.
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    /// <returns>
    /// A task representing the operation.
    /// </returns>
    /// <exception cref="InvalidOperationException">
    /// One or more entities in <paramref name="validatables"/> are not valid.
    /// </exception>
    protected virtual Task ValidateAsync(IEnumerable<IValidatable> validatables, CancellationToken cancellationToken = default)
    {
        // Any stops at the first invalid item, so the items after it are not checked.
        if (validatables.Any(x => !x.IsValid())) { throw new InvalidOperationException(); }
        return Task.CompletedTask;
    }
}
