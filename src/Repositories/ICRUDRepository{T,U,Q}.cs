/*
 * Declares the full repository contract for deletable entities by joining the read, create, update
 * and delete contracts, and redeclares both commit methods.
 */
using System.Threading.Tasks;
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface ICRUDRepository<T, U, Q> :
    ICRURepository<T, U, Q>, ICRepository<T, U>, IURepository<T, U>, IDRepository<T, U> where Q : GetQuery<T, U>
    where T : IDeletableEntity<U>
{
    int SaveChanges();

    Task<int> SaveChangesAsync();
}
