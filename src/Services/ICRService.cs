using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Services;

/// <summary>
/// Create and read service.
/// </summary>
public interface ICRService<TEntity, TEntityId>
    : ICService<TEntity, TEntityId>, IRService<TEntity, TEntityId>
    where TEntity : IEntity<TEntityId>
{
}
