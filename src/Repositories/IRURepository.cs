/*
 * Combines read and update repository contracts, redeclaring SaveChangesAsync.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface IRURepository<T, U> : IRRepository<T, U>, IURepository<T, U> where T : IEntity<U>
{
    new Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
