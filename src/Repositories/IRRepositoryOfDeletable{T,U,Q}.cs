/*
 * Extends the read repository for deletable entities with FindEvenIfDeleted lookups by id and
 * paged GetAll listings, each in synchronous and asynchronous form.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface IRRepositoryOfDeletable<T, U, Q> :
    IRRepository<T, U, Q> where T : IDeletableEntity<U> where Q : GetQuery<T, U>
{
    T FindEvenIfDeleted(U id);

    Task<T> FindEvenIfDeletedAsync(U id);

    /// <summary>
    /// limit falls back to 25 when the caller leaves it out.
    /// </summary>
    IEnumerable<T> GetAll(int offset, int limit = 25);

    Task<IEnumerable<T>> GetAllAsync(int offset, int limit = 25);
}
