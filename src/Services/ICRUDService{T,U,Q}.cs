/*
 * Declares service contracts as interfaces only, with no behaviour of their own. ICRUDService and
 * ICRUService build a full contract from smaller inherited interfaces and each add a SaveChanges
 * pair. The first also inherits IDService and so demands IDeletableEntity, while the second leaves
 * it out and accepts any IEntity. IRServiceOfDeletable extends the read contract with lookups for
 * deletable entities. IRService is that read contract: single lookups by id or predicate,
 * projections, offset-and-limit pages with optional filter and ascending or descending order, and
 * existence and count checks, each in a synchronous and a Task-returning form.
 */
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Melrinix.X.Common.Core.Services
{
    /// <summary>
    /// Create-Read-Update-Delete
    /// </summary>
    public interface ICRUDService<T, U, Q>
        : ICService<T, U>, IRService<T, U, Q>, IUService<T, U>, IDService<T, U>
        where T : IDeletableEntity<U>
        where Q : GetQuery<T, U>
    {
        /// <summary>
        /// A class that implements both ICRUDService and ICRUService can satisfy both SaveChanges
        /// declarations with one public method, since their signatures match exactly.
        /// </summary>
        int SaveChanges();
        /// <summary>
        /// Takes no CancellationToken, so a save that has started cannot be cancelled through this
        /// signature.
        /// </summary>
        Task<int> SaveChangesAsync();
    }

    /// <summary>
    /// ICRUDService passes its IDeletableEntity type to IRService, which requires IEntity, so every
    /// IDeletableEntity is also an IEntity. This interface keeps only the IEntity constraint, so
    /// entity types without deletion support fit here.
    /// </summary>
    public interface ICRUService<T, U, Q>
        : ICService<T, U>, IRService<T, U, Q>, IUService<T, U>
        where T : IEntity<U>
        where Q : GetQuery<T, U>
    {
        /// <summary>
        /// Same pair as on ICRUDService, and the int result is defined only by the implementation.
        /// </summary>
        int SaveChanges();
        Task<int> SaveChangesAsync();
    }

    /// <summary>
    /// Read Only Service of Deletable Entities
    /// </summary>
    public interface IRServiceOfDeletable<T, U, Q>
        : IRService<T, U, Q>
        where T : IDeletableEntity<U>
        where Q : GetQuery<T, U>
    {
        /// <summary>
        /// Takes the same id type as the inherited Find(TEntityId) but is a separate member, so an
        /// implementation can give it its own lookup rules.
        /// </summary>
        T FindEvenIfDeleted(U id);
        /// <summary>
        /// Has the same offset and limit shape as the inherited Get(int, int), with limit again
        /// defaulting to 25, yet it is a distinct member that callers must name explicitly.
        /// </summary>
        IEnumerable<T> GetAll(int offset, int limit = 25);
        /// <summary>
        /// Async twin of FindEvenIfDeleted, and like the other async members here it has no
        /// cancellation token.
        /// </summary>
        Task<T> FindEvenIfDeletedAsync(U id);
        Task<IEnumerable<T>> GetAllAsync(int offset, int limit = 25);
    }

    /// <summary>
    /// Read Only Service
    /// </summary>
    public interface IRService<TEntity, TEntityId, TQuery>
        where TEntity : IEntity<TEntityId>
        where TQuery : GetQuery<TEntity, TEntityId>
    {
        /// <summary>
        /// Find has two overloads, one by key and one by predicate, and the argument type picks the
        /// overload.
        /// </summary>
        TEntity Find(TEntityId id);

        /// <summary>
        /// Predicates are Expression trees rather than plain delegates, so an implementation can
        /// inspect or translate them instead of only invoking them.
        /// </summary>
        TEntity Find(Expression<Func<TEntity, bool>> predicate);

        TEntity FirstOrDefault(Expression<Func<TEntity, bool>> predicate);

        /// <summary>
        /// V is inferred from the selector, for example x =&gt; x.Name gives a string. This
        /// overload differs from the paged GetFields(selector, offset, limit) only in its second
        /// parameter type.
        /// </summary>
        V GetFields<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate);


        /// <summary>
        /// The only member that takes a query object. TQuery must derive from GetQuery for this
        /// entity and key, and this interface declares no async counterpart for it.
        /// </summary>
        IEnumerable<TEntity> Get(TQuery query);

        // get all
        IEnumerable<TEntity> Get(int offset, int limit = 25);

        // get all filtered
        IEnumerable<TEntity> GetFiltered(Expression<Func<TEntity, bool>> predicate, int offset, int limit = 25);

        // get all ordered ascendingly
        IEnumerable<TEntity> GetOrdered(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25);

        // get all ordered descendingly
        IEnumerable<TEntity> GetOrderedDescendingly(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25);

        // get all filtered and ordered ascendingly
        IEnumerable<TEntity> GetFilteredAndOrdered(
            Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all filtered and ordered descendingly
        IEnumerable<TEntity> GetFilteredAndOrderedDescendingly(
            Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );


        // get all fields
        IEnumerable<V> GetFields<V>(
            Expression<Func<TEntity, V>> selector
            , int offset, int limit = 25
            );

        // get all filtered fields
        IEnumerable<V> GetFieldsFiltered<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, bool>> predicate
            , int offset, int limit = 25
            );

        // get all ordered ascendingly fields
        IEnumerable<V> GetFieldsOrdered<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all ordered descendingly fields
        IEnumerable<V> GetFieldsOrderedDescendingly<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all filtered and ordered ascendingly fields
        IEnumerable<V> GetFieldsFilteredAndOrdered<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all filtered and ordered descendingly fields
        IEnumerable<V> GetFieldsFilteredAndOrderedDescendingly<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        /// <summary>
        /// Only a predicate form exists, so checking for any record at all needs a predicate such
        /// as x =&gt; true.
        /// </summary>
        bool Exists(Expression<Func<TEntity, bool>> predicate);

        /// <summary>
        /// The count follows the predicate alone, because no offset or limit is accepted here.
        /// </summary>
        int Count(Expression<Func<TEntity, bool>> predicate);


        /// <summary>
        /// Async lookups mirror the synchronous ones, but none of them take a CancellationToken.
        /// </summary>
        Task<TEntity> FindAsync(TEntityId id);

        Task<TEntity> FindAsync(Expression<Func<TEntity, bool>> predicate);

        Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate);

        /// <summary>
        /// Overload resolution tells this single-result form apart from the paged GetFieldsAsync by
        /// the type of its second argument: a predicate expression here, an int offset there.
        /// </summary>
        Task<V> GetFieldsAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate);

        // get all
        Task<IEnumerable<TEntity>> GetAsync(int offset, int limit = 25);
        // get all filtered
        Task<IEnumerable<TEntity>> GetFilteredAsync(Expression<Func<TEntity, bool>> predicate, int offset, int limit = 25);
        // get all ordered ascendingly
        Task<IEnumerable<TEntity>> GetOrderedAsync(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25);
        // get all ordered descendingly
        Task<IEnumerable<TEntity>> GetOrderedDescendinglyAsync(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25);
        // get all filtered and ordered ascendingly
        Task<IEnumerable<TEntity>> GetFilteredAndOrderedAsync(
            Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );
        // get all filtered and ordered descendingly
        Task<IEnumerable<TEntity>> GetFilteredAndOrderedDescendinglyAsync(
            Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );


        // get all fields
        Task<IEnumerable<V>> GetFieldsAsync<V>(
            Expression<Func<TEntity, V>> selector
            , int offset, int limit = 25
            );

        // get all filtered fields
        Task<IEnumerable<V>> GetFieldsFilteredAsync<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, bool>> predicate
            , int offset, int limit = 25
            );

        // get all ordered ascendingly fields
        Task<IEnumerable<V>> GetFieldsOrderedAsync<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all ordered descendingly fields
        Task<IEnumerable<V>> GetFieldsOrderedDescendinglyAsync<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all filtered and ordered ascendingly fields
        Task<IEnumerable<V>> GetFieldsFilteredAndOrderedAsync<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        // get all filtered and ordered descendingly fields
        Task<IEnumerable<V>> GetFieldsFilteredAndOrderedDescendinglyAsync<V>(
            Expression<Func<TEntity, V>> selector
            , Expression<Func<TEntity, bool>> predicate
            , Expression<Func<TEntity, object>> orderBy
            , int offset, int limit = 25
            );

        /// <summary>
        /// Async form of Exists, with the same predicate-only rule.
        /// </summary>
        Task<bool> ExistsAsync(Expression<Func<TEntity, bool>> predicate);

        /// <summary>
        /// Async form of Count, and it likewise takes no paging arguments.
        /// </summary>
        Task<int> CountAsync(Expression<Func<TEntity, bool>> predicate);
    }
}
