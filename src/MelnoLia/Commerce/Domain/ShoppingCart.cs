using MelnoLia.Commerce.Public.Models;

namespace MelnoLia.Commerce.Domain;

/// <summary>
/// The cart's lines and what follows from them. Its Id is the back end's guest cart, which CartService keeps in step.
/// </summary>
public class ShoppingCart
{
    public Guid Id { get; set; }
    public List<CartItem> Items { get; set; } = new();

    public decimal Subtotal => Items.Sum(i => i.LineTotal);
    public decimal TotalWeight => Items.Sum(i => (i.Product?.Weight ?? 0) * i.Quantity);
}
