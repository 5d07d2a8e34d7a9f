using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Services;

/// <summary>
/// Read service for deletable entities, with reads that include records marked deleted.
/// </summary>
public interface IRServiceOfDeletable<T, U> : IRService<T, U> where T : IDeletableEntity<U>
{
    Task<T>? FindEvenIfDeletedAsync(U id, CancellationToken cancellationToken = default);
    Task<T[]> GetAllAsync(int offset, int limit = 25, CancellationToken cancellationToken = default);
}
