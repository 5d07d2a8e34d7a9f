/*
 * Declares a repository contract for entities that can be read, created and updated by joining
 * those contracts, and redeclares both commit methods.
 */
using System.Threading.Tasks;
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface ICRURepository<T, U, Q> :
    ICRRepository<T, U, Q>, IRRepository<T, U, Q>, ICRepository<T, U>, IURepository<T, U>
    where Q : GetQuery<T, U>
    where T : IEntity<U>
{
    int SaveChanges();

    Task<int> SaveChangesAsync();
}
