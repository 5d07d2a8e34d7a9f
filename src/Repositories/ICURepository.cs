/*
 * Combines create and update repository contracts, redeclaring SaveChangesAsync so that a single
 * member answers here.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface ICURepository<T, U> : ICRepository<T, U>, IURepository<T, U>
    where T : IEntity<U>
{
    new Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
