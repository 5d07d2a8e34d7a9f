/*
 * Provides the read service that every other service here inherits. It holds one repository and
 * forwards each query straight to it, in both synchronous and asynchronous forms. Queries can come
 * as a Q query object, an id, a predicate, a field selector, an ordering key, or an offset with a
 * limit. Subclasses cast the same stored repository to wider repository contracts, and they rely
 * on their own constructors to have passed one in. All members are virtual, so a subclass can wrap
 * any single read without touching the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;

namespace Melrinix.X.Common.Core.Services;

/// <summary>
/// Q must derive from GetQuery&lt;T, U&gt;, so a query object is tied to the same entity and key
/// types as the repository it goes to.
/// </summary>
public abstract class RService<T, U, Q> :
    IRService<T, U, Q> where T : IEntity<U>
    where Q : GetQuery<T, U>
{
    /// <summary>
    /// Set once in the constructor and never reassigned. Derived services cast this field to the
    /// repository type their constructor demanded.
    /// </summary>
    protected readonly IRRepository<T, U, Q> Repo;

    /// <summary>
    /// The argument is stored without a null check. A null repository is therefore only noticed
    /// when the first method dereferences Repo and throws NullReferenceException.
    /// </summary>
    protected RService(IRRepository<T, U, Q> repo) => Repo = repo;

    /// <summary>
    /// The whole query object goes to the repository. How it filters or pages is decided there, not
    /// in this class.
    /// </summary>
    public virtual IEnumerable<T> Get(Q query) => Repo.Get(query);

    /// <summary>
    /// The overload is chosen by argument type: a U key calls this Find, and a lambda calls the
    /// predicate overload below.
    /// </summary>
    public virtual T Find(U id) => Repo.Find(id);

    public virtual T Find(Expression<Func<T, bool>> predicate) => Repo.Find(predicate);

    public virtual T FirstOrDefault(Expression<Func<T, bool>> predicate) => Repo.FirstOrDefault(predicate);

    /// <summary>
    /// This overload returns a single V, not a sequence. The selector shapes the value and the
    /// predicate picks the entity, and both stay expression trees so the repository can translate
    /// them.
    /// </summary>
    public virtual V GetFields<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate) =>
        Repo.GetFields(selector, predicate);

    /// <summary>
    /// limit defaults to 25 in this and every paged method of this class. For example, Get(50)
    /// sends offset 50 and limit 25. Neither value is range-checked here, so zero or negative
    /// numbers reach the repository as given.
    /// </summary>
    public virtual IEnumerable<T> Get(int offset, int limit = 25) => Repo.Get(offset, limit);

    /// <summary>
    /// The selector maps each entity to V, so callers can read one field or an anonymous shape
    /// without loading whole entities into their own code.
    /// </summary>
    public virtual IEnumerable<V> GetFields<V>(Expression<Func<T, V>> selector, int offset, int limit = 25) =>
        Repo.GetFields(selector, offset, limit);

    /// <summary>
    /// The name says Filtered, but it still takes the same offset and limit pair as the unfiltered
    /// overloads. The repository receives both the selector and the predicate together.
    /// </summary>
    public virtual IEnumerable<V> GetFieldsFiltered<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate,
        int offset, int limit = 25) =>
        Repo.GetFieldsFiltered(selector, predicate, offset, limit);

    /// <summary>
    /// orderBy is typed Expression&lt;Func&lt;T, object&gt;&gt; so keys of any type fit. For a
    /// value-type key, the language wraps the property in a conversion to object inside the tree.
    /// </summary>
    public virtual IEnumerable<V> GetFieldsFilteredAndOrdered<V>(Expression<Func<T, V>> selector,
        Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset,
        int limit = 25) =>
        Repo.GetFieldsFilteredAndOrdered(selector, predicate, orderBy, offset, limit);

    /// <summary>
    /// This takes the same arguments as the ascending version; only the repository method called
    /// differs.
    /// </summary>
    public virtual IEnumerable<V> GetFieldsFilteredAndOrderedDescendingly<V>(Expression<Func<T, V>> selector,
        Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset,
        int limit = 25) =>
        Repo.GetFieldsFilteredAndOrderedDescendingly(selector, predicate, orderBy, offset, limit);

    /// <summary>
    /// This orders and pages, with no predicate, so every entity is a candidate.
    /// </summary>
    public virtual IEnumerable<V> GetFieldsOrdered<V>(Expression<Func<T, V>> selector, Expression<Func<T, object>> orderBy,
        int offset,
        int limit = 25) =>
        Repo.GetFieldsOrdered(selector, orderBy, offset, limit);

    public virtual IEnumerable<V> GetFieldsOrderedDescendingly<V>(Expression<Func<T, V>> selector,
        Expression<Func<T, object>> orderBy,
        int offset,
        int limit = 25) =>
        Repo.GetFieldsOrderedDescendingly(selector, orderBy, offset, limit);

    /// <summary>
    /// Unlike GetFieldsFiltered, this returns whole entities of type T.
    /// </summary>
    public virtual IEnumerable<T> GetFiltered(Expression<Func<T, bool>> predicate, int offset, int limit = 25) =>
        Repo.GetFiltered(predicate, offset, limit);

    public virtual IEnumerable<T> GetFilteredAndOrdered(Expression<Func<T, bool>> predicate,
        Expression<Func<T, object>> orderBy, int offset,
        int limit = 25) =>
        Repo.GetFilteredAndOrdered(predicate, orderBy, offset, limit);

    public virtual IEnumerable<T> GetFilteredAndOrderedDescendingly(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy,
        int offset, int limit = 25) =>
        Repo.GetFilteredAndOrderedDescendingly(predicate, orderBy, offset, limit);

    public virtual IEnumerable<T> GetOrdered(Expression<Func<T, object>> orderBy, int offset, int limit = 25) =>
        Repo.GetOrdered(orderBy, offset, limit);

    public virtual IEnumerable<T> GetOrderedDescendingly(Expression<Func<T, object>> orderBy, int offset, int limit = 25) =>
        Repo.GetOrderedDescendingly(orderBy, offset, limit);

    /// <summary>
    /// Exists and Count take only a predicate and no paging, so they cover every matching entity.
    /// </summary>
    public virtual bool Exists(Expression<Func<T, bool>> predicate) => Repo.Exists(predicate);

    public virtual int Count(Expression<Func<T, bool>> predicate) => Repo.Count(predicate);

    /// <summary>
    /// ConfigureAwait(false) here and in each async method below means the code after the await
    /// does not resume on the caller's captured synchronization context. Any result or exception
    /// from the repository task is passed through unchanged.
    /// </summary>
    public virtual async Task<T> FindAsync(U id) => await Repo.FindAsync(id).ConfigureAwait(false);

    public virtual async Task<T> FindAsync(Expression<Func<T, bool>> predicate) =>
        await Repo.FindAsync(predicate).ConfigureAwait(false);

    public virtual async Task<T> FirstOrDefaultAsync(Expression<Func<T, bool>> predicate) =>
        await Repo.FirstOrDefaultAsync(predicate).ConfigureAwait(false);

    public virtual async Task<V> GetFieldsAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate) =>
        await Repo.GetFieldsAsync(selector, predicate).ConfigureAwait(false);

    /// <summary>
    /// This is the async form of Get(offset, limit), with the same default limit of 25.
    /// </summary>
    public virtual async Task<IEnumerable<T>> GetAsync(int offset, int limit = 25) =>
        await Repo.GetAsync(offset, limit).ConfigureAwait(false);

    public virtual async Task<IEnumerable<V>> GetFieldsAsync<V>(Expression<Func<T, V>> selector, int offset, int limit = 25) =>
        await Repo.GetFieldsAsync(selector, offset, limit).ConfigureAwait(false);

    public virtual async Task<IEnumerable<V>> GetFieldsFilteredAsync<V>(Expression<Func<T, V>> selector,
        Expression<Func<T, bool>> predicate, int offset, int limit = 25) =>
        await Repo.GetFieldsFilteredAsync(selector, predicate, offset, limit).ConfigureAwait(false);

    public virtual async Task<IEnumerable<V>> GetFieldsFilteredAndOrderedAsync<V>(Expression<Func<T, V>> selector,
        Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset,
        int limit = 25) =>
        await Repo.GetFieldsFilteredAndOrderedAsync(selector, predicate, orderBy, offset, limit).ConfigureAwait(false);

    /// <summary>
    /// The asynchronous methods match the synchronous set one for one. A change to one form's
    /// arguments or defaults should be made in its partner as well, or callers will see different
    /// paging.
    /// </summary>
    public virtual async Task<IEnumerable<V>> GetFieldsFilteredAndOrderedDescendinglyAsync<V>(Expression<Func<T, V>> selector,
        Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset,
        int limit = 25) =>
        await Repo.GetFieldsFilteredAndOrderedDescendinglyAsync(selector, predicate, orderBy, offset, limit)
            .ConfigureAwait(false);

    public virtual async Task<IEnumerable<V>> GetFieldsOrderedAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, object>> orderBy,
        int offset, int limit = 25) =>
        await Repo.GetFieldsOrderedAsync(selector, orderBy, offset, limit).ConfigureAwait(false);

    public virtual async Task<IEnumerable<V>> GetFieldsOrderedDescendinglyAsync<V>(Expression<Func<T, V>> selector,
        Expression<Func<T, object>> orderBy, int offset, int limit = 25) =>
        await Repo.GetFieldsOrderedDescendinglyAsync(selector, orderBy, offset, limit).ConfigureAwait(false);

    public virtual async Task<IEnumerable<T>> GetFilteredAsync(Expression<Func<T, bool>> predicate, int offset,
        int limit = 25) =>
        await Repo.GetFilteredAsync(predicate, offset, limit).ConfigureAwait(false);

    public virtual async Task<IEnumerable<T>> GetFilteredAndOrderedAsync(Expression<Func<T, bool>> predicate,
        Expression<Func<T, object>> orderBy, int offset,
        int limit = 25) =>
        await Repo.GetFilteredAndOrderedAsync(predicate, orderBy, offset, limit).ConfigureAwait(false);

    public virtual async Task<IEnumerable<T>> GetFilteredAndOrderedDescendinglyAsync(Expression<Func<T, bool>> predicate,
        Expression<Func<T, object>> orderBy, int offset,
        int limit = 25) =>
        await Repo.GetFilteredAndOrderedDescendinglyAsync(predicate, orderBy, offset, limit)
            .ConfigureAwait(false);

    public virtual async Task<IEnumerable<T>> GetOrderedAsync(Expression<Func<T, object>> orderBy, int offset,
        int limit = 25) =>
        await Repo.GetOrderedAsync(orderBy, offset, limit).ConfigureAwait(false);

    public virtual async Task<IEnumerable<T>> GetOrderedDescendinglyAsync(Expression<Func<T, object>> orderBy, int offset,
        int limit = 25) =>
        await Repo.GetOrderedDescendinglyAsync(orderBy, offset, limit).ConfigureAwait(false);

    public virtual async Task<bool> ExistsAsync(Expression<Func<T, bool>> predicate) =>
        await Repo.ExistsAsync(predicate).ConfigureAwait(false);


    /// <summary>
    /// The count comes straight from the repository task, with nothing added or adjusted here.
    /// </summary>
    public virtual async Task<int> CountAsync(Expression<Func<T, bool>> predicate) =>
        await Repo.CountAsync(predicate).ConfigureAwait(false);
}
