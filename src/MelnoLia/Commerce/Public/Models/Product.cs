/*
 * Product, category, review and paged-list shapes read from the back end's JSON. Product works out
 * its display values from the stored fields on each read.
 */
namespace MelnoLia.Commerce.Public.Models;

public class Product
{
    public Guid Id { get; set; }
    public string Name { get; set; } = "";
    public string? Slug { get; set; }
    public string? Sku { get; set; }
    public string? Brand { get; set; }
    public string? Description { get; set; }
    public decimal Price { get; set; }
    public decimal? CompareAtPrice { get; set; }
    public int StockQuantity { get; set; }
    public List<string> ImageUrls { get; set; } = new();
    public Category? Category { get; set; }
    public Dictionary<string, string> Attributes { get; set; } = new();
    public List<string> Tags { get; set; } = new();
    public string? TaxCategoryId { get; set; }
    public decimal Weight { get; set; }

    public string? ImageUrl => ImageUrls.FirstOrDefault();
    public bool InStock => StockQuantity > 0;
    /// <summary>
    /// A null CompareAtPrice makes the lifted comparison false, as does one equal to Price, so
    /// neither case counts as on sale.
    /// </summary>
    public bool IsOnSale => CompareAtPrice > Price;
    public decimal? SavingsAmount => IsOnSale ? CompareAtPrice - Price : null;
    /// <summary>
    /// The percentage is of the compare-at price, rounded to even: 59.99 against 79.99 saves 20.00,
    /// which is 25.003 per cent, shown as 25.
    /// </summary>
    public int SavingsPercent => IsOnSale ? (int)Math.Round(SavingsAmount!.Value / CompareAtPrice!.Value * 100) : 0;
}

public class Category
{
    public Guid Id { get; set; }
    public string Name { get; set; } = "";
    public string Slug { get; set; } = "";
    public string? Description { get; set; }
}

public class ProductReview
{
    public int Rating { get; set; }
    public string? Title { get; set; }
    public string? Comment { get; set; }
    public string? CustomerName { get; set; }
    public DateTime CreatedAt { get; set; }
    public bool IsVerifiedPurchase { get; set; }
    public string? AdminResponse { get; set; }
}

public class PagedResult<T>
{
    public List<T> Items { get; set; } = new();
    public int TotalCount { get; set; }
    public int TotalPages { get; set; }
}
