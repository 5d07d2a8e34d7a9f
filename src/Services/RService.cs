using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.DTOs.Responses;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Melrinix.X.Common.Core.Services;

/// <summary>
/// Represents queries for an entity service.
/// </summary>
/// <typeparam name="TEntity">
/// The entity type.
/// </typeparam>
/// <typeparam name="TEntityId">
/// The type of the entity identifier.
/// </typeparam>
/// <seealso cref="IRService{TEntity, TEntityId}"/>
public class RService<TEntity, TEntityId> : IRService<TEntity, TEntityId>
    where TEntity : IEntity<TEntityId>
{
    /// <summary>
    /// Represents the repository for the specified entity type and identifier type.
    /// </summary>
    protected readonly IRRepository<TEntity, TEntityId> Repo;

    /// <summary>
    /// Initializes a new instance of the <see cref="RService{TEntity, TEntityId}"/> class.
    /// </summary>
    /// <param name="repo">
    /// The repository.
    /// </param>
    public RService(IRRepository<TEntity, TEntityId> repo)
    {
        Repo = repo;
    }

    #region Single reads

    /// <summary>
    /// Asynchronously finds the entity with the specified identifier.
    /// </summary>
    /// <param name="id">
    /// The identifier of the entity to be found.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// The entity identified by the specified identifier, or <see langword="null"/> if not found.
    /// </returns>
    public virtual Task<TEntity> FindAsync(TEntityId id, CancellationToken cancellationToken = default)
    {
        // A pure pass-through. Any filtering of deleted entities or handling of a missing
        // identifier is left to the repository.
        return Repo.FindAsync(id, cancellationToken);
    }

    /// <summary>
    /// Asynchronously finds the entity that satisfies the specified predicate.
    /// </summary>
    /// <param name="predicate">
    /// The search predicate.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// The entity that satisfies the specified predicate, or <see langword="null"/> if not found.
    /// </returns>
    public virtual Task<TEntity?> FindAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
    {
        return Repo.FindAsync(predicate, cancellationToken);
    }

    /// <summary>
    /// Asynchronously finds the first entity that satisfies the specified predicate.
    /// </summary>
    /// <param name="predicate">
    /// The search predicate.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// The first entity that satisfies the specified predicate, or <see langword="null"/> if not found.
    /// </returns>
    public virtual Task<TEntity?> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
    {
        return Repo.FirstOrDefaultAsync(predicate, cancellationToken);
    }

    /// <summary>
    /// Asynchronously gets the value of the specified entity, satisfying the specified predicate.
    /// </summary>
    /// <typeparam name="V">
    /// The type of the value to be found.
    /// </typeparam>
    /// <param name="selector">
    /// The selector specifying the value to be found.
    /// </param>
    /// <param name="predicate">
    /// The search predicate.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// The value of the specified entity, satisfying the specified predicate.
    /// </returns>
    public virtual Task<V?> GetFieldsAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
    {
        // This overload takes a predicate instead of paging arguments, and returns a single value
        // rather than an array.
        return Repo.GetFieldsAsync(selector, predicate, cancellationToken);
    }

    #endregion

    #region Paged reads
    
    /// <summary>
    /// Asynchronously gets all entities, thar are not deleted, that have identifiers greater than or equal 
    /// to the specified offset, limited to the specified limit.
    /// </summary>
    /// <param name="offset">
    /// The starting identifier.
    /// </param>
    /// <param name="limit">
    /// The maximum number of entities to be returned.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// All entities that are not deleted that have identifiers greater than or equal to 
    /// the specified offset, limited to the specified limit.
    /// </returns>
    public virtual Task<TEntity[]> GetAsync(int offset, int limit = 25, CancellationToken cancellationToken = default)
    {
        // Offset and limit are forwarded unchanged, with no range checks here. A negative or zero
        // value reaches the repository as given, and the limit defaults to 25.
        return Repo.GetAsync(offset, limit, cancellationToken);
    }

    /// <summary>
    /// Asynchronously gets the value of entities, thar are not deleted, that have identifiers greater than or equal 
    /// to the specified offset, limited to the specified limit.
    /// </summary>
    /// <typeparam name="V">
    /// The type of the value.
    /// </typeparam>
    /// <param name="selector">The selector specifying the value.</param>
    /// <param name="offset">
    /// The starting identifier.
    /// </param>
    /// <param name="limit">
    /// The maximum number of entities to be returned.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// A value array of entities, thar are not deleted, that have identifiers greater than or equal 
    /// to the specified offset, limited to the specified limit.
    /// </returns>
    public virtual Task<V[]> GetFieldsAsync<V>(Expression<Func<TEntity, V>> selector, int offset, int limit = 25, CancellationToken cancellationToken = default)
    {
        return Repo.GetFieldsAsync(selector, offset, limit, cancellationToken);
    }

    /// <summary>
    /// Asynchronously gets all entities, thar are not deleted, that satisfy the specified predicate starting from the specified offset, 
    /// limited to the specified limit.
    /// </summary>
    /// <param name="predicate">
    /// The query predicate.
    /// </param>
    /// <param name="offset">
    /// The number of entities to be skipped.
    /// </param>
    /// <param name="limit">
    /// The maximum number of entities to be returned.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// All entities, thar are not deleted, that satisfy the specified predicate.
    /// </returns>
    public virtual Task<TEntity[]> GetFilteredAsync(Expression<Func<TEntity, bool>> predicate, int offset, int limit = 25, CancellationToken cancellationToken = default)
    {
        return Repo.GetFilteredAsync(predicate, offset, limit, cancellationToken);
    }

    /// <summary>
    /// Asynchronously gets all entities, thar are not deleted, that satisfy the specified predicate, starting from the specified offset, ordered 
    /// by the specified member expression, and limited to the specified limit.
    /// </summary>
    /// <param name="predicate">
    /// The query predicate.
    /// </param>
    /// <param name="orderBy">
    /// The sorting expression.
    /// </param>
    /// <param name="offset">
    /// The number of entities to be skipped.
    /// </param>
    /// <param name="limit">
    /// The maximum number of entities to be returned.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// All entities, thar are not deleted, that satisfy the specified predicate, starting from the specified offset, ordered 
    /// by the specified member expression, and limited to the specified limit.
    /// </returns>
    public virtual Task<TEntity[]> GetFilteredAndOrderedAsync(Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default)
    {
        // The ordering key is typed as object, so a value-type key is boxed inside the expression
        // tree. The repository must be able to translate that boxed form.
        return Repo.GetFilteredAndOrderedAsync(predicate, orderBy, offset, limit, cancellationToken);
    }

    /// <summary>
    /// Asynchronously gets all entities, thar are not deleted, that satisfy the specified predicate, starting from the specified offset, ordered 
    /// descendingly by the specified member expression, and limited to the specified limit.
    /// </summary>
    /// <param name="predicate">
    /// The query predicate.
    /// </param>
    /// <param name="orderBy">
    /// The sorting expression.
    /// </param>
    /// <param name="offset">
    /// The number of entities to be skipped.
    /// </param>
    /// <param name="limit">
    /// The maximum number of entities to be returned.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// All entities, thar are not deleted, that satisfy the specified predicate, starting from the specified offset, ordered 
    /// descendingly by the specified member expression, and limited to the specified limit.
    /// </returns>
    public virtual Task<TEntity[]> GetFilteredAndOrderedDescendinglyAsync(Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default)
    {
        return Repo.GetFilteredAndOrderedDescendinglyAsync(predicate, orderBy, offset, limit, cancellationToken);
    }

    /// <summary>
    /// Asynchronously gets all entities, thar are not deleted, starting from the specified offset, ordered 
    /// by the specified member expression, and limited to the specified limit.
    /// </summary>
    /// <param name="orderBy">
    /// The sorting expression.
    /// </param>
    /// <param name="offset">
    /// The number of entities to be skipped.
    /// </param>
    /// <param name="limit">
    /// The maximum number of entities to be returned.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// All entities, thar are not deleted, starting from the specified offset, ordered 
    /// by the specified member expression, and limited to the specified limit.
    /// </returns>
    public virtual Task<TEntity[]> GetOrderedAsync(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default)
    {
        return Repo.GetOrderedAsync(orderBy, offset, limit, cancellationToken);
    }

    /// <summary>
    /// Asynchronously gets all entities, thar are not deleted, starting from the specified offset, ordered 
    /// descendingly by the specified member expression, and limited to the specified limit.
    /// </summary>
    /// <param name="orderBy">
    /// The sorting expression.
    /// </param>
    /// <param name="offset">
    /// The number of entities to be skipped.
    /// </param>
    /// <param name="limit">
    /// The maximum number of entities to be returned.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// All entities, thar are not deleted, starting from the specified offset, ordered 
    /// descendingly by the specified member expression, and limited to the specified limit.
    /// </returns>
    public virtual Task<TEntity[]> GetOrderedDescendinglyAsync(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default)
    {
        return Repo.GetOrderedDescendinglyAsync(orderBy, offset, limit, cancellationToken);
    }

    /// <summary>
    /// Asynchronously gets all values of entities, thar are not deleted, that satisfy the specified predicate starting from the specified offset, 
    /// limited to the specified limit, ordered by the specified member expression.
    /// </summary>
    /// <typeparam name="V">
    /// The type of values.
    /// </typeparam>
    /// <param name="selector">
    /// The selector specifying what value to be projected.
    /// </param>
    /// <param name="predicate">
    /// The query predicate.
    /// </param>
    /// <param name="orderBy">
    /// The sorting expression.
    /// </param>
    /// <param name="offset">
    /// The number of values to be skipped.
    /// </param>
    /// <param name="limit">
    /// The maximum number of values to be returned.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// Values array of entities, thar are not deleted, that satisfy the specified predicate starting from the specified offset, 
    /// limited to the specified limit, ordered by the specified member expression.
    /// </returns>
    public virtual Task<V[]> GetFieldsFilteredAndOrderedAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default)
    {
        return Repo.GetFieldsFilteredAndOrderedAsync(selector, predicate, orderBy, offset, limit, cancellationToken);
    }

    /// <summary>
    /// Asynchronously gets all values of entities, thar are not deleted, that satisfy the specified predicate starting from the specified offset, 
    /// limited to the specified limit, ordered descendingly by the specified member expression.
    /// </summary>
    /// <typeparam name="V">
    /// The type of values.
    /// </typeparam>
    /// <param name="selector">
    /// The selector specifying what value to be projected.
    /// </param>
    /// <param name="predicate">
    /// The query predicate.
    /// </param>
    /// <param name="orderBy">
    /// The sorting expression.
    /// </param>
    /// <param name="offset">
    /// The number of values to be skipped.
    /// </param>
    /// <param name="limit">
    /// The maximum number of values to be returned.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// Values array of entities, thar are not deleted, that satisfy the specified predicate starting from the specified offset, 
    /// limited to the specified limit, ordered descendingly by the specified member expression.
    /// </returns>
    public virtual Task<V[]> GetFieldsFilteredAndOrderedDescendinglyAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default)
    {
        return Repo.GetFieldsFilteredAndOrderedDescendinglyAsync(selector, predicate, orderBy, offset, limit, cancellationToken);
    }

    /// <summary>
    /// Asynchronously gets all values of entities, thar are not deleted, that satisfy the specified predicate starting from the specified offset, 
    /// limited to the specified limit.
    /// </summary>
    /// <typeparam name="V">
    /// The type of values.
    /// </typeparam>
    /// <param name="selector">
    /// The selector specifying what value to be projected.
    /// </param>
    /// <param name="predicate">
    /// The query predicate.
    /// </param>
    /// <param name="offset">
    /// The number of values to be skipped.
    /// </param>
    /// <param name="limit">
    /// The maximum number of values to be returned.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// Values array of entities, thar are not deleted, that satisfy the specified predicate starting from the specified offset, 
    /// limited to the specified limit.
    /// </returns>
    public virtual Task<V[]> GetFieldsFilteredAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, int offset, int limit = 25, CancellationToken cancellationToken = default)
    {
        return Repo.GetFieldsFilteredAsync(selector, predicate, offset, limit, cancellationToken);
    }

    /// <summary>
    /// Asynchronously gets all value of entities, thar are not deleted, starting from the specified offset, 
    /// limited to the specified limit, ordered by the specified member expression.
    /// </summary>
    /// <typeparam name="V">
    /// The type of values.
    /// </typeparam>
    /// <param name="selector">
    /// The selector specifying what value to be projected.
    /// </param>
    /// <param name="orderBy">
    /// The sorting expression.
    /// </param>
    /// <param name="offset">
    /// The number of values to be skipped.
    /// </param>
    /// <param name="limit">
    /// The maximum number of values to be returned.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// All value of entities, thar are not deleted, starting from the specified offset, 
    /// limited to the specified limit, ordered by the specified member expression.
    /// </returns>
    public virtual Task<V[]> GetFieldsOrderedAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default)
    {
        return Repo.GetFieldsOrderedAsync(selector, orderBy, offset, limit, cancellationToken);
    }

    /// <summary>
    /// Asynchronously gets all value of entities, thar are not deleted, starting from the specified offset, 
    /// limited to the specified limit, ordered descendingly by the specified member expression.
    /// </summary>
    /// <typeparam name="V">
    /// The type of values.
    /// </typeparam>
    /// <param name="selector">
    /// The selector specifying what value to be projected.
    /// </param>
    /// <param name="orderBy">
    /// The sorting expression.
    /// </param>
    /// <param name="offset">
    /// The number of values to be skipped.
    /// </param>
    /// <param name="limit">
    /// The maximum number of values to be returned.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// All value of entities, thar are not deleted, starting from the specified offset, 
    /// limited to the specified limit, ordered descendingly by the specified member expression.
    /// </returns>
    public virtual Task<V[]> GetFieldsOrderedDescendinglyAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default)
    {
        return Repo.GetFieldsOrderedDescendinglyAsync(selector, orderBy, offset, limit, cancellationToken);
    }

    #endregion

    #region Exists and count
    
    /// <summary>
    /// Asynchronously determines whether any entity, thar is not deleted, satisfies the specified predicate.
    /// </summary>
    /// <param name="predicate">
    /// The search predicate.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// The value <see langword="true"/> if any entity, thar is not deleted, satisfies the search predicate, 
    /// otherwise the value <see langword="false"/>.
    /// </returns>
    public virtual Task<bool> ExistsAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
    {
        // Matching is done entirely by the repository, and no details are filled for this call.
        return Repo.ExistsAsync(predicate, cancellationToken);
    }

    /// <summary>
    /// Asynchronously counts all entities, thar are not deleted, that satisfy the specified predicate.
    /// </summary>
    /// <param name="predicate">
    /// The query predicate.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// The count of all entities, thar are not deleted, that satisfy the specified predicate.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="predicate"/> is <see langword="null"/>.
    /// </exception>
    public virtual Task<int> CountAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
    {
        // Null handling of the predicate is left to the repository; this method does not check it.
        return Repo.CountAsync(predicate, cancellationToken);
    }
    
    #endregion

    #region Responses and queries

    /// <summary>
    /// Asynchronously gets all entities, thar are not deleted, that satisfy the specified predicate starting from the specified offset, 
    /// limited to the specified limit, ordered by the specified member expression.
    /// </summary>
    /// <typeparam name="V">
    /// The type of the response.
    /// </typeparam>
    /// <typeparam name="TQuery">
    /// The type of the query.
    /// </typeparam>
    /// <param name="query">The query.</param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// All entities, thar are not deleted, that satisfy the specified predicate starting from the specified offset, 
    /// limited to the specified limit, ordered by the specified member expression.
    /// </returns>
    public virtual async Task<V[]> GetAsync<V, TQuery>(TQuery query, CancellationToken cancellationToken = default)
        where V : BaseResponse<TEntity, TEntityId>, new()
        where TQuery : GetQuery<TEntity, TEntityId>
    {
        // The query object is handed to the repository whole, so filtering, ordering and paging
        // all come from it.
        TEntity[] entities = await Repo.GetAsync(query, cancellationToken).ConfigureAwait(false);
        List<V> responses = new();
        // Each entity becomes one new response, in the order the repository returned them.
        foreach (TEntity t in entities)
        {
            V v = new();
            v.Set(t);
            responses.Add(v);
        }
        // The explicit type argument V rules out the single-response overload, because a List<V>
        // is not a V. The whole list therefore goes to the collection overload in one call.
        await FillAdditionalDetailsAsync<V>(responses, cancellationToken);
        return responses.ToArray();
    }

    /// <summary>
    /// Asynchronously finds the entity with the specified identifier.
    /// </summary>
    /// <typeparam name="TResponse">
    /// The type of the response.
    /// </typeparam>
    /// <param name="id">
    /// The identifier of the entity to be found.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// The entity identified by the specified identifier, or <see langword="null"/> if not found.
    /// </returns>
    public virtual async Task<TResponse?> FindAsync<TResponse>(TEntityId id, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId>, new()
    {
        // Unlike the Add methods, ConfigureAwait is not applied here, so execution resumes on the
        // captured context.
        TEntity? t = await Repo.FindAsync(id, cancellationToken);
        // When nothing is found, null is returned and FillAdditionalDetailsAsync is not called.
        if (t is null) { return default; }
        TResponse response = new();
        response.Set(t);
        // Here TResponse is inferred from a single response, so the single-response overload of
        // FillAdditionalDetailsAsync is chosen.
        await FillAdditionalDetailsAsync(response, cancellationToken);
        return response;
    }

    /// <summary>
    /// Asynchronously finds the entity that satisfies the specified predicate.
    /// </summary>
    /// <typeparam name="TResponse">
    /// The type of the response.
    /// </typeparam>
    /// <param name="predicate">
    /// The search predicate.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// The entity that satisfies the specified predicate, or <see langword="null"/> if not found.
    /// </returns>
    public virtual async Task<TResponse?> FindAsync<TResponse>(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId>, new()
    {
        TEntity? t = await Repo.FindAsync(predicate, cancellationToken);
        if (t is null) { return default; }
        TResponse response = new();
        response.Set(t);
        // The order is the same as in the identifier lookup: set the fields first, then fill
        // details, so overrides see a response that is already populated.
        await FillAdditionalDetailsAsync(response, cancellationToken);
        return response;
    }

    /// <summary>
    /// Asynchronously finds the first entity that satisfies the specified predicate.
    /// </summary>
    /// <typeparam name="TResponse">
    /// The type of the response.
    /// </typeparam>
    /// <param name="predicate">
    /// The search predicate.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// The first entity that satisfies the specified predicate, or <see langword="null"/> if not found.
    /// </returns>
    public virtual async Task<TResponse?> FirstOrDefaultAsync<TResponse>(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId>, new()
    {
        TEntity? t = await Repo.FirstOrDefaultAsync(predicate, cancellationToken);
        if (t is null) { return default; }
        TResponse response = new();
        response.Set(t);
        // Details are filled only for the first match; an absent match returns null without
        // calling the filler.
        await FillAdditionalDetailsAsync(response, cancellationToken);
        return response;
    }

    /// <summary>
    /// Asynchronously counts all entities, thar are not deleted, that satisfy the specified predicate.
    /// </summary>
    /// <typeparam name="TQuery">
    /// The type of the query.
    /// </typeparam>
    /// <param name="query">The query.</param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// The count of all entities, thar are not deleted, that satisfy the specified predicate.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="query"/> is <see langword="null"/>.
    /// </exception>
    public virtual async Task<int> CountAsync<TQuery>(TQuery query, CancellationToken cancellationToken = default)
        where TQuery : GetQuery<TEntity, TEntityId>
    {
        // The query is passed unchanged; how its paging fields affect the count is decided by the
        // repository.
        return await Repo.CountAsync(query, cancellationToken);
    }

    /// <summary>
    /// Asynchronously gets all values of entities, thar are not deleted, that satisfy the specified predicate starting from the specified offset, 
    /// limited to the specified limit, ordered by the specified member expression.
    /// </summary>
    /// <typeparam name="V">
    /// The type of values.
    /// </typeparam>
    /// <typeparam name="TQuery">
    /// The type of the query.
    /// </typeparam>
    /// <param name="selector">
    /// The selector specifying what value to be projected.
    /// </param>
    /// <param name="query">The query.</param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// Values array of entities, thar are not deleted, that satisfy the specified predicate starting from the specified offset, 
    /// limited to the specified limit, ordered by the specified member expression.
    /// </returns>
    public virtual async Task<V[]> GetFieldsAsync<V, TQuery>(Expression<Func<TEntity, V>> selector, TQuery query, CancellationToken cancellationToken = default)
        where TQuery : GetQuery<TEntity, TEntityId>
    {
        // Projection and query are both applied by the repository, and no response objects or
        // details are produced.
        return await Repo.GetFieldsAsync(selector, query, cancellationToken);
    }

    #endregion

    #region Details Filler

    /// <summary>
    /// Asynchronously fills additional details for the specified response.
    /// </summary>
    /// <typeparam name="TResponse">
    /// The type of the response.
    /// </typeparam>
    /// <param name="response">
    /// The response whose additional details to be filled.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// A task representing the operation.
    /// </returns>
    protected virtual Task FillAdditionalDetailsAsync<TResponse>(TResponse response, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId> { return Task.CompletedTask; }

    /// <summary>
    /// Asynchronously fills additional details for the specified responses.
    /// </summary>
    /// <typeparam name="TResponse">
    /// The type of the response.
    /// </typeparam>
    /// <param name="responses">
    /// The responses whose additional details to be filled.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// A task representing the operation.
    /// </returns>
    protected virtual Task FillAdditionalDetailsAsync<TResponse>(IEnumerable<TResponse> responses, CancellationToken cancellationToken = default)
        where TResponse : BaseResponse<TEntity, TEntityId> { return Task.CompletedTask; }

    #endregion
}
