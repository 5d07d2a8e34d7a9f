/*
 * Provides the entity, request, response, query and service types that the service and query tests
 * build on, plus the seed data they share. Item is a soft-deletable entity with a CreatedAt stamp.
 * Each request type carries an IsValid check and a hook that applies it to an entity, and
 * ItemResponse copies only Id and Name. The query and service subclasses each override one hook so
 * a test can see when it runs, and TestData.Seed builds a new repository on every call.
 */
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.DTOs.Responses;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Common.Core.Services;
using Melrinix.X.Common.Core.Stubs;

namespace Melrinix.X.Common.Core.Tests;

/// <summary>
/// IDeletableEntity lets records be marked deleted instead of dropped, and IHasCreatedAt gives
/// BaseQueryWithDate a CreatedAt to filter and order by.
/// </summary>
public class Item : IDeletableEntity<int>, IHasCreatedAt
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public decimal Price { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    /// <summary>
    /// Records with true are left out of plain reads and show up only through the EvenIfDeleted and
    /// GetAll reads.
    /// </summary>
    public bool IsDeleted { get; set; }
}

public class ItemResponse : BaseResponse<Item, int>
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string? Detail { get; set; }

    /// <summary>
    /// Detail is not set here, so it stays null unless a FillAdditionalDetailsAsync override fills
    /// it.
    /// </summary>
    public override void Set(Item t) { Id = t.Id; Name = t.Name; }
}

public class AddItem : AddRequest<Item, int>, IValidatable
{
    public int Id { get; set; }
    public string Name { get; set; } = "";

    /// <summary>
    /// Null, empty and whitespace-only names count as invalid.
    /// </summary>
    public bool IsValid() => !string.IsNullOrWhiteSpace(Name);
    /// <summary>
    /// Only Id and Name are carried over; Price, CreatedAt and IsDeleted keep their defaults.
    /// </summary>
    public override Item GetEntity() => new() { Id = Id, Name = Name };
}

public class RenameItem : UpdateRequest<Item, int>, IValidatable
{
    public string Name { get; set; } = "";

    /// <summary>
    /// Id is not declared here; the tests set the one inherited from UpdateRequest.
    /// </summary>
    public bool IsValid() => !string.IsNullOrWhiteSpace(Name);
    /// <summary>
    /// Only Name changes, so the update tests read names to see which records were touched.
    /// </summary>
    public override void Update(Item t) => t.Name = Name;
}

public class DeleteItem : DeleteRequest<Item, int>, IValidatable
{
    /// <summary>
    /// Ids of 0 or below are invalid, and the batch tests use 0 to make a batch throw.
    /// </summary>
    public bool IsValid() => Id > 0;
    /// <summary>
    /// Only the name is set; the "gone" value shows which records the hook ran on. IsDeleted is not
    /// touched here, yet the tests find it set after the delete.
    /// </summary>
    public override void Delete(Item t) => t.Name = "gone";
}

/// <summary>GetQuery as it stands, with no overrides.</summary>
public class PlainQuery : GetQuery
{
}

/// <summary>An entity without a typed key.</summary>
public record Tag(string Name) : IEntity
{
    /// <summary>
    /// TextFirstQuery orders by ToString, so this makes its order the Name order.
    /// </summary>
    public override string ToString() => Name;
}

/// <summary>GetQuery with a base ordering by the entity's text.</summary>
public class TextFirstQuery : GetQuery
{
    /// <summary>
    /// Runs before any Sort keys. Because the tests sort in-memory queryables, calling ToString
    /// inside the expression works.
    /// </summary>
    protected override IOrderedQueryable<TEntity> InitialSort<TEntity>(IQueryable<TEntity> queryable) => queryable.OrderBy(x => x.ToString());
}

public class ItemQuery : BaseQueryWithDate<Item, int>
{
}

/// <summary>Orders by Name first, so Sort keys only break ties.</summary>
public class NameFirstQuery : ItemQuery
{
    /// <summary>
    /// Overrides the Item-typed InitialSort, not the generic one that TextFirstQuery overrides.
    /// </summary>
    protected override IOrderedQueryable<Item>? InitialSort(IQueryable<Item> queryable) => queryable.OrderBy(x => x.Name);
}

/// <summary>Marks the responses it is handed, to show which filler ran.</summary>
public class DetailedItemService(IRRepository<Item, int> repo) : RService<Item, int>(repo)
{
    /// <summary>
    /// TResponse is generic, so the cast goes through object; any response type other than
    /// ItemResponse fails the cast.
    /// </summary>
    protected override Task FillAdditionalDetailsAsync<TResponse>(TResponse response, CancellationToken cancellationToken = default)
    {
        ((ItemResponse)(object)response).Detail = "single";
        return Task.CompletedTask;
    }

    protected override Task FillAdditionalDetailsAsync<TResponse>(IEnumerable<TResponse> responses, CancellationToken cancellationToken = default)
    {
        // Cast throws on the first element that is not an ItemResponse.
        foreach (var response in responses.Cast<ItemResponse>())
            response.Detail = "list";
        return Task.CompletedTask;
    }
}

/// <summary>
/// The base takes the query type as a third type argument, matching the repository interface of the
/// same shape.
/// </summary>
public class ItemReader(IRRepository<Item, int, ItemQuery> repo) : RService<Item, int, ItemQuery>(repo);

/// <summary>
/// The soft-delete counterpart of ItemReader, over the same three-type-argument repository
/// interface.
/// </summary>
public class DeletableItemReader(IRRepositoryOfDeletable<Item, int, ItemQuery> repo) : RServiceOfDeletable<Item, int, ItemQuery>(repo);

public static class TestData
{
    /// <summary>
    /// Midnight UTC; the query and read tests build every timestamp as an offset from it.
    /// </summary>
    public static readonly DateTimeOffset Day = new(2024, 3, 2, 0, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// Materializes to an array so assertions compare ids element by element, in order.
    /// </summary>
    public static int[] Ids(IEnumerable<Item> items) => items.Select(x => x.Id).ToArray();

    /// <summary>Three live items and item 4, which is marked deleted.</summary>
    public static InMemoryRepository<Item, int, ItemQuery> Seed() => new(
        new Item { Id = 1, Name = "a", Price = 10, CreatedAt = Day },
        new Item { Id = 2, Name = "b", Price = 30, CreatedAt = Day.AddDays(1) },
        new Item { Id = 3, Name = "c", Price = 20, CreatedAt = Day.AddDays(2) },
        new Item { Id = 4, Name = "d", Price = 40, CreatedAt = Day.AddDays(3), IsDeleted = true });
}
