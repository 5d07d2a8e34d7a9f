/*
 * Repository contract for create, read and update without delete, so it accepts any IEntity.
 * SaveChangesAsync is redeclared with new to give one member here.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface ICRURepository<TEntity, TEntityId>
    : ICRRepository<TEntity, TEntityId>, ICRepository<TEntity, TEntityId>,
    IRRepository<TEntity, TEntityId>, IURepository<TEntity, TEntityId>
    where TEntity : IEntity<TEntityId>
{
    new Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
