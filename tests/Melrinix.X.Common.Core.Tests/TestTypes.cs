using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.DTOs.Responses;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Tests;

public class Item : IDeletableEntity<int>, IHasCreatedAt
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public decimal Price { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public bool IsDeleted { get; set; }
}

public class ItemResponse : BaseResponse<Item, int>
{
    public int Id { get; set; }
    public string Name { get; set; } = "";

    public override void Set(Item t) { Id = t.Id; Name = t.Name; }
}

/// <summary>GetQuery as it stands, with no overrides.</summary>
public class PlainQuery : GetQuery
{
}

public class ItemQuery : BaseQueryWithDate<Item, int>
{
}

/// <summary>Orders by Name first, so Sort keys only break ties.</summary>
public class NameFirstQuery : ItemQuery
{
    protected override IOrderedQueryable<Item>? InitialSort(IQueryable<Item> queryable) => queryable.OrderBy(x => x.Name);
}
