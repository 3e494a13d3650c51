// Stand-in for the commerce back end: the shop's data in memory, seeded from seed.json, and the rules
// that answer the storefront's calls.
using System.Text.Json;

namespace MelnoLia.CommerceBackend;

public class Category { public Guid Id { get; set; } public string Name { get; set; } = ""; public string Slug { get; set; } = ""; public string? Description { get; set; } public Guid? ParentId { get; set; } }
public class Brand { public Guid Id { get; set; } public string Name { get; set; } = ""; public string Slug { get; set; } = ""; public bool IsFeatured { get; set; } }
public class Review { public string ProductSlug { get; set; } = ""; public int Rating { get; set; } public string? Title { get; set; } public string? Comment { get; set; } public string? CustomerName { get; set; } public DateTime CreatedAt { get; set; } public bool IsVerifiedPurchase { get; set; } public string? AdminResponse { get; set; } }
public class DiscountCode { public string Code { get; set; } = ""; public string Type { get; set; } = "percentage"; public decimal Value { get; set; } public DateTime? ExpiresAt { get; set; } public decimal? MinSubtotal { get; set; } }
public class PaymentMethod { public string Name { get; set; } = ""; public string DisplayName { get; set; } = ""; public string? Description { get; set; } }
public class TaxRate { public string? TaxCategoryId { get; set; } public decimal Rate { get; set; } }
public class Country { public Guid Id { get; set; } public string Name { get; set; } = ""; public string TwoLetterIsoCode { get; set; } = ""; public List<TaxRate> TaxRates { get; set; } = new(); }
public class BankAccount { public string AccountName { get; set; } = ""; public string AccountNumber { get; set; } = ""; public string SortCode { get; set; } = ""; public string? Iban { get; set; } public string? Swift { get; set; } }
public class ContentPage { public Guid Id { get; set; } public string Title { get; set; } = ""; public string Slug { get; set; } = ""; public string Template { get; set; } = "Default"; public string? Content { get; set; } public string? MetaDescription { get; set; } public bool IsPublished { get; set; } }

public class Product
{
    public Guid Id { get; set; }
    public string Name { get; set; } = "";
    public string Slug { get; set; } = "";
    public string Sku { get; set; } = "";
    public string BrandSlug { get; set; } = "";
    public string CategorySlug { get; set; } = "";
    public string? Description { get; set; }
    public decimal Price { get; set; }
    public decimal? CompareAtPrice { get; set; }
    public int StockQuantity { get; set; }
    public List<string> ImageUrls { get; set; } = new();
    public Dictionary<string, string> Attributes { get; set; } = new();
    public List<string> Tags { get; set; } = new();
    public decimal Weight { get; set; }
    public string? TaxCategoryId { get; set; }
    public DateTime CreatedAt { get; set; }
}

public class ShippingMethod
{
    public Guid Id { get; set; }
    public string Name { get; set; } = "";
    public string DeliveryTime { get; set; } = "";
    public decimal Price { get; set; }
    public decimal? FreeOver { get; set; }
    public decimal RatePerKg { get; set; }
    public decimal MinOrderWeight { get; set; }
    public decimal MaxOrderWeight { get; set; }
    public bool IsEnabled { get; set; }
    public List<string> Countries { get; set; } = new();

    /// <summary>The price at checkout: free once the order total reaches the threshold.</summary>
    public decimal PriceFor(decimal orderTotal) => FreeOver.HasValue && orderTotal >= FreeOver ? 0 : Price;

    /// <summary>The price by weight; null when the weight is outside the method's range.</summary>
    public decimal? PriceForWeight(decimal weight) =>
        weight < MinOrderWeight || (MaxOrderWeight > 0 && weight > MaxOrderWeight) ? null : Price + RatePerKg * weight;
}

public class CartLine { public Guid ProductId { get; set; } public int Quantity { get; set; } }
public class GuestCart { public Guid Id { get; set; } public string SessionId { get; set; } = ""; public List<CartLine> Items { get; set; } = new(); }

public class OrderLine { public Guid ProductId { get; set; } public string ProductName { get; set; } = ""; public int Quantity { get; set; } public decimal UnitPrice { get; set; } public decimal Total => UnitPrice * Quantity; }

