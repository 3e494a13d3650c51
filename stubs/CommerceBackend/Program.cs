// Stand-in for the commerce back end: every api/... address the storefront calls, answered from the in-memory Store.
using System.Net;

namespace MelnoLia.CommerceBackend;

public static class BackendApp
{
    public static void Main(string[] args) => Build(args).Run();

    public record SessionBody(string SessionId);
    public record CartBody(Guid CartId, Guid ProductId, int Quantity);
    public record DiscountBody(string Code, decimal Subtotal);
    public record ShippingBody(Guid ShippingMethodId, string? DestinationCountryId, decimal TotalWeight);
    public record CheckoutItem(Guid ProductId, int Quantity);
    public record CheckoutAddress(string? Country, string? CountryId);
    public record CheckoutBody(string? Email, Guid? ShippingMethodId, string? PaymentMethod, string? DiscountCode,
        CheckoutAddress? ShippingAddress, List<CheckoutItem>? Items);
    public record PlaceOrderAddress(string? Email, string? CountryId);
    public record PlaceOrderBody(Guid CartId, PlaceOrderAddress? ShippingAddress, Guid ShippingMethodId, int PaymentMethod);

    /// <summary>Builds the app; a test may change the builder (for example to run it in memory) before it is built.</summary>
    public static WebApplication Build(string[] args, Action<WebApplicationBuilder>? configure = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        configure?.Invoke(builder);
        var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
        builder.Services.AddSingleton(store);
        var app = builder.Build();
        var api = app.MapGroup("/api/cfo/commerce");

        string Origin(HttpRequest req) => $"{req.Scheme}://{req.Host}";
        object ToDto(Product p, HttpRequest req)
        {
            var category = store.Categories.FirstOrDefault(c => c.Slug == p.CategorySlug);
            return new
            {
                p.Id, p.Name, p.Slug, p.Sku, p.Description, p.Price, p.CompareAtPrice, p.StockQuantity, p.Attributes, p.Tags,
                p.Weight, p.TaxCategoryId, p.CreatedAt,
                Brand = store.Brands.FirstOrDefault(b => b.Slug == p.BrandSlug)?.Name,
                ImageUrls = p.ImageUrls.Select(u => Origin(req) + u),
                Category = category,
                Rating = store.AverageRating(p)
            };
        }
        object Paged(HttpRequest req, (List<Product> Items, int TotalCount, int TotalPages) r) =>
            new { Items = r.Items.Select(p => ToDto(p, req)), r.TotalCount, r.TotalPages };
        IResult Refused(string message) => Results.BadRequest(new { success = false, errorMessage = message });
        // The storefront names the signed-in customer on each call; an order belongs to the one who placed it.
        string? Customer(HttpRequest req) => req.Headers["X-Customer-Email"].FirstOrDefault() is { Length: > 0 } email ? email : null;
        IEnumerable<Order> OrdersOf(HttpRequest req) => Customer(req) is { } customer
            ? store.Orders.Where(o => string.Equals(o.Customer, customer, StringComparison.OrdinalIgnoreCase)) : [];

        api.MapGet("/Product/GetBySlug", (string slug, HttpRequest req) =>
            store.Products.FirstOrDefault(p => p.Slug == slug) is { } p ? Results.Ok(ToDto(p, req)) : Results.NotFound());
        api.MapGet("/Product/GetById", (Guid id, HttpRequest req) =>
            store.Products.FirstOrDefault(p => p.Id == id) is { } p ? Results.Ok(ToDto(p, req)) : Results.NotFound());
        api.MapGet("/Product/GetPaged", (HttpRequest req, int page, int pageSize, string? search, Guid? categoryId, string? sortBy, bool sortDescending = false) =>
            Paged(req, store.Query(page, pageSize, search, categoryId, null, null, null, null, null, sortBy, sortDescending)));
        api.MapGet("/Product/Search", (HttpRequest req, int page, int pageSize, string? sort, string? categorySlug, string? brandSlug,
            string? q, decimal? minPrice, decimal? maxPrice, string? brand, double? rating) =>
        {
            var descending = sort?.EndsWith("-desc") == true || sort is "newest" or "rating";
            return Paged(req, store.Query(page, pageSize, q, null, categorySlug, brand ?? brandSlug, minPrice, maxPrice, rating,
                sort?.Replace("-desc", ""), descending));
        });
        api.MapGet("/Review/GetByProduct", (Guid productId) =>
        {
            var slug = store.Products.FirstOrDefault(p => p.Id == productId)?.Slug;
            return store.Reviews.Where(r => r.ProductSlug == slug).OrderByDescending(r => r.CreatedAt);
        });
        api.MapGet("/Category/GetAll", () => store.Categories);
        api.MapGet("/Category/GetTopLevel", () => store.Categories.Where(c => c.ParentId == null));
        api.MapGet("/Brand/GetFeatured", () => store.Brands.Where(b => b.IsFeatured));

        api.MapGet("/ShippingMethod/GetForCheckout", (decimal total, string country) => store.ShippingMethods
            .Where(m => m.IsEnabled && m.Countries.Contains(country))
            .Select(m => new { m.Id, m.Name, EstimatedDelivery = m.DeliveryTime, FinalPrice = m.PriceFor(total) }));
        api.MapGet("/ShippingMethod/GetActive", () => store.ShippingMethods.Where(m => m.IsEnabled));
        api.MapPost("/ShippingCalculation/Calculate", (ShippingBody body) =>
        {
            try
            {
                var (method, _) = store.ShippingTo(body.ShippingMethodId, body.DestinationCountryId);
                return method.PriceForWeight(body.TotalWeight) is { } cost ? Results.Ok(cost) : Refused("The order's weight is outside this method's range");
            }
            catch (RefusedException ex) { return Refused(ex.Message); }
        });
        api.MapGet("/PaymentMethod/GetActive", () => store.PaymentMethods);
        api.MapGet("/Country/GetAll", () => store.Countries.Select(c => new { c.Id, c.Name, c.TwoLetterIsoCode }));
        api.MapGet("/TaxRate/GetByCountry", (Guid countryId) =>
            store.Countries.FirstOrDefault(c => c.Id == countryId)?.TaxRates ?? new List<TaxRate>());

        api.MapPost("/Discount/Validate", (DiscountBody body) =>
        {
            try { return Results.Ok(store.ValidateDiscount(body.Code, body.Subtotal)); }
            catch (RefusedException ex) { return Results.NotFound(new { message = ex.Message }); }
        });

        api.MapPost("/Cart/GetOrCreateGuest", (SessionBody body) =>
            string.IsNullOrWhiteSpace(body.SessionId) ? Results.BadRequest() : Results.Ok(store.GetOrCreateCart(body.SessionId)));
        api.MapGet("/Cart/GetTotals", (Guid cartId) =>
        {
            var cart = store.Carts.FirstOrDefault(c => c.Id == cartId);
            if (cart == null) return Results.NotFound();
            var subtotal = cart.Items.Sum(l => l.Quantity * store.Products.First(p => p.Id == l.ProductId).Price);
            return Results.Ok(new { ItemCount = cart.Items.Sum(l => l.Quantity), Subtotal = subtotal, Total = subtotal });
        });
        api.MapPost("/Cart/AddItem", (CartBody b) => store.ChangeCart(b.CartId, b.ProductId, b.Quantity, add: true) ? Results.Ok() : Results.NotFound());
        api.MapPost("/Cart/UpdateItem", (CartBody b) => store.ChangeCart(b.CartId, b.ProductId, b.Quantity, add: false) ? Results.Ok() : Results.NotFound());
        api.MapPost("/Cart/RemoveItem", (CartBody b) => store.ChangeCart(b.CartId, b.ProductId, 0, add: false) ? Results.Ok() : Results.NotFound());
        api.MapPost("/Cart/Clear", (CartBody b) =>
        {
            var cart = store.Carts.FirstOrDefault(c => c.Id == b.CartId);
            cart?.Items.Clear();
            return cart == null ? Results.NotFound() : Results.Ok();
        });

        // The storefront's checkout: lines sent with the request, shipping by country name and order total.
        api.MapPost("/Checkout/Create", (CheckoutBody body, HttpRequest req) =>
        {
            var countryName = body.ShippingAddress?.Country;
            var method = store.ShippingMethods.FirstOrDefault(m => m.Id == body.ShippingMethodId && m.IsEnabled && m.Countries.Contains(countryName ?? ""));
            if (method == null) return Refused("Choose a shipping method that delivers to your country");
            try
            {
                var order = store.PlaceOrder((body.Items ?? new()).Select(i => (i.ProductId, i.Quantity)).ToList(), body.Email ?? "",
                    body.PaymentMethod ?? "", countryName, (total, _) => method.PriceFor(total), _ => 0, body.DiscountCode, Customer(req));
                return Results.Ok(new { success = true, orderId = order.Id, orderNumber = order.OrderNumber });
            }
            catch (RefusedException ex) { return Refused(ex.Message); }
        });

        // The step-by-step checkout: the guest cart's lines, shipping by weight, tax by the destination's rates.
        api.MapPost("/Checkout/PlaceOrder", (PlaceOrderBody body, HttpRequest req) =>
        {
            var cart = store.Carts.FirstOrDefault(c => c.Id == body.CartId);
            if (cart == null) return Refused("Unknown cart");
            var paymentMethod = body.PaymentMethod switch { 0 => "test_card", 1 => "paypal", _ => "cod" };
            try
            {
                var (method, country) = store.ShippingTo(body.ShippingMethodId, body.ShippingAddress?.CountryId);
                var order = store.PlaceOrder(cart.Items.Select(l => (l.ProductId, l.Quantity)).ToList(), body.ShippingAddress?.Email ?? "",
                    paymentMethod, country.Name,
                    (_, weight) => method.PriceForWeight(weight) ?? throw new RefusedException("The order's weight is outside this method's range"),
                    items => store.TaxFor(country, items), null, Customer(req));
                cart.Items.Clear();
                return Results.Ok(new { orderId = order.Id, orderNumber = order.OrderNumber });
            }
            catch (RefusedException ex) { return Refused(ex.Message); }
        });

        api.MapGet("/Order/GetMyOrders", (int page, int pageSize, HttpRequest req) =>
        {
            var orders = OrdersOf(req).OrderByDescending(o => o.CreatedAt).ToList();
            pageSize = Math.Clamp(pageSize, 1, 100);
            return new { Items = orders.Skip((Math.Max(page, 1) - 1) * pageSize).Take(pageSize), TotalCount = orders.Count, TotalPages = (orders.Count + pageSize - 1) / pageSize };
        });
        api.MapGet("/Order/GetDetail", (Guid id, HttpRequest req) => OrdersOf(req).FirstOrDefault(o => o.Id == id) is { } o ? Results.Ok(o) : Results.NotFound());
        api.MapGet("/Order/GetPaymentInstructions", (Guid orderId, HttpRequest req) =>
        {
            var order = store.Orders.FirstOrDefault(o => o.Id == orderId);
            if (order == null) return Results.NotFound();
            var bank = store.BankAccount;
            return Results.Ok(new
            {
                order.Id, order.OrderNumber, order.Total, order.PaymentMethod, order.PaymentStatus,
                BankDetails = order.PaymentMethod == "bank_transfer" ? new
                {
                    bank.AccountName, bank.AccountNumber, bank.SortCode, IBAN = bank.Iban, SWIFT = bank.Swift, Reference = order.OrderNumber,
                    Instructions = $"Quote {order.OrderNumber} as the reference; the order ships once £{order.Total:N2} arrives."
                } : null,
                CryptoDetails = order.PaymentMethod == "dalsalixpay" ? new
                {
                    AcceptedCurrencies = store.CryptoCurrencies, PaymentUrl = $"{Origin(req)}/pay/{order.Id}", ExpiresIn = "60 minutes",
                    Instructions = $"Send the equivalent of £{order.Total:N2}; the order is processed after confirmation."
                } : null,
                CardDetails = order.PaymentMethod == "test_card" ? new
                {
                    Status = order.PaymentStatus == "paid" ? "Payment received" : "Payment pending",
                    Instructions = "Test card: no card is charged."
                } : null,
                GeneralInstructions = order.PaymentMethod is "paypal" or "cod" ? $"Pay £{order.Total:N2} by {order.PaymentMethod}." : null
            });
        });

        // The crypto gateway is outside the shop: this page only says what would be paid.
        app.MapGet("/pay/{orderId:guid}", (Guid orderId) => store.Orders.FirstOrDefault(o => o.Id == orderId) is { } o
            ? Results.Content($"<h1>Crypto payment stand-in</h1><p>Order {o.OrderNumber}: £{o.Total:N2}. No payment is taken here; the order stays unpaid.</p>", "text/html; charset=utf-8")
            : Results.NotFound());

        app.MapGet("/api/contentpages/slug/{slug}", (string slug) =>
            store.ContentPages.FirstOrDefault(p => p.Slug == slug && p.IsPublished) is { } page ? Results.Ok(page) : Results.NotFound());

        // Product pictures: a plain tile in a colour drawn from the picture's name.
        app.MapGet("/img/{name}.svg", (string name) =>
        {
            var hue = name.Sum(c => c) % 360;
            var label = WebUtility.HtmlEncode(name.Replace('-', ' '));
            return Results.Content($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"400\" height=\"400\"><rect width=\"400\" height=\"400\" fill=\"hsl({hue},45%,75%)\"/><text x=\"200\" y=\"210\" font-size=\"22\" text-anchor=\"middle\" fill=\"#333\">{label}</text></svg>", "image/svg+xml");
        });

        return app;
    }
}
