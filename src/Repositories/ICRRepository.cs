/*
 * Combines the read and create repository contracts. SaveChangesAsync is redeclared with new, so
 * calls through this interface bind to one member.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface ICRRepository<TEntity, TEntityId>
    : IRRepository<TEntity, TEntityId>, ICRepository<TEntity, TEntityId>
    where TEntity : IEntity<TEntityId>
{
    new Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
