/*
 * Cart adds a discount code and an applied discount to ShoppingCart. It works out its counts and
 * totals from the lines on each read, so nothing needs updating when lines change.
 */
using MelnoLia.Commerce.Domain;

namespace MelnoLia.Commerce.Public.Models;

/// <summary>
/// The shopper's cart as kept in the browser's localStorage; it is the ShoppingCart the checkout reads.
/// </summary>
public class Cart : ShoppingCart
{
    public string? DiscountCode { get; set; }
    public DiscountInfo? AppliedDiscount { get; set; }

    /// <summary>
    /// Counts units, while IsEmpty counts lines: one line of quantity 3 gives ItemCount 3.
    /// </summary>
    public int ItemCount => Items.Sum(i => i.Quantity);
    public bool IsEmpty => Items.Count == 0;
    public decimal DiscountAmount => AppliedDiscount?.AmountFor(Subtotal) ?? 0;
    public decimal Total => Subtotal - DiscountAmount;
}

public class CartItem
{
    public Guid ProductId { get; set; }
    public string ProductName { get; set; } = "";
    public string? ProductSku { get; set; }
    public string? ProductSlug { get; set; }
    public string? ImageUrl { get; set; }
    public decimal UnitPrice { get; set; }
    public int Quantity { get; set; }
    public int MaxQuantity { get; set; }
    public Dictionary<string, string>? SelectedOptions { get; set; }
    public Product? Product { get; set; }

    public decimal LineTotal => UnitPrice * Quantity;
}

public class DiscountInfo
{
    public string Code { get; set; } = "";
    /// <summary>"percentage" or "fixed".</summary>
    public string Type { get; set; } = "percentage";
    public decimal Value { get; set; }

    /// <summary>
    /// Only the exact text "percentage" takes the percentage branch, rounded to even at two places:
    /// 10 on 59.99 gives 5.999, so 6.00. Any other type is a fixed amount capped at the subtotal:
    /// 15 on 12.00 gives 12.00.
    /// </summary>
    public decimal AmountFor(decimal subtotal) => Type == "percentage"
        ? Math.Round(subtotal * Value / 100, 2)
        : Math.Min(Value, subtotal);
}

public class CartTotals
{
    public int ItemCount { get; set; }
    public decimal Subtotal { get; set; }
    public decimal Total { get; set; }
}

public class GuestCart
{
    public Guid Id { get; set; }
}
