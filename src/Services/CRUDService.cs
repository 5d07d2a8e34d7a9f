/*
 * Adds delete and remove operations to the create/read/update service by casting the inherited
 * Repo to repository interfaces and forwarding each call. The request-based overloads first
 * validate any requests that implement IValidatable, then look up entities by Id and pass those
 * found to the entity-based methods. Ids with no matching entity are skipped without error. The
 * casts succeed only if the repository given to the constructor implements the cast interfaces.
 */
using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Threading;

namespace Melrinix.X.Common.Core.Services
{
	public class CRUDService<TEntity, TEntityId> : CRUService<TEntity, TEntityId>, ICRUDService<TEntity, TEntityId>
		where TEntity : IDeletableEntity<TEntityId>
	{
		public CRUDService(ICRUDRepository<TEntity, TEntityId> repo) : base(repo) { }

		/// <summary>
		/// Entity-based methods forward straight to the repository with no validation or lookup.
		/// </summary>
		public virtual Task DeleteAsync(TEntity t, CancellationToken cancellationToken = default)
			=> ((IDRepository<TEntity, TEntityId>)Repo).DeleteAsync(t, cancellationToken);

		public virtual Task DeleteRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default)
			=> ((IDRepository<TEntity, TEntityId>)Repo).DeleteRangeAsync(ts, cancellationToken);

		public virtual Task RemoveAsync(TEntity t, CancellationToken cancellationToken = default)
			 => ((IDRepository<TEntity, TEntityId>)Repo).RemoveAsync(t, cancellationToken);

		public virtual Task RemoveRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default)
			=> ((IDRepository<TEntity, TEntityId>)Repo).RemoveRangeAsync(ts, cancellationToken);

		/// <summary>
		/// Each explicit SaveChangesAsync forwards to the save method of the matching repository
		/// interface, so the save reaches the repository whichever service interface the caller
		/// holds.
		/// </summary>
		Task<int> ICService<TEntity, TEntityId>.SaveChangesAsync(CancellationToken cancellationToken) => ((ICRepository<TEntity, TEntityId>)Repo).SaveChangesAsync(cancellationToken);

		Task<int> ICRUDService<TEntity, TEntityId>.SaveChangesAsync(CancellationToken cancellationToken) => ((ICRepository<TEntity, TEntityId>)Repo).SaveChangesAsync(cancellationToken);

		Task<int> IUService<TEntity, TEntityId>.SaveChangesAsync(CancellationToken cancellationToken) => ((IURepository<TEntity, TEntityId>)Repo).SaveChangesAsync(cancellationToken);

		Task<int> IDService<TEntity, TEntityId>.SaveChangesAsync(CancellationToken cancellationToken) => ((IDRepository<TEntity, TEntityId>)Repo).SaveChangesAsync(cancellationToken);

		public virtual async Task DeleteAsync<TRequest>(TRequest t, CancellationToken cancellationToken = default) where TRequest : DeleteRequest<TEntity, TEntityId>
		{
			if (t is IValidatable validatable)
				await ValidateAsync(validatable, cancellationToken);

			if (await FindAsync(x => x.Id.Equals(t.Id), cancellationToken) is { } entity)
			{
				// The request acts on the found entity before the entity-based delete runs.
				t.Delete(entity);
				await DeleteAsync(entity, cancellationToken);
			}
		}

		public virtual async Task DeleteRangeAsync<TRequest>(IEnumerable<TRequest> ts, CancellationToken cancellationToken = default) where TRequest : DeleteRequest<TEntity, TEntityId>
		{
			// As in the single delete, each request is validated when its runtime type implements
			// IValidatable. The whole batch is validated before any lookup.
			if (ts.Any(x => x is IValidatable))
				await ValidateAsync(ts.OfType<IValidatable>(), cancellationToken);

			// Duplicate request Ids make ToDictionary throw before any lookup, so two requests
			// with Id 5 fail the whole batch.
			var dtos = ts.ToDictionary(x => x.Id, x => x);
			var ids = dtos.Keys.ToArray();

			// The request count is passed as the size limit, so three ids ask for at most three
			// entities.
			var entities = (await GetFilteredAsync(x => ids.Contains(x.Id), 0, dtos.Count, cancellationToken)).ToDictionary(x => x.Id, x => x);

			foreach (var (id, t) in dtos)
				if (entities.TryGetValue(t.Id, out var entity))
					t.Delete(entity);
			// The repository call is skipped when no entity matched.
			if (entities.Count > 0)
				await DeleteRangeAsync(entities.Values, cancellationToken);
		}

		public virtual async Task RemoveAsync<TRequest>(TRequest t, CancellationToken cancellationToken = default) where TRequest : DeleteRequest<TEntity, TEntityId>
		{
			if (t is IValidatable validatable)
				await ValidateAsync(validatable, cancellationToken);

			// Unlike DeleteAsync, the request's Delete is not called before removal.
			if (await FindAsync(x => x.Id.Equals(t.Id), cancellationToken) is { } entity)
				await RemoveAsync(entity, cancellationToken);
		}

		public virtual async Task RemoveRangeAsync<TRequest>(IEnumerable<TRequest> ts, CancellationToken cancellationToken = default) where TRequest : DeleteRequest<TEntity, TEntityId>
		{
			if (ts.Any(x => x is IValidatable))
				await ValidateAsync(ts.OfType<IValidatable>(), cancellationToken);

			// There is no dictionary here, so duplicate Ids do not throw. For ids {5, 5}, the
			// lookup asks for up to two entities.
			var ids = ts.Select(x => x.Id).ToArray();

			var entities = await GetFilteredAsync(x => ids.Contains(x.Id), 0, ids.Length, cancellationToken);

			// An empty result skips the repository call.
			if (entities.Any())
				await RemoveRangeAsync(entities, cancellationToken);
		}
	}
}
