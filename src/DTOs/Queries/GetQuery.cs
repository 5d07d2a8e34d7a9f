using Melrinix.X.Common.Core.Entities;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq.Expressions;
using System.Linq;


namespace Melrinix.X.Common.Core.DTOs.Queries
{
    public interface IGetQuery
    {

        /// <summary>
        /// Query search parameters
        /// </summary>
        string Query { get; set; }
        /// <summary>
        /// Sort parameters
        /// </summary>
        string Sort { get; set; }
        /// <summary>
        /// Number of skipped entities
        /// </summary>
        int Offset { get; set; }
        /// <summary>
        /// Number of taken entities
        /// </summary>
        int Limit { get; set; }
        /// <summary>
        /// Gets filtered queryable
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="queryable"></param>
        /// <returns></returns>
        IQueryable<TEntity> GetFiltered<TEntity>(IQueryable<TEntity> queryable) where TEntity : class, IEntity;
        /// <summary>
        /// Gets sorted queryable
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="queryable"></param>
        /// <returns></returns>
        IOrderedQueryable<TEntity> GetSorted<TEntity>(IQueryable<TEntity> queryable) where TEntity : class, IEntity;
        /// <summary>
        /// Gets skipped queryable
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="queryable"></param>
        /// <returns></returns>
        IQueryable<TEntity> GetSkipped<TEntity>(IQueryable<TEntity> queryable) where TEntity : class, IEntity;
    }

    /// <summary>
    /// Subclasses supply filtering and an optional base ordering; sorting and paging are shared
    /// here.
    /// </summary>
    public abstract class GetQuery : IGetQuery
    {
        protected GetQuery()
        {
        }

        /// <summary>
        /// Query search parameters
        /// </summary>
        public string Query { get; set; }
        /// <summary>
        /// Sort parameters
        /// </summary>
        public string Sort { get; set; }
        /// <summary>
        /// Number of skipped entities
        /// </summary>
        public int Offset { get; set; }
        /// <summary>
        /// Number of taken entities
        /// </summary>
        public int Limit { get; set; } = 25;


        /// <summary>
        /// Sorts entity using <see cref="Sort"/>
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="queryable"></param>
        /// <returns></returns>
        public virtual IOrderedQueryable<TEntity> GetSorted<TEntity>(IQueryable<TEntity> queryable) where TEntity : class, IEntity
        {
            // Perform initial sorting
            IOrderedQueryable<TEntity> orderedQueryable = this.InitialSort(queryable);

            // Get properties of the original entity type
            var properties = typeof(TEntity)
                .GetProperties()
                .ToDictionary(x => x.Name.ToLowerInvariant(), x => x);

            // A type with no public properties cannot be sorted by Sort; the InitialSort ordering is
            // returned, else the plain queryable only if it is already ordered.
            if (properties.Count < 1)
                return orderedQueryable ?? queryable as IOrderedQueryable<TEntity> ?? throw new InvalidOperationException("No properties found for sorting");

            // An empty sort defaults to "id" only for entities implementing IEntity<>; it writes
            // back into Sort, so later calls on this instance see "id". Other entities keep the
            // InitialSort ordering.
            if (string.IsNullOrWhiteSpace(this.Sort))
            {
                if (typeof(TEntity).GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEntity<>)))
                    this.Sort = "id";
                else
                    return orderedQueryable ?? queryable as IOrderedQueryable<TEntity> ?? throw new InvalidOperationException("No properties found for sorting");
            }