public class Order
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string OrderNumber { get; set; } = "";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public string Status { get; set; } = "pending";
    public string PaymentStatus { get; set; } = "pending";
    public string PaymentMethod { get; set; } = "";
    public string Email { get; set; } = "";
    /// <summary>The signed-in customer who placed the order; null when nobody was signed in.</summary>
    public string? Customer { get; set; }
    public string? Country { get; set; }
    public List<OrderLine> Items { get; set; } = new();
    public decimal DiscountAmount { get; set; }
    public decimal ShippingCost { get; set; }
    public decimal TaxAmount { get; set; }
    public string? TrackingNumber { get; set; }
    public DateTime? ShippedAt { get; set; }
    public DateTime? DeliveredAt { get; set; }
    public decimal Subtotal => Items.Sum(i => i.Total);
    public decimal Total => Subtotal - DiscountAmount + ShippingCost + TaxAmount;
}

/// <summary>A request the shop refuses, with the message the shopper sees.</summary>
public class RefusedException(string message) : Exception(message);

public class Store
{
    public List<Category> Categories { get; set; } = new();
    public List<Brand> Brands { get; set; } = new();
    public List<Product> Products { get; set; } = new();
    public List<Review> Reviews { get; set; } = new();
    public List<DiscountCode> DiscountCodes { get; set; } = new();
    public List<ShippingMethod> ShippingMethods { get; set; } = new();
    public List<PaymentMethod> PaymentMethods { get; set; } = new();
    public List<Country> Countries { get; set; } = new();
    public List<ContentPage> ContentPages { get; set; } = new();
    public BankAccount BankAccount { get; set; } = new();
    public List<string> CryptoCurrencies { get; set; } = new();
    public List<GuestCart> Carts { get; } = new();
    public List<Order> Orders { get; } = new();

    private readonly object _gate = new();

    public static Store Load(string path)
    {
        var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
        foreach (var c in store.Categories) c.Id = Guid.NewGuid();
        foreach (var b in store.Brands) b.Id = Guid.NewGuid();
        foreach (var p in store.Products) p.Id = Guid.NewGuid();
        foreach (var m in store.ShippingMethods) m.Id = Guid.NewGuid();
        foreach (var c in store.Countries) c.Id = Guid.NewGuid();
        foreach (var p in store.ContentPages) p.Id = Guid.NewGuid();
        return store;
    }

    public double AverageRating(Product p)
    {
        var ratings = Reviews.Where(r => r.ProductSlug == p.Slug).Select(r => r.Rating).ToList();
        return ratings.Count == 0 ? 0 : ratings.Average();
    }

    /// <summary>Search, filter, sort and page the catalogue. Pages start at 1.</summary>
    public (List<Product> Items, int TotalCount, int TotalPages) Query(int page, int pageSize, string? search, Guid? categoryId,
        string? categorySlug, string? brandSlug, decimal? minPrice, decimal? maxPrice, double? minRating, string? sort, bool descending)
    {
        IEnumerable<Product> q = Products;
        if (!string.IsNullOrWhiteSpace(search))
            q = q.Where(p => new[] { p.Name, p.Sku, p.Description ?? "" }.Concat(p.Tags)
                .Any(text => text.Contains(search.Trim(), StringComparison.OrdinalIgnoreCase)));
        if (categoryId.HasValue) categorySlug = Categories.FirstOrDefault(c => c.Id == categoryId)?.Slug ?? "";
        if (!string.IsNullOrEmpty(categorySlug)) q = q.Where(p => p.CategorySlug == categorySlug);
        if (!string.IsNullOrEmpty(brandSlug)) q = q.Where(p => p.BrandSlug == brandSlug);
        if (minPrice.HasValue) q = q.Where(p => p.Price >= minPrice);
        if (maxPrice.HasValue) q = q.Where(p => p.Price <= maxPrice);
        if (minRating.HasValue) q = q.Where(p => AverageRating(p) >= minRating);

        Func<Product, object> key = sort switch
        {
            "price" => p => p.Price,
            "createdAt" or "newest" => p => p.CreatedAt,
            "rating" => p => AverageRating(p),
            _ => p => p.Name
        };
        q = descending ? q.OrderByDescending(key) : q.OrderBy(key);

        var all = q.ToList();
        page = Math.Max(page, 1);
        pageSize = Math.Clamp(pageSize, 1, 100);
        return (all.Skip((page - 1) * pageSize).Take(pageSize).ToList(), all.Count, (all.Count + pageSize - 1) / pageSize);
    }

    /// <summary>The code's discount for this subtotal, or a refusal saying why not.</summary>
    public DiscountCode ValidateDiscount(string code, decimal subtotal)
    {
        var discount = DiscountCodes.FirstOrDefault(d => string.Equals(d.Code, code.Trim(), StringComparison.OrdinalIgnoreCase))
            ?? throw new RefusedException("Unknown discount code");
        if (discount.ExpiresAt < DateTime.UtcNow) throw new RefusedException("This discount code has expired");
        if (subtotal < discount.MinSubtotal) throw new RefusedException($"This code needs a subtotal of at least £{discount.MinSubtotal:N2}");
        return discount;
    }

