/*
 * Combines read, update and delete repository contracts for deletable entities, redeclaring
 * SaveChangesAsync to one member.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface IRUDRepository<TEntity, TEntityId> : IRURepository<TEntity, TEntityId>,
    IRRepository<TEntity, TEntityId>, IURepository<TEntity, TEntityId>, IDRepository<TEntity, TEntityId>
    where TEntity : IDeletableEntity<TEntityId>
{
    new Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
