/*
 * Adds update operations on top of the base read/create service. Entity overloads null-check their
 * input and pass it straight to the repository, cast to IURepository. Request overloads follow
 * these steps: validate any request that implements IValidatable, load the stored entities by Id,
 * let each request apply its changes through Update, then save through the entity overloads. Each
 * request overload comes in a pair: one returns the updated entities, and the other wraps each
 * entity in a new TResponse via Set and then awaits FillAdditionalDetailsAsync.
 */
using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.DTOs.Responses;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Melrinix.X.Common.Core.Services
{
    public class CRUService<TEntity, TEntityId>(ICRURepository<TEntity, TEntityId> repo) : CRService<TEntity, TEntityId>(repo), ICRUService<TEntity, TEntityId> where TEntity : IEntity<TEntityId>
    {
        public virtual Task UpdateAsync(TEntity t, CancellationToken cancellationToken = default)
        {
            ArgumentNullException.ThrowIfNull(t);

            return ((IURepository<TEntity, TEntityId>)Repo).UpdateAsync(t, cancellationToken);
        }

        public async virtual Task<TResponse> UpdateAsync<TResponse, TRequest>(TRequest r, CancellationToken cancellationToken = default) where TResponse : BaseResponse<TEntity, TEntityId>, new()
                                                                                                                                          where TRequest : UpdateRequest<TEntity, TEntityId>
        {
            if (r is IValidatable validatable)
            {
                await ValidateAsync(validatable, cancellationToken).ConfigureAwait(false);
            }

            // Validation runs before the lookup, so an invalid request never reaches the
            // repository.
            var entity = await FindAsync(x => x.Id!.Equals(r.Id), cancellationToken);

            if (entity is null)
            {
                // A missing Id yields null rather than an exception, so callers must check the
                // result.
                return default!;
            }

            // The request writes its changes into the loaded entity, and that same instance is
            // what gets saved and mapped.
            r.Update(entity);

            await UpdateAsync(entity, cancellationToken);

            var response = new TResponse();

            response.Set(entity);

            await FillAdditionalDetailsAsync(response, cancellationToken);

            return response;
        }

        public virtual Task UpdateRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default)
        {
            // The input is enumerated once into an array, reusing it when it already is one; an
            // empty sequence or any null element throws ArgumentNullException.
            var arr = ts as TEntity[] ?? [.. ts];
            if (arr is null || !arr.Any() || arr.Any(t => t is null))
            {
                throw new ArgumentNullException(nameof(ts));
            }

            return ((IURepository<TEntity, TEntityId>)Repo).UpdateRangeAsync(arr, cancellationToken);
        }

        public async virtual Task<TResponse[]> UpdateRangeAsync<TResponse, TRequest>(IEnumerable<TRequest> r, CancellationToken cancellationToken = default) where TResponse : BaseResponse<TEntity, TEntityId>, new()
                                                                                                                                              where TRequest : UpdateRequest<TEntity, TEntityId>
        {
            // Empty input returns at once, without validating or querying.
            if (!r.Any())
            {
                return [];
            }

            // As in the single update, each request is validated when its runtime type implements
            // IValidatable.
            if (r.Any(x => x is IValidatable))
            {
                await ValidateAsync(r.OfType<IValidatable>(), cancellationToken);
            }

            var ids = r.Select(x => x.Id);

            // Passes 0 and the request count, so three requests pass 0 and 3.
            var entities = await GetFilteredAsync(x => ids.Contains(x.Id), 0, r.Count(), cancellationToken);

            // ToDictionary throws if two loaded entities share an Id.
            var dic = entities.ToDictionary(x => x.Id);

            foreach (var request in r)
            {

                // A request whose Id matched no entity throws KeyNotFoundException, unlike the
                // single update, which returns null. Duplicate request Ids apply in order to the
                // same entity.
                request.Update(dic[request.Id]);
            }

            // Each entity is saved once, even when several requests targeted it.
            await UpdateRangeAsync(dic.Values, cancellationToken);

            var list = new List<TResponse>();

            // Responses follow the dictionary's enumeration, not the order of the requests.
            foreach (var item in dic)
            {
                var response = new TResponse();

                response.Set(item.Value);

                list.Add(response);
            }

            // Extra details are filled in one call for the whole list, not per response.
            await FillAdditionalDetailsAsync(list, cancellationToken);

            return list.ToArray();
        }

        /// <summary>
        /// Same flow as the response overload above, but it returns the saved entity, or null when
        /// the Id is not found.
        /// </summary>
        public async virtual Task<TEntity> UpdateAsync<TRequest>(TRequest r, CancellationToken cancellationToken = default) where TRequest : UpdateRequest<TEntity, TEntityId>
        {
            if (r is IValidatable validatable)
            {
                await ValidateAsync(validatable, cancellationToken).ConfigureAwait(false);
            }

            var entity = await FindAsync(x => x.Id!.Equals(r.Id), cancellationToken);

            if (entity is null)
            {
                return default!;
            }

            r.Update(entity);

            await UpdateAsync(entity, cancellationToken);

            return entity;
        }

        public async virtual Task<TEntity[]> UpdateRangeAsync<TRequest>(IEnumerable<TRequest> r, CancellationToken cancellationToken = default) where TRequest : UpdateRequest<TEntity, TEntityId>
        {
            if (!r.Any())
            {
                return [];
            }

            if (r.Any(x => x is IValidatable))
            {
                await ValidateAsync(r.OfType<IValidatable>(), cancellationToken);
            }

            var ids = r.Select(x => x.Id);

            var entities = await GetFilteredAsync(x => ids.Contains(x.Id), 0, r.Count(), cancellationToken);

            var dic = entities.ToDictionary(x => x.Id);

            foreach (var request in r)
            {

                request.Update(dic[request.Id]);
            }

            await UpdateRangeAsync(dic.Values, cancellationToken);

            // Returns one entity per distinct Id, so duplicate requests yield fewer results than
            // were passed in.
            return dic.Values.ToArray();
        }
    }
}
