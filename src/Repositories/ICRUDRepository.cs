/*
 * Full repository contract combining create, read, update and delete. It is limited to deletable
 * entities because IDRepository requires them, and it redeclares SaveChangesAsync so calls through
 * it resolve to one member.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface ICRUDRepository<TEntity, TEntityId>
    : ICRURepository<TEntity, TEntityId>, ICRRepository<TEntity, TEntityId>,
    IRRepository<TEntity, TEntityId>, ICRepository<TEntity, TEntityId>,
    IURepository<TEntity, TEntityId>, IDRepository<TEntity, TEntityId>
    where TEntity : IDeletableEntity<TEntityId>
{
    new Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
