/*
 * Adds update operations on top of the create and read service by forwarding each call to the
 * stored repository, cast to ICRURepository. The class lists ICService and IUService again and
 * implements SaveChanges explicitly for those interfaces and for ICRUService. A commit is
 * therefore routed by the interface type the caller holds, and the commit call for ICRUService
 * goes through the IURepository view.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;

namespace Melrinix.X.Common.Core.Services;

public abstract class CRUService<T, U, Q> :
    CRService<T, U, Q>,
    ICRUService<T, U, Q>,
    ICService<T, U>,
    IUService<T, U>
        where T : IEntity<U>
        where Q : GetQuery<T, U>
{
    /// <summary>
    /// Accepting only ICRURepository makes the cast in each update method below succeed on the
    /// object stored by the base.
    /// </summary>
    protected CRUService(ICRURepository<T, U, Q> repo) : base(repo)
    {
    }

    /// <summary>
    /// Update and UpdateRange do no null or empty checks here; the argument goes to the repository
    /// as given.
    /// </summary>
    public virtual void Update(T t) => ((ICRURepository<T, U, Q>)Repo).Update(t);

    public virtual void UpdateRange(IEnumerable<T> ts) => ((ICRURepository<T, U, Q>)Repo).UpdateRange(ts);

    public virtual async Task UpdateAsync(T t) =>
        await ((ICRURepository<T, U, Q>)Repo).UpdateAsync(t).ConfigureAwait(false);

    public virtual async Task UpdateRangeAsync(IEnumerable<T> ts) =>
        await ((ICRURepository<T, U, Q>)Repo).UpdateRangeAsync(ts).ConfigureAwait(false);


    /// <summary>
    /// Listing ICService again in the base list re-implements it, so these explicit members take
    /// over from the public SaveChanges on CRService for callers holding an ICService.
    /// </summary>
    async Task<int> ICService<T, U>.SaveChangesAsync() =>
        await ((ICRepository<T, U>)Repo).SaveChangesAsync().ConfigureAwait(false);

    int ICService<T, U>.SaveChanges() => ((ICRepository<T, U>)Repo).SaveChanges();

    async Task<int> IUService<T, U>.SaveChangesAsync() =>
        await ((IURepository<T, U>)Repo).SaveChangesAsync().ConfigureAwait(false);

    int IUService<T, U>.SaveChanges() => ((IURepository<T, U>)Repo).SaveChanges();

    async Task<int> ICRUService<T, U, Q>.SaveChangesAsync() =>
        await ((IURepository<T, U>)Repo).SaveChangesAsync().ConfigureAwait(false);

    int ICRUService<T, U, Q>.SaveChanges() => ((IURepository<T, U>)Repo).SaveChanges();
}
