using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Services;

/// <summary>
/// Update service; updates are stored by SaveChangesAsync.
/// </summary>
public interface IUService<T, U> where T : IEntity<U>
{
    Task UpdateAsync(T t, CancellationToken cancellationToken = default);
    Task UpdateRangeAsync(IEnumerable<T> ts, CancellationToken cancellationToken = default);
    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
