// The caller's part: entity, requests, response and query types, a repository (here the in-memory
// stand-in from stubs/) and the services built over it.
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.DTOs.Requests;
using Melrinix.X.Common.Core.DTOs.Responses;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Common.Core.Services;
using Melrinix.X.Common.Core.Stubs;

// Starts empty, as no items are passed; the ProductReader built below shares this repository, so
// it sees what the service saved.
var repo = new InMemoryRepository<Product, int, ProductQuery>();
var service = new CRUDService<Product, int>(repo);

// With this repository the three products are only staged and reach its list when SaveChangesAsync
// runs, while the responses come back at once.
var added = await service.AddRangeAsync<ProductResponse, AddProduct>(
[
    new AddProduct { Id = 1, Name = "Desk lamp", Price = 25m },
    new AddProduct { Id = 2, Name = "Office chair", Price = 140m },
    new AddProduct { Id = 3, Name = "Notebook", Price = 4.5m },
]);
Console.WriteLine($"Added: {string.Join(", ", added.Select(x => x.ToString()))}");
// The repository stages one write per product, so this prints 3.
Console.WriteLine($"Saved: {await service.SaveChangesAsync()}");

try
{
    // A one-space name fails AddProduct.IsValid, so the service throws InvalidOperationException;
    // the catch prints it and the run goes on.
    await service.AddAsync<ProductResponse, AddProduct>(new AddProduct { Id = 4, Name = " ", Price = 10m });
}
catch (InvalidOperationException e)
{
    Console.WriteLine($"Invalid request refused: {e.GetType().Name}: {e.Message}");
}

// GetSorted reads Sort; the printed label takes the leading minus to mean highest price first.
var byPrice = await service.GetAsync<ProductResponse, ProductQuery>(new ProductQuery { Sort = "-price" });
Console.WriteLine($"By price, highest first: {string.Join(", ", byPrice.Select(x => x.ToString()))}");

var renamed = await service.UpdateAsync<ProductResponse, RenameProduct>(new RenameProduct { Id = 3, Name = "Spiral notebook" });
Console.WriteLine($"Renamed: {renamed}");

// DeleteProduct.Delete records nothing, and Product is deletable, so on save this repository sets
// IsDeleted on product 2 rather than removing it.
await service.DeleteAsync(new DeleteProduct { Id = 2 });
Console.WriteLine($"Saved: {await service.SaveChangesAsync()}");
// The repository leaves deleted records out even of an always-true count, so with products 1 and 3
// left this prints 2.
Console.WriteLine($"Count: {await service.CountAsync(x => true)}");

var reader = new ProductReader(repo);
// FindEvenIfDeleted searches the whole list, so product 2 is still returned although it is marked
// deleted.
var deleted = reader.FindEvenIfDeleted(2);
Console.WriteLine($"Deleted product still found: {deleted.Name} (IsDeleted: {deleted.IsDeleted})");
Console.WriteLine($"Named like \"lamp\": {string.Join(", ", reader.Get(new ProductQuery { Query = "lamp" }).Select(x => x.Name))}");

public class Product : IDeletableEntity<int>, IHasCreatedAt
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public decimal Price { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public bool IsDeleted { get; set; }
}

public class AddProduct : AddRequest<Product, int>, IValidatable
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public decimal Price { get; set; }

    /// <summary>
    /// Fails for a name of only spaces, for the default empty name, or for a price of 0 or below.
    /// </summary>
    public bool IsValid() => !string.IsNullOrWhiteSpace(Name) && Price > 0;

    public override Product GetEntity() => new() { Id = Id, Name = Name, Price = Price, CreatedAt = DateTimeOffset.UtcNow };
}

public class RenameProduct : UpdateRequest<Product, int>
{
    public string Name { get; set; } = "";

    public override void Update(Product t) => t.Name = Name;
}

public class DeleteProduct : DeleteRequest<Product, int>
{
    // Nothing to record on the product before it is deleted.
    public override void Delete(Product t) { }
}

public class ProductResponse : BaseResponse<Product, int>
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public decimal Price { get; set; }

    public override void Set(Product t) => (Id, Name, Price) = (t.Id, t.Name, t.Price);

    public override string ToString() => $"#{Id} {Name} {Price}";
}

public class ProductQuery : BaseQueryWithDate<Product, int>
{
    public override IQueryable<Product> GetFiltered(IQueryable<Product> queryable)
    {
        var filtered = base.GetFiltered(queryable);
        // An empty or null Query adds nothing to the base filter. Over in-memory records
        // string.Contains is ordinal and case-sensitive, so "Lamp" would not match "Desk lamp".
        return string.IsNullOrEmpty(Query) ? filtered : filtered.Where(x => x.Name.Contains(Query));
    }
}

/// <summary>The (T, U, Q) version's read service for deletable products.</summary>
public class ProductReader(IRRepositoryOfDeletable<Product, int, ProductQuery> repo)
    : RServiceOfDeletable<Product, int, ProductQuery>(repo);
