/*
 * Checks how GetQuery and BaseQueryWithDate sort, page and filter an in-memory IQueryable, and how
 * BaseResponse maps entities. Items returns four records in scrambled id order with tied prices
 * and names, so each sort has to reorder them and any tie-breaking becomes visible. Each query
 * sets only the properties under test and is applied through GetSorted, GetSkipped or GetFiltered.
 */
using static Melrinix.X.Common.Core.Tests.TestData;

namespace Melrinix.X.Common.Core.Tests;

public class QueryTests
{
    /// <summary>
    /// Ids arrive as 3, 1, 2, 4. Records 3 and 2 tie on price 5, records 2 and 4 tie on name "a",
    /// and CreatedAt runs from one minute before Day to late on the following day.
    /// </summary>
    static Item[] Items() =>
    [
        new() { Id = 3, Name = "b", Price = 5, CreatedAt = Day.AddHours(5) },
        new() { Id = 1, Name = "c", Price = 9, CreatedAt = Day.AddMinutes(-1) },
        new() { Id = 2, Name = "a", Price = 5, CreatedAt = Day.AddDays(1).AddHours(23) },
        new() { Id = 4, Name = "a", Price = 1, CreatedAt = Day },
    ];

    /// <summary>
    /// "-price,name" gives 1 (price 9), then 2 and 3 at price 5 ordered a before b, then 4 (price
    /// 1). "bogus,-Name" drops the unknown key and sorts names descending as c, b, a, a, with 2
    /// ahead of 4.
    /// </summary>
    [Theory]
    [InlineData("-price,name", new[] { 1, 2, 3, 4 })]
    [InlineData("", new[] { 1, 2, 3, 4 })]
    [InlineData("bogus,-Name", new[] { 1, 3, 2, 4 })]
    public void GetQuery_sorts_by_the_sort_keys_then_id_when_empty_skipping_unknown_names(string sort, int[] expected)
    {
        var sorted = new PlainQuery { Sort = sort }.GetSorted(Items().AsQueryable());

        Assert.Equal(expected, Ids(sorted));
    }

    [Fact]
    public void GetQuery_keeps_the_initial_sort_when_sort_is_empty_and_the_entity_has_no_typed_key()
    {
        // Tag has no typed id to fall back on, so the order comes from TextFirstQuery's
        // InitialSort, which sorts by ToString, that is Name.
        var sorted = new TextFirstQuery().GetSorted(new[] { new Tag("b"), new Tag("a") }.AsQueryable());

        Assert.Equal(["a", "b"], sorted.Select(x => x.Name));
    }

    [Fact]
    public void GetQuery_throws_when_no_sort_key_matches()
    {
        // An unknown key is skipped only when another key matches; when none matches, GetSorted
        // throws.
        Assert.Throws<InvalidOperationException>(() => new PlainQuery { Sort = "bogus,-nothing" }.GetSorted(Items().AsQueryable()));
    }

    /// <summary>
    /// Offset -5 starts at 0 and keeps limit 10. Limits of 0 and 500 both become 25, which takes
    /// ids 2 to 26 and ids 0 to 24 of the 40.
    /// </summary>
    [Theory]
    [InlineData(-5, 10, 0, 10)]
    [InlineData(2, 0, 2, 25)]
    [InlineData(0, 500, 0, 25)]
    public void GetQuery_pages_with_negative_offset_as_zero_and_out_of_range_limit_as_25(int offset, int limit, int firstId, int count)
    {
        var all = Enumerable.Range(0, 40).Select(i => new Item { Id = i }).AsQueryable();

        var page = Ids(new PlainQuery { Offset = offset, Limit = limit }.GetSkipped(all));

        Assert.Equal(firstId, page[0]);
        Assert.Equal(count, page.Length);
    }

    [Theory]
    [InlineData(true, new[] { 3, 2, 4 })]
    [InlineData(false, new[] { 3 })]
    public void BaseQueryWithDate_filters_by_whole_utc_days_or_exact_instants(bool datesOnly, int[] expected)
    {
        // 23:00 at UTC-5 is 04:00 on 2024-03-02 in UTC; the upper bound is 10:00 on 2024-03-03.
        var query = new ItemQuery
        {
            CompareDatesOnly = datesOnly,
            CreatedAtGTE = new DateTimeOffset(2024, 3, 1, 23, 0, 0, TimeSpan.FromHours(-5)),
            CreatedAtLTE = Day.AddDays(1).AddHours(10),
        };

        // Comparing whole days keeps record 4 at midnight of Day and record 2 late on the next
        // day, and drops record 1 on the day before. Comparing exact instants keeps only record 3,
        // five hours into Day. Results keep input order.
        Assert.Equal(expected, Ids(query.GetFiltered(Items().AsQueryable())));
    }

    [Fact]
    public void BaseQueryWithDate_applies_sort_keys_after_the_initial_sort()
    {
        var sorted = new NameFirstQuery { Sort = "-price" }.GetSorted(Items().AsQueryable());

        // Names put 2 and 4 (a) first, then 3 (b), then 1 (c); "-price" only puts 2 (price 5)
        // ahead of 4 (price 1).
        Assert.Equal([2, 4, 3, 1], Ids(sorted));
    }

    [Theory]
    [InlineData("")]
    [InlineData("bogus")]
    public void BaseQueryWithDate_falls_back_to_created_at_order(string sort)
    {
        // Unlike PlainQuery, a sort with only unknown keys does not throw here, and records come
        // out by CreatedAt as 1, 4, 3, 2.
        var sorted = new ItemQuery { Sort = sort }.GetSorted(Items().AsQueryable());

        Assert.Equal([1, 4, 3, 2], Ids(sorted));
    }

    [Fact]
    public void BaseResponse_Get_maps_entities_in_input_order()
    {
        // One response is made per entity through ItemResponse.Set, and input order is kept.
        var responses = new ItemResponse().Get<ItemResponse>(Items());

        Assert.Equal(["b", "c", "a", "a"], responses.Select(x => x.Name));
        Assert.Equal([3, 1, 2, 4], responses.Select(x => x.Id));
    }
}
