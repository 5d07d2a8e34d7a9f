/*
 * Create-side repository contract with single and batch add. SaveChangesAsync is a separate call,
 * and each combined interface redeclares it.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface ICRepository<T, U>
    where T : IEntity<U>
{
    Task AddAsync(T t, CancellationToken cancellationToken = default);
    Task AddRangeAsync(IEnumerable<T> ts, CancellationToken cancellationToken = default);

    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
