/*
 * Adds read operations for deletable entities on top of the general read service: id lookups named
 * FindEvenIfDeleted and paged GetAll listings. Each method forwards to the stored repository, cast
 * to IRRepositoryOfDeletable. Every method is virtual, so a subclass can change the behaviour
 * before or after the repository call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;

namespace Melrinix.X.Common.Core.Services;

public abstract class RServiceOfDeletable<T, U, Q> :
    RService<T, U, Q>,
    IRServiceOfDeletable<T, U, Q> where T : IDeletableEntity<U>
    where Q : GetQuery<T, U>
{
    /// <summary>
    /// Only an IRRepositoryOfDeletable is accepted, so the casts of Repo in the methods below
    /// always succeed.
    /// </summary>
    protected RServiceOfDeletable(IRRepositoryOfDeletable<T, U, Q> repo) : base(repo)
    {
    }

    public virtual T FindEvenIfDeleted(U id) => ((IRRepositoryOfDeletable<T, U, Q>)Repo).FindEvenIfDeleted(id);

    /// <summary>
    /// offset and limit are passed on unchanged, with limit falling back to 25.
    /// </summary>
    public virtual IEnumerable<T> GetAll(int offset, int limit = 25) =>
        ((IRRepositoryOfDeletable<T, U, Q>)Repo).GetAll(offset, limit);

    public virtual async Task<T> FindEvenIfDeletedAsync(U id) =>
        await ((IRRepositoryOfDeletable<T, U, Q>)Repo).FindEvenIfDeletedAsync(id).ConfigureAwait(false);

    public virtual async Task<IEnumerable<T>> GetAllAsync(int offset, int limit = 25) =>
        await ((IRRepositoryOfDeletable<T, U, Q>)Repo).GetAllAsync(offset, limit).ConfigureAwait(false);
}
