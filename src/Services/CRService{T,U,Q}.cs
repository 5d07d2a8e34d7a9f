/*
 * Adds entity creation and commit operations on top of the read service. Each call is forwarded to
 * the single repository stored in the base class, viewed through ICRepository. Adding entities and
 * committing them are separate calls: callers use Add or AddRange first, then SaveChanges or
 * SaveChangesAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;

namespace Melrinix.X.Common.Core.Services;

public abstract class CRService<T, U, Q> :
    RService<T, U, Q>,
    ICRService<T, U, Q>,
    ICService<T, U>
        where T : IEntity<U>
        where Q : GetQuery<T, U>
{
    /// <summary>
    /// Only an ICRRepository is accepted here, and RService stores this same object, so every later
    /// cast of Repo to ICRepository succeeds.
    /// </summary>
    protected CRService(ICRRepository<T, U, Q> repo) : base(repo)
    {
    }

    public void Add(T t)
    {
        if (t == null) throw new ArgumentNullException(nameof(t));
        ((ICRepository<T, U>)Repo).Add(t);
    }

    public async Task AddAsync(T t)
    {
        // Inside an async method this throw becomes a faulted Task, so the caller sees it when
        // awaiting, not at the call.
        if (t == null) throw new ArgumentNullException(nameof(t));
        await ((ICRepository<T, U>)Repo).AddAsync(t).ConfigureAwait(false);
    }

    public void AddRange(IEnumerable<T> ts)
    {
        // An empty sequence is rejected with the same ArgumentNullException as null; for example,
        // an empty list fails here before reaching the repository.
        if (ts is null || !ts.Any())
            throw new ArgumentNullException(nameof(ts));
        ((ICRepository<T, U>)Repo).AddRange(ts);
    }

    public async Task AddRangeAsync(IEnumerable<T> ts)
    {
        if (ts is null || !ts.Any())
            throw new ArgumentNullException(nameof(ts));
        await ((ICRepository<T, U>)Repo).AddRangeAsync(ts).ConfigureAwait(false);
    }

    public int SaveChanges() => ((ICRepository<T, U>)Repo).SaveChanges();

    public async Task<int> SaveChangesAsync() =>
        await ((ICRepository<T, U>)Repo).SaveChangesAsync().ConfigureAwait(false);
}
