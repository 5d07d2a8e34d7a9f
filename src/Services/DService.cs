using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Melrinix.X.Common.Core.Services;

/// <summary>
/// Represents commands for a deletable entity service.
/// </summary>
/// <typeparam name="T">
/// The entity type.
/// </typeparam>
/// <typeparam name="U">
/// The entity identifier type.
/// </typeparam>
/// <seealso cref="IDService{T, U}"/>
public class DService<T, U> : IDService<T, U> where T : IDeletableEntity<U>
{
    /// <summary>
    /// Represents the repository for the specified entity type and identifier type.
    /// </summary>
    protected IDRepository<T, U> Repo;

    /// <summary>
    /// Initializes a new instance of the <see cref="DService{T, U}"/> class.
    /// </summary>
    /// <param name="repo">
    /// The repository.
    /// </param>
    public DService(IDRepository<T, U> repo)
    {
        Repo = repo;
    }

    /// <summary>
    /// Asynchronously deletes the specified entity.
    /// </summary>
    /// <param name="t">
    /// The entity to be deleted.
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    /// <returns>
    /// A task representing the operation.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="t"/> is <see langword="null"/>.
    /// </exception>
    public async Task DeleteAsync(T t, CancellationToken cancellationToken = default)
    {
        // Delete and remove share the same null rule and differ only in which repository call they
        // make.
        if (t is null) { throw new ArgumentNullException(nameof(t)); }
        await Repo.DeleteAsync(t, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Asynchronously deletes the specified range of entities.
    /// </summary>
    /// <param name="ts">
    /// The entities to be deleted.
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    /// <returns>
    /// A task representing the operation.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="ts"/> is <see langword="null"/>, empty, or has <see langword="null"/> objects.
    /// </exception>
    public async Task DeleteRangeAsync(IEnumerable<T> ts, CancellationToken cancellationToken = default)
    {
        // The sequence may be enumerated up to three times: the emptiness check, the null scan and
        // the repository. Unlike AddRangeAsync, it is not materialised first, so a lazy source is
        // run again each time.
        if (ts is null || !ts.Any() || ts.Any(t => t is null))
        { throw new ArgumentNullException(nameof(ts)); }
        // Because the sequence is passed through without copying, the repository receives the
        // caller's sequence object itself.
        await Repo.DeleteRangeAsync(ts, cancellationToken).ConfigureAwait(false);
    }
    
    /// <summary>
    /// Asynchronously removes the specified entity.
    /// </summary>
    /// <param name="t">
    /// The entity to be removed.
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    /// <returns>
    /// A task representing the operation.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="t"/> is <see langword="null"/>.
    /// </exception>
    public async Task RemoveAsync(T t, CancellationToken cancellationToken = default)
    {
        if (t is null) { throw new ArgumentNullException(nameof(t)); }
        await Repo.RemoveAsync(t, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Asynchronously removes the specified range of entities.
    /// </summary>
    /// <param name="ts">
    /// The entities to be removed.
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    /// <returns>
    /// A task representing the operation.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="ts"/> is <see langword="null"/>, empty, or has <see langword="null"/> objects.
    /// </exception>
    public async Task RemoveRangeAsync(IEnumerable<T> ts, CancellationToken cancellationToken = default)
    {
        // The same rules as DeleteRangeAsync apply: null, empty or containing a null all throw
        // ArgumentNullException, and the sequence is enumerated several times.
        if (ts is null || !ts.Any() || ts.Any(t => t is null))
        { throw new ArgumentNullException(nameof(ts)); }
        await Repo.RemoveRangeAsync(ts, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Saves all changes to the database.
    /// </summary>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// The number of entities saved so far.
    /// </returns>
    public virtual async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        // Deletes and removes are persisted only when this is called.
        return await Repo.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
    }
}
