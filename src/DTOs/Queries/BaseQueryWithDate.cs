/*
 * Narrows and orders a queryable of entities that carry a creation timestamp. GetFiltered adds
 * optional lower and upper bounds on CreatedAt, and CompareDatesOnly decides whether they are
 * matched by calendar date or by exact instant. GetSorted starts from InitialSort, chains one
 * OrderBy or ThenBy per recognised column in the comma-separated Sort string, and falls back to
 * CreatedAt ascending when nothing else orders the query.
 */
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Extensions;
using System.Linq.Expressions;
using System.Reflection;

namespace Melrinix.X.Common.Core.DTOs.Queries;

public abstract class BaseQueryWithDate<TEntity, TEntityId>
    : GetQuery<TEntity, TEntityId>
    where TEntity : IEntity<TEntityId>, IHasCreatedAt
{
    public DateTimeOffset? CreatedAtGTE { get; set; }
    public DateTimeOffset? CreatedAtLTE { get; set; }

    /// <summary>
    /// Defaults to true, so bounds compare dates: the bound is converted to UTC before truncation,
    /// e.g. 01:00 at +03:00 becomes 22:00 UTC, so the previous day is compared.
    /// </summary>
    public bool CompareDatesOnly { get; set; } = true;

    /// <summary>
    /// Within each pair the two conditions are mutually exclusive, so at most one lower-bound and
    /// one upper-bound predicate can be selected.
    /// </summary>
    public override IQueryable<TEntity> GetFiltered(IQueryable<TEntity> queryable)
        => queryable
            .ConditionalWhere(
                CreatedAtGTE.HasValue && CompareDatesOnly,
                x => x.CreatedAt.Date >= CreatedAtGTE.Value.UtcDateTime.Date)
            .ConditionalWhere(
                CreatedAtGTE.HasValue && !CompareDatesOnly,
                x => x.CreatedAt >= CreatedAtGTE.Value)
            .ConditionalWhere(
                CreatedAtLTE.HasValue && CompareDatesOnly,
                x => x.CreatedAt.Date <= CreatedAtLTE.Value.UtcDateTime.Date)
            .ConditionalWhere(
                CreatedAtLTE.HasValue && !CompareDatesOnly,
                x => x.CreatedAt <= CreatedAtLTE.Value);

    public override IOrderedQueryable<TEntity> GetSorted(IQueryable<TEntity> queryable)
    {
        // Keys are lower-cased, so ToDictionary throws if two public properties share a name that
        // differs only by case.
        var properties = typeof(TEntity)
            .GetProperties()
            .ToDictionary(x => x.Name.ToLower());

        // InitialSort may return null; when it doesn't, the Sort columns are appended to it as
        // ThenBy keys.
        IOrderedQueryable<TEntity>? orderedQuery = InitialSort(queryable);
        if (string.IsNullOrWhiteSpace(Sort))
            return orderedQuery ?? queryable.OrderBy(x => x.CreatedAt);

        foreach (var x in Sort.Split(','))
        {
            // A leading hyphen means descending. For "-createdAt,name" the result is CreatedAt
            // descending, then Name ascending.
            var desc = x.StartsWith("-");
            // Every hyphen is removed, not only the leading one, and surrounding spaces are kept,
            // so " name" finds no property.
            var colName = x.Replace("-", "").ToLower();
            var prop = properties.GetValueOrDefault(colName);
            // Unknown columns are skipped silently.
            if (prop == null) continue;

            var obj = Expression.Parameter(queryable.ElementType, "");
            var property = Expression.Property(obj, prop.Name);
            var orderLambda = Expression.Lambda(property, obj);

            if (orderedQuery == null)
            {
                // The type arguments pick Queryable.OrderBy<TSource, TKey>, and Quote passes the
                // lambda as an expression for the provider.
                var callExp = Expression.Call(typeof(Queryable),
                    desc ? "OrderByDescending" : "OrderBy",
                    new[] { queryable.ElementType, property.Type },
                    queryable.Expression,
                    Expression.Quote(orderLambda));

                orderedQuery = queryable.Provider.CreateQuery<TEntity>(callExp) as IOrderedQueryable<TEntity>;
            }
            else
            {
                var callExp = Expression.Call(typeof(Queryable),
                    desc ? "ThenByDescending" : "ThenBy",
                    new[] { queryable.ElementType, property.Type },
                    orderedQuery.Expression,
                    Expression.Quote(orderLambda));

                orderedQuery = orderedQuery.Provider.CreateQuery<TEntity>(callExp) as IOrderedQueryable<TEntity>;
            }
        }

        // Also reached when every Sort column was unknown and InitialSort returned null.
        return orderedQuery ?? queryable.OrderBy(x => x.CreatedAt);
    }
}
