/*
 * Tests the add path of the two create services, running each case once as CService and once as
 * CRService over a seeded in-memory repository. An add by request returns its response at once,
 * while the entity is stored only by SaveChangesAsync. An invalid request throws and leaves
 * nothing staged. A null range, an empty range or a range that holds a null throws
 * ArgumentNullException. A batch holding any invalid request is refused as a whole.
 */
using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.Services;
using static Melrinix.X.Common.Core.Tests.TestData;
using Repo = Melrinix.X.Common.Core.Stubs.InMemoryRepository<Melrinix.X.Common.Core.Tests.Item, int, Melrinix.X.Common.Core.Tests.ItemQuery>;

namespace Melrinix.X.Common.Core.Tests;

/// <summary>CService and CRService each hold their own add code; CRUService and CRUDService inherit CRService's.</summary>
public class CreateServiceTests
{
    /// <summary>
    /// Any kind other than "C" builds a CRService, so both implementations face the same assertions
    /// through ICService.
    /// </summary>
    static ICService<Item, int> Service(string kind, Repo repo) =>
        kind == "C" ? new CService<Item, int>(repo) : new CRService<Item, int>(repo);

    [Theory]
    [InlineData("C")]
    [InlineData("CR")]
    public async Task Add_by_request_returns_the_response_and_save_stores_the_entity(string kind)
    {
        var repo = Seed();
        var service = Service(kind, repo);

        var response = await service.AddAsync<ItemResponse, AddItem>(new AddItem { Id = 9, Name = "n" });

        Assert.Equal((9, "n"), (response.Id, response.Name));
        Assert.Equal(1, await service.SaveChangesAsync());
        Assert.Equal("n", repo.Find(9).Name);
    }

    [Theory]
    [InlineData("C")]
    [InlineData("CR")]
    public async Task Add_refuses_an_invalid_request_and_adds_nothing(string kind)
    {
        var service = Service(kind, Seed());

        await Assert.ThrowsAsync<InvalidOperationException>(() => service.AddAsync<ItemResponse, AddItem>(new AddItem { Id = 9, Name = " " }));
        Assert.Equal(0, await service.SaveChangesAsync());
    }

    /// <summary>
    /// Six cases: each kind crossed with a null array, an empty array and an array whose second
    /// element is null.
    /// </summary>
    public static IEnumerable<object?[]> BadRanges() =>
        from kind in new[] { "C", "CR" }
        from items in new Item?[]?[] { null, [], [new Item(), null] }
        select new object?[] { kind, items };

    [Theory]
    [MemberData(nameof(BadRanges))]
    public async Task AddRange_rejects_null_empty_and_null_holding_input(string kind, Item[]? items)
    {
        await Assert.ThrowsAsync<ArgumentNullException>(() => Service(kind, Seed()).AddRangeAsync(items!));
    }

    [Theory]
    [InlineData("C")]
    [InlineData("CR")]
    public async Task AddRange_by_request_answers_in_request_order_and_rejects_a_batch_with_an_invalid_request(string kind)
    {
        var service = Service(kind, Seed());

        // The batch is typed by the base AddRequest so both requests fit; the 0 saved afterwards
        // shows the valid first request was not staged either.
        await Assert.ThrowsAsync<InvalidOperationException>(() => service.AddRangeAsync<ItemResponse, AddRequest<Item, int>>([new AddItem { Id = 8, Name = "x" }, new AddItem { Id = 9 }]));
        Assert.Equal(0, await service.SaveChangesAsync());

        var responses = await service.AddRangeAsync<ItemResponse, AddItem>([new() { Id = 9, Name = "y" }, new() { Id = 8, Name = "x" }]);

        // Responses follow request order, 9 then 8, not Id order.
        Assert.Equal([9, 8], responses.Select(x => x.Id));
        Assert.Equal(2, await service.SaveChangesAsync());
    }
}
