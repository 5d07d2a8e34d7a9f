using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.DTOs.Requests;

/// <summary>
/// Request that a subclass applies to the stored entity with the same Id.
/// </summary>
public abstract class UpdateRequest<TEntity, TEntityId>
    where TEntity : IEntity<TEntityId>
{
    public TEntityId Id { get; set; } = default!;

    public abstract void Update(TEntity t);
}
