using System.Linq.Expressions;

namespace Melrinix.X.Common.Core.Extensions;

public static class QueryableExtensions
{
    /// <summary>
    /// Applies the predicate only when the condition is true; otherwise the queryable is returned
    /// unchanged.
    /// </summary>
    public static IQueryable<T> ConditionalWhere<T>(this IQueryable<T> queryable, bool condition, Expression<Func<T, bool>> predicate)
        => condition ? queryable.Where(predicate) : queryable;
}