    public static decimal DiscountAmount(DiscountCode discount, decimal subtotal) => discount.Type == "percentage"
        ? Math.Round(subtotal * discount.Value / 100, 2)
        : Math.Min(discount.Value, subtotal);

    public decimal TaxFor(Country? country, IEnumerable<(Product Product, int Quantity)> lines) => country == null ? 0 : lines.Sum(line =>
    {
        var rate = country.TaxRates.FirstOrDefault(r => line.Product.TaxCategoryId != null && r.TaxCategoryId == line.Product.TaxCategoryId)
            ?? country.TaxRates.FirstOrDefault(r => r.TaxCategoryId == null);
        return Math.Round(line.Quantity * line.Product.Price * (rate?.Rate ?? 0) / 100, 2);
    });

    /// <summary>The enabled shipping method and the country (by id) it delivers to, or a refusal.</summary>
    public (ShippingMethod Method, Country Country) ShippingTo(Guid methodId, string? countryId)
    {
        var method = ShippingMethods.FirstOrDefault(m => m.Id == methodId && m.IsEnabled);
        var country = Countries.FirstOrDefault(c => c.Id.ToString() == countryId);
        if (method == null || country == null || !method.Countries.Contains(country.Name))
            throw new RefusedException("Choose a shipping method that delivers to your country");
        return (method, country);
    }

    public GuestCart GetOrCreateCart(string sessionId)
    {
        lock (_gate)
        {
            var cart = Carts.FirstOrDefault(c => c.SessionId == sessionId);
            if (cart == null)
            {
                cart = new GuestCart { Id = Guid.NewGuid(), SessionId = sessionId };
                Carts.Add(cart);
            }
            return cart;
        }
    }

    /// <summary>Sets a cart line's quantity (added to the line's when adding); zero or less removes it.</summary>
    public bool ChangeCart(Guid cartId, Guid productId, int quantity, bool add)
    {
        lock (_gate)
        {
            var cart = Carts.FirstOrDefault(c => c.Id == cartId);
            if (cart == null || Products.All(p => p.Id != productId)) return false;
            var line = cart.Items.FirstOrDefault(l => l.ProductId == productId);
            if (line == null) cart.Items.Add(line = new CartLine { ProductId = productId });
            line.Quantity = add ? line.Quantity + quantity : quantity;
            if (line.Quantity <= 0) cart.Items.Remove(line);
            return true;
        }
    }

    /// <summary>
    /// Creates an order from product ids and quantities at the catalogue's prices, refusing an empty order,
    /// an unknown product or more than is in stock; the stock is taken when the order is made.
    /// </summary>
    public Order PlaceOrder(IReadOnlyList<(Guid ProductId, int Quantity)> lines, string email, string paymentMethod, string? country,
        Func<decimal, decimal, decimal> shipping, Func<List<(Product Product, int Quantity)>, decimal> tax, string? discountCode, string? customer)
    {
        lock (_gate)
        {
            if (lines.Count == 0 || lines.All(l => l.Quantity <= 0)) throw new RefusedException("Your cart is empty");
            if (PaymentMethods.All(m => m.Name != paymentMethod) && paymentMethod is not ("paypal" or "cod"))
                throw new RefusedException("Unknown payment method");
            var items = lines.Where(l => l.Quantity > 0).Select(l =>
            {
                var product = Products.FirstOrDefault(p => p.Id == l.ProductId) ?? throw new RefusedException("A product in your cart no longer exists");
                if (l.Quantity > product.StockQuantity)
                    throw new RefusedException($"Only {product.StockQuantity} of {product.Name} left in stock");
                return (Product: product, l.Quantity);
            }).ToList();

            var order = new Order
            {
                OrderNumber = $"ML-{100001 + Orders.Count}",
                Email = email,
                Customer = customer,
                PaymentMethod = paymentMethod,
                Country = country,
                Items = items.Select(i => new OrderLine { ProductId = i.Product.Id, ProductName = i.Product.Name, Quantity = i.Quantity, UnitPrice = i.Product.Price }).ToList()
            };
            if (!string.IsNullOrWhiteSpace(discountCode))
                order.DiscountAmount = DiscountAmount(ValidateDiscount(discountCode, order.Subtotal), order.Subtotal);
            order.ShippingCost = shipping(order.Subtotal - order.DiscountAmount, items.Sum(i => i.Product.Weight * i.Quantity));
            order.TaxAmount = tax(items);

            foreach (var (product, quantity) in items) product.StockQuantity -= quantity;
            Orders.Add(order);
            return order;
        }
    }
}
