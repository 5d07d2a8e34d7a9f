/*
 * Adds delete and remove operations for deletable entities on top of the create, read and update
 * service. Each operation forwards to the stored repository, cast to ICRUDRepository. The class
 * lists ICService, IUService and IDService again in its base list. It then gives explicit
 * SaveChanges implementations for each of those interfaces and for ICRUDService, so a commit call
 * is routed by the interface type the caller holds.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;

namespace Melrinix.X.Common.Core.Services;

public abstract class CRUDService<T, U, Q> :
    CRUService<T, U, Q>,
    ICRUDService<T, U, Q>,
    ICService<T, U>,
    IUService<T, U>,
    IDService<T, U>
        where T : IDeletableEntity<U>
        where Q : GetQuery<T, U>
{
    /// <summary>
    /// The cast to ICRUDRepository in every method below succeeds because this constructor only
    /// accepts that type and passes the same object to the base.
    /// </summary>
    protected CRUDService(ICRUDRepository<T, U, Q> repo) : base(repo)
    {
    }

    /// <summary>
    /// These forward the argument unchanged, with no null or empty check, unlike Add and AddRange
    /// in CRService; a null entity reaches the repository as given.
    /// </summary>
    public virtual void Delete(T t) => ((ICRUDRepository<T, U, Q>)Repo).Delete(t);

    public virtual void DeleteRange(IEnumerable<T> ts) => ((ICRUDRepository<T, U, Q>)Repo).DeleteRange(ts);

    public virtual void Remove(T t) => ((ICRUDRepository<T, U, Q>)Repo).Remove(t);

    public virtual void RemoveRange(IEnumerable<T> ts) => ((ICRUDRepository<T, U, Q>)Repo).RemoveRange(ts);

    public virtual async Task DeleteAsync(T t) =>
        await ((ICRUDRepository<T, U, Q>)Repo).DeleteAsync(t).ConfigureAwait(false);

    public virtual async Task DeleteRangeAsync(IEnumerable<T> ts) =>
        await ((ICRUDRepository<T, U, Q>)Repo).DeleteRangeAsync(ts).ConfigureAwait(false);

    public virtual async Task RemoveAsync(T t) =>
        await ((ICRUDRepository<T, U, Q>)Repo).RemoveAsync(t).ConfigureAwait(false);

    public virtual async Task RemoveRangeAsync(IEnumerable<T> ts) =>
        await ((ICRUDRepository<T, U, Q>)Repo).RemoveRangeAsync(ts).ConfigureAwait(false);


    /// <summary>
    /// Calls through an ICService reference reach this method rather than the public SaveChanges
    /// inherited from CRService. All of these variants use the one Repo object.
    /// </summary>
    async Task<int> ICService<T, U>.SaveChangesAsync() =>
        await ((ICRepository<T, U>)Repo).SaveChangesAsync().ConfigureAwait(false);

    int ICService<T, U>.SaveChanges() => ((ICRepository<T, U>)Repo).SaveChanges();

    async Task<int> ICRUDService<T, U, Q>.SaveChangesAsync() =>
        await ((ICRepository<T, U>)Repo).SaveChangesAsync().ConfigureAwait(false);

    int ICRUDService<T, U, Q>.SaveChanges() => ((ICRepository<T, U>)Repo).SaveChanges();

    /// <summary>
    /// Here and in the IDService variants, the same Repo object is viewed through IURepository or
    /// IDRepository. The result is whatever that repository returns from its SaveChanges for that
    /// interface.
    /// </summary>
    async Task<int> IUService<T, U>.SaveChangesAsync() =>
        await ((IURepository<T, U>)Repo).SaveChangesAsync().ConfigureAwait(false);

    int IUService<T, U>.SaveChanges() => ((IURepository<T, U>)Repo).SaveChanges();

    async Task<int> IDService<T, U>.SaveChangesAsync() =>
        await ((IDRepository<T, U>)Repo).SaveChangesAsync().ConfigureAwait(false);

    int IDService<T, U>.SaveChanges() => ((IDRepository<T, U>)Repo).SaveChanges();
}
