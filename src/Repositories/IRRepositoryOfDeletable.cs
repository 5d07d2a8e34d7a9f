/*
 * Read contract for deletable entities that adds a lookup by id that also finds deleted entities,
 * and offset-based paging.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface IRRepositoryOfDeletable<T, U> : IRRepository<T, U> where T : IDeletableEntity<U>
{
    Task<T> FindEvenIfDeletedAsync(U id, CancellationToken cancellationToken = default);

    /// <summary>
    /// When limit is omitted, a page holds 25 entities.
    /// </summary>
    Task<T[]> GetAllAsync(int offset, int limit = 25, CancellationToken cancellationToken = default);
}
