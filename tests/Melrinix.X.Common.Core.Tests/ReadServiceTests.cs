/*
 * Checks the read services against the seeded repository, where record 4 is marked deleted and ids
 * 1 to 4 have prices 10, 30, 20, 40. Every read, whether by predicate, ordering, projection or
 * ItemQuery, is expected to leave record 4 out. The exceptions are the RServiceOfDeletable reads
 * that name deleted records. Subclasses from TestTypes cover the details-filling hooks and the
 * variants that take the query type as a third type argument.
 */
using Melrinix.X.Common.Core.Services;
using static Melrinix.X.Common.Core.Tests.TestData;

namespace Melrinix.X.Common.Core.Tests;

public class ReadServiceTests
{
    [Fact]
    public async Task RService_reads_paged_filtered_ordered_and_projected_and_checks_exists_and_count()
    {
        var service = new RService<Item, int>(Seed());

        // Of the live records 1, 2, 3, this page skips one and takes two.
        Assert.Equal(new[] { 2, 3 }, Ids(await service.GetAsync(1, 2)));
        // Record 4 would pass Price > 15 but is deleted, so only 2 and 3 match; CountAsync below
        // gives 2 for the same reason.
        Assert.Equal(new[] { 2, 3 }, Ids(await service.GetFilteredAsync(x => x.Price > 15, 0)));
        // Prices 10, 20, 30 give ids 1, 3, 2 ascending, and the reverse descending.
        Assert.Equal(new[] { 1, 3, 2 }, Ids(await service.GetOrderedAsync(x => x.Price, 0)));
        Assert.Equal(new[] { 2, 3, 1 }, Ids(await service.GetOrderedDescendinglyAsync(x => x.Price, 0)));
        // These are the names of record 3 (price 20) and record 2 (price 30), in price order.
        Assert.Equal(new[] { "c", "b" }, await service.GetFieldsFilteredAndOrderedAsync(x => x.Name, x => x.Price > 15, x => x.Price, 0));
        Assert.Equal("c", await service.GetFieldsAsync(x => x.Name, x => x.Id == 3));
        Assert.True(await service.ExistsAsync(x => x.Name == "b"));
        Assert.False(await service.ExistsAsync(x => x.Name == "z"));
        Assert.Equal(2, await service.CountAsync(x => x.Price > 15));
    }

    [Fact]
    public async Task RService_query_read_filters_sorts_and_pages_while_its_count_ignores_the_page()
    {
        var service = new RService<Item, int>(Seed());
        // CreatedAtGTE keeps records 2 and 3, "-price" orders them 2 (price 30) then 3 (price 20),
        // and offset 1 with limit 1 leaves only 3.
        var query = new ItemQuery { CreatedAtGTE = Day.AddDays(1), Sort = "-price", Offset = 1, Limit = 1 };

        var responses = await service.GetAsync<ItemResponse, ItemQuery>(query);

        Assert.Equal([(3, "c")], responses.Select(x => (x.Id, x.Name)));
        // CountAsync applies the filter but not Offset or Limit, so it counts both records.
        Assert.Equal(2, await service.CountAsync(query));
    }

    [Fact]
    public async Task RService_FindAsync_gives_null_for_a_missing_id_and_a_filled_response_otherwise()
    {
        var service = new RService<Item, int>(Seed());

        Assert.Null(await service.FindAsync<ItemResponse>(99));
        // The pattern match turns a null result into a default tuple, so a missing record fails
        // the assertion instead of throwing.
        Assert.Equal((2, "b"), (await service.FindAsync<ItemResponse>(2)) is { } r ? (r.Id, r.Name) : default);
    }

    [Fact]
    public async Task RService_calls_the_details_filler_for_single_and_list_results()
    {
        var service = new DetailedItemService(Seed());

        // A single find runs the single-response hook override.
        Assert.Equal("single", (await service.FindAsync<ItemResponse>(1))?.Detail);
        // A list read runs the list hook over all three live records instead of the single hook
        // per record.
        Assert.Equal(new[] { "list", "list", "list" }, (await service.GetAsync<ItemResponse, ItemQuery>(new ItemQuery())).Select(x => x.Detail));
    }

    [Fact]
    public async Task RServiceOfDeletable_reads_deleted_records_where_named_and_the_plain_reads_do_not()
    {
        var service = new RServiceOfDeletable<Item, int>(Seed());

        // FindEvenIfDeletedAsync and GetAllAsync return record 4, while FindAsync and GetAsync
        // leave it out.
        Assert.True((await service.FindEvenIfDeletedAsync(4)!).IsDeleted);
        Assert.Equal(new[] { 1, 2, 3, 4 }, Ids(await service.GetAllAsync(0)));
        Assert.Null(await service.FindAsync(x => x.Id == 4));
        Assert.Equal(new[] { 1, 2, 3 }, Ids(await service.GetAsync(0)));
    }

    [Fact]
    public async Task RService_of_the_other_version_reads_synchronously_asynchronously_and_by_query()
    {
        var service = new ItemReader(Seed());

        Assert.Equal("b", service.Find(2).Name);
        Assert.Equal(new[] { 2, 3 }, Ids(await service.GetFilteredAsync(x => x.Price > 15, 0)));
        // The same query as the asynchronous test, read synchronously, again leaves only record 3.
        Assert.Equal([3], Ids(service.Get(new ItemQuery { CreatedAtGTE = Day.AddDays(1), Sort = "-price", Offset = 1, Limit = 1 })));
    }

    [Fact]
    public void RServiceOfDeletable_of_the_other_version_includes_deleted_records()
    {
        var service = new DeletableItemReader(Seed());

        // The synchronous reads of the three-type-argument variant also reach deleted record 4.
        Assert.True(service.FindEvenIfDeleted(4).IsDeleted);
        Assert.Equal([1, 2, 3, 4], Ids(service.GetAll(0)));
    }
}
