using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.DTOs.Requests;

/// <summary>
/// Request naming the entity to delete by Id; a subclass acts on the entity before it is deleted.
/// </summary>
public abstract class DeleteRequest<TEntity, TEntityId>
    where TEntity : IDeletableEntity<TEntityId>
{
    public TEntityId Id { get; set; } = default!;

    public abstract void Delete(TEntity t);
}
