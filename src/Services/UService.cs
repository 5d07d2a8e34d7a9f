/*
 * Update service that checks its input and forwards each call to the injected update repository,
 * passing the cancellation token along and not resuming on the captured context. Saving is a
 * separate SaveChangesAsync call that returns the repository's result.
 */
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;

namespace Melrinix.X.Common.Core.Services;

public class UService<TEntity, TEntityId> : IUService<TEntity, TEntityId>
    where TEntity : IEntity<TEntityId>
{
    protected readonly IURepository<TEntity, TEntityId> Repo;
    public UService(IURepository<TEntity, TEntityId> repo)
        => Repo = repo;

    public virtual async Task UpdateAsync(TEntity t, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(t);

        await Repo.UpdateAsync(t, cancellationToken).ConfigureAwait(false);
    }

    public virtual async Task UpdateRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default)
    {
        // An array is used as it is, and any other sequence is materialised once, so it is
        // enumerated only once.
        var array = ts as TEntity[] ?? ts.ToArray();
        // An empty sequence or one with a null element raises ArgumentNullException naming ts, so
        // the repository only receives a non-empty array without null entries.
        if (array == null || !array.Any() || array.Any(t => t == null))
            throw new ArgumentNullException(nameof(ts));

        await Repo.UpdateRangeAsync(array, cancellationToken).ConfigureAwait(false);
    }

    public virtual async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
        => await Repo.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
}
