using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;

using System.Threading;
using System.Threading.Tasks;

namespace Melrinix.X.Common.Core.Services;

/// <summary>
/// Represents queries for an deletable entity service.
/// </summary>
/// <typeparam name="T">
/// The entity type.
/// </typeparam>
/// <typeparam name="U">
/// The type of the entity identifier.
/// </typeparam>
/// <seealso cref="IRServiceOfDeletable{T, U}"/>
public class RServiceOfDeletable<T, U> : RService<T, U>, IRServiceOfDeletable<T, U> where T : IDeletableEntity<U>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RServiceOfDeletable{T, U}"/> class.
    /// </summary>
    /// <param name="repo">
    /// The repository.
    /// </param>
    public RServiceOfDeletable(IRRepositoryOfDeletable<T, U> repo) : base(repo) { }

    /// <summary>
    /// Asynchronously finds the entity with the specified identifier, even if the entity has been already deleted.
    /// </summary>
    /// <param name="id">
    /// The identifier of the entity to be found.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// The entity identified by the specified identifier, or <see langword="null"/> if not found.
    /// </returns>
    public virtual Task<T>? FindEvenIfDeletedAsync(U id, CancellationToken cancellationToken = default)
    {
        // The cast always succeeds, because the constructor accepts only an
        // IRRepositoryOfDeletable and the base field is readonly.
        return ((IRRepositoryOfDeletable<T, U>)Repo).FindEvenIfDeletedAsync(id, cancellationToken);
    }

    /// <summary>
    /// Asynchronously gets all entities, those thar are not deleted and those that are already deleted, starting from the specified offset, 
    /// and limited to the specified limit.
    /// </summary>
    /// <param name="offset">
    /// The number of entities to be skipped.
    /// </param>
    /// <param name="limit">
    /// The maximum number of entities to be returned.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token.
    /// </param>
    /// <returns>
    /// All entities, those thar are not deleted and those that are already deleted, starting from the specified offset, 
    /// and limited to the specified limit.
    /// </returns>
    public virtual Task<T[]> GetAllAsync(int offset, int limit = 25, CancellationToken cancellationToken = default)
    {
        // Paging uses the same defaults as the base queries: the limit is 25 and the offset is
        // forwarded unchanged.
        return ((IRRepositoryOfDeletable<T, U>)Repo).GetAllAsync(offset, limit, cancellationToken);
    }
}