            // Iterate through the sorting parameters
            foreach (var order in this.Sort.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                // Determine sort direction
                var desc = order.StartsWith('-');
                // Every "-" is stripped, not only a leading one, so "a-b" is looked up as "ab".
                // Matching is case-insensitive because both sides are lowered.
                var property = order.Replace("-", "").ToLowerInvariant();

                // Check if the property exists in the entity
                if (!string.IsNullOrWhiteSpace(property))
                {
                    // Unknown property names are skipped silently rather than failing the request,
                    // so "name,bogus" sorts by name only.
                    if (properties.GetValueOrDefault(property) is { } propertyInfo)
                    {
                        // Create lambda: x => x.Column
                        var parameter = Expression.Parameter(queryable.ElementType, string.Empty);
                        var propertyAccess = Expression.Property(parameter, propertyInfo.Name);
                        var lambda = Expression.Lambda(propertyAccess, parameter);

                        // Determine if existing ordering exists
                        if (orderedQueryable == null)
                        {
                            // First sorting operation
                            var methodCall = Expression.Call(
                                typeof(Queryable),
                                desc ? nameof(Queryable.OrderByDescending) : nameof(Queryable.OrderBy),
                                [queryable.ElementType, propertyAccess.Type],
                                queryable.Expression,
                                Expression.Quote(lambda)
                            );

                            // The result is an IOrderedQueryable only when the provider builds one
                            // from an OrderBy call; otherwise this becomes null and the next key
                            // starts a fresh OrderBy.
                            orderedQueryable = queryable.Provider.CreateQuery<TEntity>(methodCall)
                                as IOrderedQueryable<TEntity>;
                        }
                        else
                        {
                            // Subsequent sorting: use ThenBy / ThenByDescending
                            var methodCall = Expression.Call(
                                typeof(Queryable),
                                desc ? nameof(Queryable.ThenByDescending) : nameof(Queryable.ThenBy),
                                [queryable.ElementType, propertyAccess.Type],
                                orderedQueryable.Expression,
                                Expression.Quote(lambda)
                            );

                            // ThenBy is chained onto the existing ordering, so the key order in
                            // Sort is the priority order: "-date,id" sorts by date descending,
                            // then id ascending.
                            orderedQueryable = orderedQueryable.Provider.CreateQuery<TEntity>(methodCall)
                                as IOrderedQueryable<TEntity>;
                        }
                    }
                }
            }
            // Throws when no key matched and InitialSort gave no ordering, so a Sort naming only
            // unknown properties makes the call fail.
            return orderedQueryable ?? throw new InvalidOperationException("No properties found for sorting");
        }


        /// <summary>
        /// Filters entity default implementation do nothing
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="queryable"></param>
        /// <returns></returns>
        public virtual IQueryable<TEntity> GetFiltered<TEntity>(IQueryable<TEntity> queryable) where TEntity : class, IEntity
        {
            // Subclasses override this to apply Query; the base leaves the queryable unchanged.
            return queryable;
        }

        public virtual IQueryable<TEntity> GetSkipped<TEntity>(IQueryable<TEntity> queryable) where TEntity : class, IEntity
        {
            // Negative offsets are treated as 0.
            var offset = this.Offset > -1 ? this.Offset : 0;
            // Limits outside 1..100 fall back to 25, so 0 gives 25 and 500 also gives 25, never
            // 100.
            var limit = this.Limit > 0 && this.Limit < 101 ? this.Limit : 25;

            // Skip and Take run on whatever order the queryable has, so callers should sort first
            // for stable pages.
            return queryable
                .Skip(offset)
                .Take(limit);
        }

        /// <summary>
        /// Override to return a base ordering; GetSorted then adds the Sort keys with ThenBy after
        /// it.
        /// </summary>
        protected virtual IOrderedQueryable<TEntity> InitialSort<TEntity>(IQueryable<TEntity> queryable) where TEntity : class, IEntity
            => null;
    }

    /// <summary>
    /// Query for one entity type: subclasses supply the sorting, and may filter or give a base
    /// ordering.
    /// </summary>
    public abstract class GetQuery<TEntity, TEntityId> : GetQuery
        where TEntity : IEntity<TEntityId>
    {
        /// <summary>
        /// Filters the queryable; the base leaves it unchanged.
        /// </summary>
        public virtual IQueryable<TEntity> GetFiltered(IQueryable<TEntity> queryable) => queryable;

        /// <summary>
        /// Sorts the queryable.
        /// </summary>
        public abstract IOrderedQueryable<TEntity> GetSorted(IQueryable<TEntity> queryable);

        /// <summary>
        /// Override to return a base ordering that GetSorted builds on.
        /// </summary>
        protected virtual IOrderedQueryable<TEntity>? InitialSort(IQueryable<TEntity> queryable) => null;
    }
}
