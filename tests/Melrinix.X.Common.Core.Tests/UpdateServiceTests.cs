/*
 * Checks the update-side services against a fresh seeded repository per test, reading stored names
 * back through Find and Get. Service picks a class from the kind string for the entity-based
 * updates. ByRequest wraps the request-based updates of RUService and CRUService in four
 * delegates: a single update with a response, a batch with responses, the save, and a batch
 * returning entities. Updates stay pending until the save, whose count is checked, and refused
 * input must throw and leave nothing for the save to count.
 */
using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.Services;
using static Melrinix.X.Common.Core.Tests.TestData;
using Repo = Melrinix.X.Common.Core.Stubs.InMemoryRepository<Melrinix.X.Common.Core.Tests.Item, int, Melrinix.X.Common.Core.Tests.ItemQuery>;

namespace Melrinix.X.Common.Core.Tests;

/// <summary>UService, RUService and CRUService each hold their own update code.</summary>
public class UpdateServiceTests
{
    /// <summary>
    /// "U" and "RU" pick their own classes; anything else, including "CRU", falls to CRUService.
    /// </summary>
    static IUService<Item, int> Service(string kind, Repo repo) => kind switch
    {
        "U" => new UService<Item, int>(repo),
        "RU" => new RUService<Item, int>(repo),
        _ => new CRUService<Item, int>(repo),
    };

    /// <summary>RUService and CRUService declare the same request-based updates under different interfaces. The batches are declared as the base request type.</summary>
    static (Func<RenameItem, Task<ItemResponse?>> One, Func<RenameItem[], Task<ItemResponse[]>> Many, Func<Task<int>> Save, Func<RenameItem[], Task<Item[]>> ManyEntities) ByRequest(string kind, Repo repo)
    {
        if (kind == "RU")
        {
            var ru = new RUService<Item, int>(repo);
            // The batch called with a response type returns ItemResponse values, while the one
            // called with only the request type returns the updated Item entities.
            return (r => ru.UpdateAsync<ItemResponse, RenameItem>(r), r => ru.UpdateRangeAsync<ItemResponse, UpdateRequest<Item, int>>(r), () => ru.SaveChangesAsync(), r => ru.UpdateRangeAsync<UpdateRequest<Item, int>>(r));
        }
        // Any kind other than "RU" gets a CRUService.
        var cru = new CRUService<Item, int>(repo);
        return (async r => await cru.UpdateAsync<ItemResponse, RenameItem>(r), r => cru.UpdateRangeAsync<ItemResponse, UpdateRequest<Item, int>>(r), () => cru.SaveChangesAsync(), r => cru.UpdateRangeAsync<UpdateRequest<Item, int>>(r));
    }

    [Theory]
    [InlineData("U")]
    [InlineData("RU")]
    [InlineData("CRU")]
    public async Task Update_stores_the_changed_entity_on_save(string kind)
    {
        var repo = Seed();
        var service = Service(kind, repo);

        // The Item passed in is a new instance with id 1, not the one the repository holds; after
        // the save, Find(1) shows its name.
        await service.UpdateAsync(new Item { Id = 1, Name = "z" });

        Assert.Equal(1, await service.SaveChangesAsync());
        Assert.Equal("z", repo.Find(1).Name);
    }

    [Theory]
    [InlineData("U")]
    [InlineData("RU")]
    [InlineData("CRU")]
    public async Task UpdateRange_rejects_empty_input(string kind)
    {
        // An empty array raises ArgumentNullException, not a plain ArgumentException, for all
        // three kinds.
        await Assert.ThrowsAsync<ArgumentNullException>(() => Service(kind, Seed()).UpdateRangeAsync([]));
    }

    [Theory]
    [InlineData("RU")]
    [InlineData("CRU")]
    public async Task Update_by_request_changes_the_stored_record_and_returns_it(string kind)
    {
        var repo = Seed();
        var (one, _, save, _) = ByRequest(kind, repo);

        var response = await one(new RenameItem { Id = 2, Name = "z" });

        // The response already carries the new name before the save, which then counts one change.
        Assert.Equal((2, "z"), (response!.Id, response.Name));
        Assert.Equal(1, await save());
        Assert.Equal("z", repo.Find(2).Name);
    }

    [Theory]
    [InlineData("RU")]
    [InlineData("CRU")]
    public async Task Update_by_request_gives_null_for_a_missing_id_and_refuses_an_invalid_request(string kind)
    {
        var (one, _, save, _) = ByRequest(kind, Seed());

        // A missing id yields null instead of an exception, while a blank name fails
        // RenameItem.IsValid and throws.
        Assert.Null(await one(new RenameItem { Id = 99, Name = "z" }));
        await Assert.ThrowsAsync<InvalidOperationException>(() => one(new RenameItem { Id = 2, Name = "" }));
        // Neither call left a change pending.
        Assert.Equal(0, await save());
    }

    [Theory]
    [InlineData("RU")]
    [InlineData("CRU")]
    public async Task UpdateRange_by_request_updates_each_record_and_refuses_invalid_requests_and_missing_ids(string kind)
    {
        var repo = Seed();
        var (_, many, save, manyEntities) = ByRequest(kind, repo);

        // One invalid request makes the whole batch throw, and the save count of 0 below shows the
        // valid change to record 3 was not left pending either.
        await Assert.ThrowsAsync<InvalidOperationException>(() => many([new() { Id = 3, Name = "y" }, new() { Id = 1, Name = "" }]));
        await Assert.ThrowsAsync<InvalidOperationException>(() => manyEntities([new() { Id = 2, Name = "" }]));
        Assert.Equal(0, await save());
        // The same records with valid names; this time both updates go through.
        var responses = await many([new() { Id = 3, Name = "y" }, new() { Id = 1, Name = "x" }]);

        // Order sorts the tuples first, so the test does not fix the order in which responses come
        // back.
        Assert.Equal([(1, "x"), (3, "y")], responses.Select(x => (x.Id, x.Name)).Order());
        Assert.Equal(2, await save());
        // Get returns live records in id order, with record 2 untouched.
        Assert.Equal(["x", "b", "y"], repo.Get(0).Select(x => x.Name));
        // The entity batch returns the updated Item with its new name.
        Assert.Equal(["w"], (await manyEntities([new() { Id = 2, Name = "w" }])).Select(x => x.Name));
        Assert.Equal(1, await save());
        // A missing id in a batch update raises KeyNotFoundException, unlike the single update,
        // which gives null, and the batch delete, which skips the id.
        await Assert.ThrowsAsync<KeyNotFoundException>(() => many([new() { Id = 1, Name = "x" }, new() { Id = 99, Name = "q" }]));
    }
}
