/*
 * Base for create payloads that turn themselves into a new entity through GetEntity.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.DTOs.Requests;

public abstract class AddRequest<TEntity, TEntityId>
    where TEntity : IEntity<TEntityId>
{
    public abstract TEntity GetEntity();
}
