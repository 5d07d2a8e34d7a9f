/*
 * Deletion service contract for deletable entities. It mirrors IDRepository's Delete and Remove
 * operations, for single entities and batches, and has its own SaveChangesAsync.
 */
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;

namespace Melrinix.X.Common.Core.Services;

public interface IDService<T, U> where T : IDeletableEntity<U>
{
    Task DeleteAsync(T t, CancellationToken cancellationToken = default);
    Task DeleteRangeAsync(IEnumerable<T> ts, CancellationToken cancellationToken = default);
    Task RemoveAsync(T t, CancellationToken cancellationToken = default);
    Task RemoveRangeAsync(IEnumerable<T> ts, CancellationToken cancellationToken = default);
    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
