using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

/// <summary>
/// Update-side repository contract with single and batch update. SaveChangesAsync is a separate
/// call that each combined interface redeclares.
/// </summary>
public interface IURepository<T, U>
    where T : IEntity<U>
{
    Task UpdateAsync(T t, CancellationToken cancellationToken = default);
    Task UpdateRangeAsync(IEnumerable<T> ts, CancellationToken cancellationToken = default);

    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
