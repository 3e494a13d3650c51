/*
 * Turns each storefront request into a call on the injected HttpClient under the Base prefix.
 * Reads go through GetAsync, where 404 becomes null, list methods turn null into an empty list,
 * and other failures throw. Cart changes go through PostAsync and report only whether the back end
 * accepted them. Checkout, guest cart and discount validation each read their responses in their
 * own way.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Json;
using MelnoLia.Commerce.Public.Models;

namespace MelnoLia.Commerce.Public.Services;

/// <summary>
/// The storefront's client for the commerce back end (api/cfo/commerce/...). A missing item reads as null.
/// </summary>
public class ShopApiClient
{
    /// <summary>
    /// There is no leading slash because a path starting with / would resolve from the host root
    /// and drop any path in the client's base address.
    /// </summary>
    private const string Base = "api/cfo/commerce/";
    private readonly HttpClient _http;

    public ShopApiClient(HttpClient http)
    {
        _http = http;
    }

    public Task<Product?> GetProductBySlugAsync(string slug) =>
        GetAsync<Product>($"Product/GetBySlug?slug={Uri.EscapeDataString(slug)}");

    public Task<Product?> GetProductByIdAsync(Guid id) =>
        GetAsync<Product>($"Product/GetById?id={id}");

    public async Task<List<ProductReview>> GetProductReviewsAsync(Guid productId) =>
        await GetAsync<List<ProductReview>>($"Review/GetByProduct?productId={productId}") ?? new();

    public async Task<List<Category>> GetCategoriesAsync() =>
        await GetAsync<List<Category>>("Category/GetAll") ?? new();

    public Task<PagedResult<Product>?> GetProductsPagedAsync(int page, int pageSize, string? search = null,
        Guid? categoryId = null, string? sortBy = null, bool sortDescending = false)
    {
        // Parameters are appended only when given: search is skipped when blank, sortBy when
        // empty. Page 2, size 20, search "red shoe" gives
        // page=2&pageSize=20&sortDescending=False&search=red%20shoe.
        var url = $"Product/GetPaged?page={page}&pageSize={pageSize}&sortDescending={sortDescending}";
        if (!string.IsNullOrWhiteSpace(search)) url += $"&search={Uri.EscapeDataString(search)}";
        if (categoryId.HasValue) url += $"&categoryId={categoryId}";
        if (!string.IsNullOrEmpty(sortBy)) url += $"&sortBy={sortBy}";
        return GetAsync<PagedResult<Product>>(url);
    }

    /// <summary>
    /// The invariant culture keeps the decimal point, so 12.5 is sent as 12.5 even where the
    /// server's culture writes 12,5.
    /// </summary>
    public async Task<List<ShippingMethod>> GetShippingMethodsAsync(decimal total, string country) =>
        await GetAsync<List<ShippingMethod>>(
            $"ShippingMethod/GetForCheckout?total={total.ToString(CultureInfo.InvariantCulture)}&country={Uri.EscapeDataString(country)}") ?? new();

    public async Task<List<PaymentMethodInfo>> GetPaymentMethodsAsync() =>
        await GetAsync<List<PaymentMethodInfo>>("PaymentMethod/GetActive") ?? new();

    /// <summary>
    /// A refusal comes back as a result with Success false and the back end's message.
    /// </summary>
    public async Task<CheckoutResult> CheckoutAsync(CheckoutRequest request)
    {
        // The body is read whatever the status, so a refusal's JSON, matched case-insensitively,
        // becomes the result. A JSON null gets the fallback, and a body that is not JSON makes
        // ReadFromJsonAsync throw.
        var response = await _http.PostAsJsonAsync(Base + "Checkout/Create", request);
        return await response.Content.ReadFromJsonAsync<CheckoutResult>()
            ?? new CheckoutResult { ErrorMessage = $"Checkout failed ({(int)response.StatusCode})" };
    }

    public Task<PaymentInstructionsDto?> GetPaymentInstructionsAsync(Guid orderId) =>
        GetAsync<PaymentInstructionsDto>($"Order/GetPaymentInstructions?orderId={orderId}");

    public Task<PagedResult<OrderSummaryDto>?> GetMyOrdersAsync(int page, int pageSize) =>
        GetAsync<PagedResult<OrderSummaryDto>>($"Order/GetMyOrders?page={page}&pageSize={pageSize}");

    public Task<OrderDetailDto?> GetOrderDetailAsync(Guid orderId) =>
        GetAsync<OrderDetailDto>($"Order/GetDetail?id={orderId}");

    public async Task<GuestCart?> GetOrCreateGuestCartAsync(string sessionId)
    {
        var response = await _http.PostAsJsonAsync(Base + "Cart/GetOrCreateGuest", new { sessionId });
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<GuestCart>();
    }

    public Task<CartTotals?> GetCartTotalsAsync(Guid cartId) =>
        GetAsync<CartTotals>($"Cart/GetTotals?cartId={cartId}");

    /// <summary>
    /// This call and the three below return false for any failed status, including 404, without
    /// reading the body. A network failure still throws.
    /// </summary>
    public Task<bool> AddToBackendCartAsync(Guid cartId, Guid productId, int quantity) =>
        PostAsync("Cart/AddItem", new { cartId, productId, quantity });

    public Task<bool> UpdateBackendCartItemAsync(Guid cartId, Guid productId, int quantity) =>
        PostAsync("Cart/UpdateItem", new { cartId, productId, quantity });

    public Task<bool> RemoveFromBackendCartAsync(Guid cartId, Guid productId) =>
        PostAsync("Cart/RemoveItem", new { cartId, productId });

    public Task<bool> ClearBackendCartAsync(Guid cartId) =>
        PostAsync("Cart/Clear", new { cartId });

    /// <summary>
    /// Null when the code is unknown, expired, or needs a larger subtotal.
    /// </summary>
    public async Task<DiscountInfo?> ValidateDiscountCodeAsync(string code, decimal subtotal)
    {
        var response = await _http.PostAsJsonAsync(Base + "Discount/Validate", new { code, subtotal });
        // Any failed status gives null without reading the back end's message, so callers cannot
        // tell an unknown code from a server error.
        return response.IsSuccessStatusCode ? await response.Content.ReadFromJsonAsync<DiscountInfo>() : null;
    }

    private async Task<T?> GetAsync<T>(string path)
    {
        var response = await _http.GetAsync(Base + path);
        // Only 404 maps to default, which is null for these reference types. Every other failed
        // status throws HttpRequestException.
        if (response.StatusCode == HttpStatusCode.NotFound) return default;
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<T>();
    }

    private async Task<bool> PostAsync(string path, object body)
    {
        var response = await _http.PostAsJsonAsync(Base + path, body);
        return response.IsSuccessStatusCode;
    }
}
