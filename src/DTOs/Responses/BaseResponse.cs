/*
 * Base for response objects filled from one entity by Set. Get builds one new V per entity, in
 * input order.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.DTOs.Responses;

public abstract class BaseResponse<TEntity, TEntityId> where TEntity : IEntity<TEntityId>
{
    public abstract void Set(TEntity t);

    /// <summary>
    /// Reads no state of this instance, and an empty sequence yields an empty array.
    /// </summary>
    public virtual V[] Get<V>(IEnumerable<TEntity> t) where V : BaseResponse<TEntity, TEntityId>, new()
    {
        var list = new List<V>();
        foreach (var e in t) { var v = new V(); v.Set(e); list.Add(v); }
        return list.ToArray();
    }
}
