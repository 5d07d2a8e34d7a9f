/*
 * Checks the delete-side services against a fresh in-memory repository from TestData.Seed, where
 * records 1 to 3 are live and record 4 is already marked deleted. Service and ByRequest choose the
 * implementation from a kind string, so each theory runs the same steps against every class that
 * holds delete code. Changes stay pending until SaveChangesAsync, whose return value counts them.
 * After the save, the repository is read directly to see which records were marked deleted and
 * which were taken out.
 */
using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.Services;
using static Melrinix.X.Common.Core.Tests.TestData;
using Repo = Melrinix.X.Common.Core.Stubs.InMemoryRepository<Melrinix.X.Common.Core.Tests.Item, int, Melrinix.X.Common.Core.Tests.ItemQuery>;

namespace Melrinix.X.Common.Core.Tests;

/// <summary>DService, RUDService and CRUDService each hold their own delete and remove code.</summary>
public class DeleteServiceTests
{
    /// <summary>
    /// "D" and "RUD" pick their own classes; any other string, including "CRUD", falls to
    /// CRUDService.
    /// </summary>
    static IDService<Item, int> Service(string kind, Repo repo) => kind switch
    {
        "D" => new DService<Item, int>(repo),
        "RUD" => new RUDService<Item, int>(repo),
        _ => new CRUDService<Item, int>(repo),
    };

    /// <summary>RUDService and CRUDService declare the same request-based deletes under different interfaces. The batch is declared as the base request type.</summary>
    static (Func<DeleteItem, Task> One, Func<DeleteItem[], Task> Many, Func<Task<int>> Save) ByRequest(string kind, Repo repo)
    {
        if (kind == "RUD")
        {
            var rud = new RUDService<Item, int>(repo);
            return (r => rud.DeleteAsync(r), r => rud.DeleteRangeAsync<DeleteRequest<Item, int>>(r), () => rud.SaveChangesAsync());
        }
        // Any kind other than "RUD" gets a CRUDService.
        var crud = new CRUDService<Item, int>(repo);
        return (r => crud.DeleteAsync(r), r => crud.DeleteRangeAsync<DeleteRequest<Item, int>>(r), () => crud.SaveChangesAsync());
    }

    [Theory]
    [InlineData("D")]
    [InlineData("RUD")]
    [InlineData("CRUD")]
    public async Task Delete_marks_the_record_deleted_and_remove_takes_it_out(string kind)
    {
        // Each test seeds its own repository, so no pending or deleted state carries over between
        // cases.
        var repo = Seed();
        var service = Service(kind, repo);

        // Delete soft-deletes record 1 and Remove drops record 2, and the save below counts both
        // changes as 2.
        await service.DeleteAsync(repo.Find(1));
        await service.RemoveAsync(repo.Find(2));

        Assert.Equal(2, await service.SaveChangesAsync());
        Assert.Null(repo.Find(1));
        // Find hides record 1 once it is marked deleted, while FindEvenIfDeleted still returns it
        // with IsDeleted set; record 2 is gone from both.
        Assert.True(repo.FindEvenIfDeleted(1).IsDeleted);
        Assert.Null(repo.FindEvenIfDeleted(2));
    }

    /// <summary>
    /// Crosses two kinds with three inputs to give six cases: a null array, an empty array and an
    /// array holding a null.
    /// </summary>
    public static IEnumerable<object?[]> BadRanges() =>
        from kind in new[] { "D", "RUD" }
        from items in new Item?[]?[] { null, [], [new Item(), null] }
        select new object?[] { kind, items };

    [Theory]
    [MemberData(nameof(BadRanges))]
    public async Task DeleteRange_rejects_null_empty_and_null_holding_input(string kind, Item[]? items)
    {
        // The null-forgiving operator only lets the null case compile; all three inputs, not just
        // null, must raise ArgumentNullException.
        await Assert.ThrowsAsync<ArgumentNullException>(() => Service(kind, Seed()).DeleteRangeAsync(items!));
    }

    [Theory]
    [InlineData("RUD")]
    [InlineData("CRUD")]
    public async Task Delete_by_request_deletes_the_named_record_and_ignores_an_unknown_id(string kind)
    {
        var repo = Seed();
        var (one, _, save) = ByRequest(kind, repo);

        // Id 99 matches no record, so nothing is deleted, nothing throws and the save counts 0.
        await one(new DeleteItem { Id = 99 });
        Assert.Equal(0, await save());

        await one(new DeleteItem { Id = 2 });
        Assert.Equal(1, await save());
        // Record 2 ends up marked deleted after passing through DeleteItem.Delete.
        Assert.True(repo.FindEvenIfDeleted(2).IsDeleted);
    }

    [Theory]
    [InlineData("RUD")]
    [InlineData("CRUD")]
    public async Task DeleteRange_by_request_applies_each_request_skips_unknown_ids_and_rejects_invalid_requests_and_duplicates(string kind)
    {
        var repo = Seed();
        var (_, many, save) = ByRequest(kind, repo);

        // Id 0 fails DeleteItem.IsValid, so the whole batch throws InvalidOperationException even
        // though id 3 is valid.
        await Assert.ThrowsAsync<InvalidOperationException>(() => many([new() { Id = 3 }, new() { Id = 0 }]));
        // The same id given twice raises ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => many([new() { Id = 1 }, new() { Id = 1 }]));
        // Ids 3 and 1 are deleted and 99 is skipped, so the save below counts 2.
        await many([new() { Id = 3 }, new() { Id = 99 }, new() { Id = 1 }]);

        Assert.Equal(2, await save());
        // GetAll includes deleted records: 1 and 3 carry the "gone" name set by DeleteItem.Delete,
        // and 2 keeps "b".
        Assert.Equal([(1, "gone"), (2, "b"), (3, "gone")], repo.GetAll(0, 3).Select(x => (x.Id, x.Name)));
        // Get leaves out deleted records, so with 1 and 3 now deleted and 4 deleted in the seed,
        // only 2 remains.
        Assert.Equal([2], Ids(repo.Get(0)));
    }
}
