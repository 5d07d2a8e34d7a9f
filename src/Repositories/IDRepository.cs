/*
 * Deletion contract limited to IDeletableEntity types. It offers Delete and Remove, each for a
 * single entity and for a batch, plus its own SaveChangesAsync, which combined interfaces
 * redeclare.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface IDRepository<TEntity, TEntityId> where TEntity : IDeletableEntity<TEntityId>
{
    Task DeleteAsync(TEntity t, CancellationToken cancellationToken = default);
    Task DeleteRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default);
    Task RemoveAsync(TEntity t, CancellationToken cancellationToken = default);
    Task RemoveRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default);

    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
