/*
 * Adds two deletion paths, Delete and Remove, to the inherited read/update service. Each path
 * takes either entities or DeleteRequest objects. Entity overloads check their input for null and
 * forward it to Repo, cast to IDRepository. Request overloads first validate requests whose
 * runtime type implements IValidatable. They then load the entities by Id through the inherited
 * FindAsync or GetFilteredAsync and pass them to the entity overloads. Ids with no stored entity
 * are skipped without error.
 */
using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Melrinix.X.Common.Core.Services;

public class RUDService  <TEntity, TEntityId> : 
    RUService<TEntity, TEntityId>,IRUDService < TEntity, TEntityId>   where TEntity : IDeletableEntity<TEntityId>
{
    
    public RUDService(IRUDRepository<TEntity, TEntityId> repo) : base(repo)
    {
        
    }

    #region Delete

    public virtual async Task DeleteAsync(TEntity t, CancellationToken cancellationToken = default)
    {
        if (t is null) { throw new ArgumentNullException(nameof(t)); }
        await ((IDRepository<TEntity, TEntityId>)Repo).DeleteAsync(t, cancellationToken).ConfigureAwait(false);
    }

    public virtual async Task DeleteRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default)
    {
        // A null collection, an empty one or one holding any null element all throw
        // ArgumentNullException. An empty batch is rejected rather than treated as a no-op.
        if (ts is null || !ts.Any() || ts.Any(t => t is null)) { throw new ArgumentNullException(nameof(ts)); }
        await ((IDRepository<TEntity, TEntityId>)Repo).DeleteRangeAsync(ts, cancellationToken).ConfigureAwait(false);
    }


    public virtual async Task DeleteAsync<TRequest>(TRequest t,  CancellationToken cancellationToken=default)
        where TRequest : DeleteRequest<TEntity, TEntityId>
    {
        if (t is IValidatable validatable)
        {
            await ValidateAsync(validatable, cancellationToken);
        }
        // An Id with no stored entity returns quietly, so deleting an unknown Id is a no-op.
        var item = await FindAsync(x => x.Id.Equals(t.Id), cancellationToken);
        if (item is null)
        {
            return;
        }

        // The request's Delete runs on the loaded entity before it is persisted, so the request
        // can change the entity first.
        t.Delete(item);
        await DeleteAsync(item, cancellationToken);
    }

    public virtual async Task DeleteRangeAsync<TRequest>(IEnumerable<TRequest> ts, CancellationToken cancellationToken=default)
        where TRequest :DeleteRequest<TEntity, TEntityId>
    {
        // As in the single delete, each request is validated when its runtime type implements
        // IValidatable.
        if (ts.Any(x => x is IValidatable))
        {
            await ValidateAsync(ts.OfType<IValidatable>(), cancellationToken);
        }
        // ToDictionary throws ArgumentException on duplicate Ids. For example, two requests with
        // Id 5 fail here before any query runs.
        var mapped = ts.ToDictionary(x => x.Id, x => x);
        var ids = mapped.Keys.ToArray();

        // The loaded entities are keyed by Id so each request can be matched to its entity in the
        // loop below.
        var items=(await GetFilteredAsync(x => ids.Contains(x.Id), 0, mapped.Count,cancellationToken))
            .ToDictionary(x=>x.Id,x=>x);

        foreach (var (id, tRequest) in mapped)
        {
            if (items.TryGetValue(tRequest.Id, out var item))
            {
                tRequest.Delete(item);
            }
        }

        // Skipped when nothing matched, because the entity overload throws on an empty collection.
        if (items.Count > 0)
        {
            await DeleteRangeAsync(items.Values, cancellationToken);
        }
    }
    #endregion

    #region Remove

    public virtual async Task RemoveAsync(TEntity t , CancellationToken cancellationToken = default)
    {
        if (t is null) { throw new ArgumentNullException(nameof(t)); }
        await ((IDRepository<TEntity, TEntityId>)Repo).RemoveAsync(t, cancellationToken).ConfigureAwait(false);
    }

    public virtual async Task RemoveRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default)
    {
        if (ts is null || !ts.Any() || ts.Any(t => t is null)) { throw new ArgumentNullException(nameof(ts)); }
        await ((IDRepository<TEntity, TEntityId>)Repo).RemoveRangeAsync(ts, cancellationToken).ConfigureAwait(false);
    }

    public virtual async Task RemoveAsync<TRequest>(TRequest t, CancellationToken cancellationToken = default)
        where TRequest : DeleteRequest<TEntity, TEntityId>
    {
        if (t is IValidatable validatable)
        {
            await ValidateAsync(validatable, cancellationToken);
        }

        var item = await FindAsync(x => x.Id.Equals(t.Id), cancellationToken);
        if (item is null)
        {
            return;
        }

        // Unlike the Delete path, the request's Delete is never called, so the entity is removed
        // exactly as it was found.
        await RemoveAsync(item, cancellationToken);
    }

    public virtual async Task RemoveRangeAsync<TRequest>(IEnumerable<TRequest> ts, CancellationToken cancellationToken = default)
        where TRequest : DeleteRequest<TEntity, TEntityId>
    {
        if (ts.Any(x => x is IValidatable))
        {
            await ValidateAsync(ts.OfType<IValidatable>(),cancellationToken);
        }

        // No dictionary is built here, so duplicate Ids do not throw. ids.Length counts the
        // duplicates, so Ids [5, 5] give 2.
        var ids = ts.Select(x => x.Id).ToArray();
        var items = await GetFilteredAsync(x => ids.Contains(x.Id), 0, ids.Length, cancellationToken);
        // Guards against the empty-collection exception thrown by the entity overload of
        // RemoveRangeAsync.
        if (items.Any())
        {
            await RemoveRangeAsync(items, cancellationToken);
        }
    }
    #endregion

}
