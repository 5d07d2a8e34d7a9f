// Stand-in for the caller's database-backed repository: the library's services take their
// repository from the caller, and this one keeps the records in one list so that the example and
// the tests can run the services. It is not part of the library.
using System.Linq.Expressions;
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;

namespace Melrinix.X.Common.Core.Stubs;

/// <summary>
/// In-memory repository over one list. Writes are staged until SaveChangesAsync; reads leave out
/// records marked deleted, except FindEvenIfDeleted and GetAll.
/// </summary>
public class InMemoryRepository<T, U, Q>(params T[] items) :
    ICRUDRepository<T, U>, IRUDRepository<T, U>, IRRepositoryOfDeletable<T, U>,
    IRRepositoryOfDeletable<T, U, Q>
    where T : class, IDeletableEntity<U>
    where Q : GetQuery<T, U>
{
    private readonly List<T> _items = [.. items];
    private readonly List<Action> _staged = [];

    private IQueryable<T> Records => _items.Where(x => !x.IsDeleted).AsQueryable();

    private static V[] Page<V>(IQueryable<V> queryable, int offset, int limit) => [.. queryable.Skip(offset).Take(limit)];

    private IQueryable<T> Apply(GetQuery<T, U> query) =>
        query.GetSkipped(query.GetSorted(query.GetFiltered(Records)));

    private T Stored(T t) => _items.Single(x => x.Id!.Equals(t.Id));

    private Task Stage(IEnumerable<T> ts, Action<T> apply)
    {
        foreach (var t in ts.ToArray())
            _staged.Add(() => apply(t));
        return Task.CompletedTask;
    }

    #region Writes

    public Task AddAsync(T t, CancellationToken cancellationToken = default) => Stage([t], _items.Add);
    public Task AddRangeAsync(IEnumerable<T> ts, CancellationToken cancellationToken = default) => Stage(ts, _items.Add);
    public Task UpdateAsync(T t, CancellationToken cancellationToken = default) => UpdateRangeAsync([t], cancellationToken);
    public Task UpdateRangeAsync(IEnumerable<T> ts, CancellationToken cancellationToken = default) => Stage(ts, t => _items[_items.IndexOf(Stored(t))] = t);
    public Task DeleteAsync(T t, CancellationToken cancellationToken = default) => DeleteRangeAsync([t], cancellationToken);
    public Task DeleteRangeAsync(IEnumerable<T> ts, CancellationToken cancellationToken = default) => Stage(ts, t => Stored(t).IsDeleted = true);
    public Task RemoveAsync(T t, CancellationToken cancellationToken = default) => RemoveRangeAsync([t], cancellationToken);
    public Task RemoveRangeAsync(IEnumerable<T> ts, CancellationToken cancellationToken = default) => Stage(ts, t => _items.Remove(Stored(t)));

    /// <summary>
    /// Applies the staged writes in order and returns how many were applied.
    /// </summary>
    public Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        var staged = _staged.ToArray();
        _staged.Clear();
        foreach (var apply in staged)
            apply();
        return Task.FromResult(staged.Length);
    }

    #endregion

    #region Synchronous reads

    public IEnumerable<T> Get(Q query) => [.. Apply(query)];
    public T Find(U id) => Records.FirstOrDefault(x => x.Id!.Equals(id))!;
    public T Find(Expression<Func<T, bool>> predicate) => Records.FirstOrDefault(predicate)!;
    public T FirstOrDefault(Expression<Func<T, bool>> predicate) => Records.FirstOrDefault(predicate)!;
    public V GetFields<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate) => Records.Where(predicate).Select(selector).FirstOrDefault()!;
    public T FindEvenIfDeleted(U id) => _items.FirstOrDefault(x => x.Id!.Equals(id))!;
    public IEnumerable<T> GetAll(int offset, int limit = 25) => Page(_items.AsQueryable(), offset, limit);
    public IEnumerable<T> Get(int offset, int limit = 25) => Page(Records, offset, limit);
    public IEnumerable<T> GetFiltered(Expression<Func<T, bool>> predicate, int offset, int limit = 25) => Page(Records.Where(predicate), offset, limit);
    public IEnumerable<T> GetOrdered(Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Page(Records.OrderBy(orderBy), offset, limit);
    public IEnumerable<T> GetOrderedDescendingly(Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Page(Records.OrderByDescending(orderBy), offset, limit);
    public IEnumerable<T> GetFilteredAndOrdered(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Page(Records.Where(predicate).OrderBy(orderBy), offset, limit);
    public IEnumerable<T> GetFilteredAndOrderedDescendingly(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Page(Records.Where(predicate).OrderByDescending(orderBy), offset, limit);
    public IEnumerable<V> GetFields<V>(Expression<Func<T, V>> selector, int offset, int limit = 25) => Page(Records.Select(selector), offset, limit);
    public IEnumerable<V> GetFieldsFiltered<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, int offset, int limit = 25) => Page(Records.Where(predicate).Select(selector), offset, limit);
    public IEnumerable<V> GetFieldsOrdered<V>(Expression<Func<T, V>> selector, Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Page(Records.OrderBy(orderBy).Select(selector), offset, limit);
    public IEnumerable<V> GetFieldsOrderedDescendingly<V>(Expression<Func<T, V>> selector, Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Page(Records.OrderByDescending(orderBy).Select(selector), offset, limit);
    public IEnumerable<V> GetFieldsFilteredAndOrdered<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Page(Records.Where(predicate).OrderBy(orderBy).Select(selector), offset, limit);
    public IEnumerable<V> GetFieldsFilteredAndOrderedDescendingly<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Page(Records.Where(predicate).OrderByDescending(orderBy).Select(selector), offset, limit);
    public bool Exists(Expression<Func<T, bool>> predicate) => Records.Any(predicate);
    public int Count(Expression<Func<T, bool>> predicate) => Records.Count(predicate);

    #endregion

    #region Asynchronous reads of the (T, U, Q) contract

    public Task<IEnumerable<T>> GetAsync(Q query) => Task.FromResult(Get(query));
    public Task<T> FindAsync(U id) => Task.FromResult(Find(id));
    public Task<T> FindAsync(Expression<Func<T, bool>> predicate) => Task.FromResult(Find(predicate));
    public Task<T> FirstOrDefaultAsync(Expression<Func<T, bool>> predicate) => Task.FromResult(FirstOrDefault(predicate));
    public Task<V> GetFieldsAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate) => Task.FromResult(GetFields(selector, predicate));
    public Task<T> FindEvenIfDeletedAsync(U id) => Task.FromResult(FindEvenIfDeleted(id));
    public Task<IEnumerable<T>> GetAllAsync(int offset, int limit = 25) => Task.FromResult(GetAll(offset, limit));
    public Task<IEnumerable<T>> GetAsync(int offset, int limit = 25) => Task.FromResult(Get(offset, limit));
    public Task<IEnumerable<T>> GetFilteredAsync(Expression<Func<T, bool>> predicate, int offset, int limit = 25) => Task.FromResult(GetFiltered(predicate, offset, limit));
    public Task<IEnumerable<T>> GetOrderedAsync(Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetOrdered(orderBy, offset, limit));
    public Task<IEnumerable<T>> GetOrderedDescendinglyAsync(Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetOrderedDescendingly(orderBy, offset, limit));
    public Task<IEnumerable<T>> GetFilteredAndOrderedAsync(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetFilteredAndOrdered(predicate, orderBy, offset, limit));
    public Task<IEnumerable<T>> GetFilteredAndOrderedDescendinglyAsync(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetFilteredAndOrderedDescendingly(predicate, orderBy, offset, limit));
    public Task<IEnumerable<V>> GetFieldsAsync<V>(Expression<Func<T, V>> selector, int offset, int limit = 25) => Task.FromResult(GetFields(selector, offset, limit));
    public Task<IEnumerable<V>> GetFieldsFilteredAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, int offset, int limit = 25) => Task.FromResult(GetFieldsFiltered(selector, predicate, offset, limit));
    public Task<IEnumerable<V>> GetFieldsOrderedAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetFieldsOrdered(selector, orderBy, offset, limit));
    public Task<IEnumerable<V>> GetFieldsOrderedDescendinglyAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetFieldsOrderedDescendingly(selector, orderBy, offset, limit));
    public Task<IEnumerable<V>> GetFieldsFilteredAndOrderedAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetFieldsFilteredAndOrdered(selector, predicate, orderBy, offset, limit));
    public Task<IEnumerable<V>> GetFieldsFilteredAndOrderedDescendinglyAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetFieldsFilteredAndOrderedDescendingly(selector, predicate, orderBy, offset, limit));
    public Task<bool> ExistsAsync(Expression<Func<T, bool>> predicate) => Task.FromResult(Exists(predicate));
    public Task<int> CountAsync(Expression<Func<T, bool>> predicate) => Task.FromResult(Count(predicate));

    #endregion

    #region Asynchronous reads of the current contracts

    public Task<T[]> GetAsync(GetQuery<T, U> query, CancellationToken cancellationToken = default) => Task.FromResult<T[]>([.. Apply(query)]);
    public Task<int> CountAsync(GetQuery<T, U> query, CancellationToken cancellationToken = default) => Task.FromResult(query.GetFiltered(Records).Count());
    public Task<V[]> GetFieldsAsync<V>(Expression<Func<T, V>> selector, GetQuery<T, U> query, CancellationToken cancellationToken = default) => Task.FromResult<V[]>([.. Apply(query).Select(selector)]);
    public Task<T> FindAsync(U id, CancellationToken cancellationToken = default) => Task.FromResult(Find(id));
    public Task<T?> FindAsync(Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default) => Task.FromResult<T?>(Find(predicate));
    public Task<T?> FirstOrDefaultAsync(Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default) => Task.FromResult<T?>(FirstOrDefault(predicate));
    public Task<V?> GetFieldsAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default) => Task.FromResult<V?>(GetFields(selector, predicate));
    public Task<T> FindEvenIfDeletedAsync(U id, CancellationToken cancellationToken = default) => Task.FromResult(FindEvenIfDeleted(id));
    public Task<T[]> GetAllAsync(int offset, int limit = 25, CancellationToken cancellationToken = default) => Task.FromResult(GetAll(offset, limit).ToArray());
    public Task<T[]> GetAsync(int offset, int limit = 25, CancellationToken cancellationToken = default) => Task.FromResult(Get(offset, limit).ToArray());
    public Task<T[]> GetFilteredAsync(Expression<Func<T, bool>> predicate, int offset, int limit = 25, CancellationToken cancellationToken = default) => Task.FromResult(GetFiltered(predicate, offset, limit).ToArray());
    public Task<T[]> GetOrderedAsync(Expression<Func<T, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default) => Task.FromResult(GetOrdered(orderBy, offset, limit).ToArray());
    public Task<T[]> GetOrderedDescendinglyAsync(Expression<Func<T, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default) => Task.FromResult(GetOrderedDescendingly(orderBy, offset, limit).ToArray());
    public Task<T[]> GetFilteredAndOrderedAsync(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default) => Task.FromResult(GetFilteredAndOrdered(predicate, orderBy, offset, limit).ToArray());
    public Task<T[]> GetFilteredAndOrderedDescendinglyAsync(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default) => Task.FromResult(GetFilteredAndOrderedDescendingly(predicate, orderBy, offset, limit).ToArray());
    public Task<V[]> GetFieldsAsync<V>(Expression<Func<T, V>> selector, int offset, int limit = 25, CancellationToken cancellationToken = default) => Task.FromResult(GetFields(selector, offset, limit).ToArray());
    public Task<V[]> GetFieldsFilteredAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, int offset, int limit = 25, CancellationToken cancellationToken = default) => Task.FromResult(GetFieldsFiltered(selector, predicate, offset, limit).ToArray());
    public Task<V[]> GetFieldsOrderedAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default) => Task.FromResult(GetFieldsOrdered(selector, orderBy, offset, limit).ToArray());
    public Task<V[]> GetFieldsOrderedDescendinglyAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default) => Task.FromResult(GetFieldsOrderedDescendingly(selector, orderBy, offset, limit).ToArray());
    public Task<V[]> GetFieldsFilteredAndOrderedAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default) => Task.FromResult(GetFieldsFilteredAndOrdered(selector, predicate, orderBy, offset, limit).ToArray());
    public Task<V[]> GetFieldsFilteredAndOrderedDescendinglyAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25, CancellationToken cancellationToken = default) => Task.FromResult(GetFieldsFilteredAndOrderedDescendingly(selector, predicate, orderBy, offset, limit).ToArray());
    public Task<bool> ExistsAsync(Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default) => Task.FromResult(Exists(predicate));
    public Task<int> CountAsync(Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default) => Task.FromResult(Count(predicate));

    #endregion
}
