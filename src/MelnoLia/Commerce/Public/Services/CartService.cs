using System.Text.Json;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MelnoLia.Commerce.Public.Models;

namespace MelnoLia.Commerce.Public.Services;

public class CartService
{
    private readonly IJSRuntime _jsRuntime;
    private readonly ShopApiClient _apiClient;
    private readonly ILogger<CartService> _logger;
    private const string CartKey = "melnolia_cart";
    private const string SessionKey = "melnolia_session";

    private Cart _cart = new();
    private bool _initialized;
    private string? _sessionId;
    private Guid? _backendCartId;

    public event Action? OnCartChanged;

    public CartService(IJSRuntime jsRuntime, ShopApiClient apiClient, ILogger<CartService> logger)
    {
        _jsRuntime = jsRuntime;
        _apiClient = apiClient;
        _logger = logger;
    }

    public Cart Cart => _cart;
    public int ItemCount => _cart.ItemCount;
    public bool IsEmpty => _cart.IsEmpty;

    /// <summary>
    /// Gets the backend cart ID if a cart has been created on the server.
    /// </summary>
    public Guid? BackendCartId => _backendCartId;

    /// <summary>
    /// Gets the session ID for guest users.
    /// </summary>
    public string? SessionId => _sessionId;

    public async Task InitializeAsync()
    {
        // Once set, later calls return at once; every public cart operation except ClearCartAsync
        // calls this first.
        if (_initialized) return;

        // JS interop throws while the page is prerendered on the server; it works once the
        // circuit has connected.
        string? json;
        try
        {
            json = await _jsRuntime.InvokeAsync<string?>("localStorage.getItem", CartKey);
        }
        catch (InvalidOperationException)
        {
            // Returning without setting _initialized means the next operation tries again once
            // interop is available.
            _logger.LogDebug("Skipping cart initialization during server-side prerender");
            return;
        }

        try
        {
            // Load local cart from storage (fast path)
            if (!string.IsNullOrEmpty(json))
            {
                // Stored JSON that reads as null falls back to an empty cart; JSON that fails to
                // parse ends in the catch below, which also empties the cart.
                _cart = JsonSerializer.Deserialize<Cart>(json) ?? new Cart();
            }

            // Get or create session ID for backend sync
            _sessionId = await _jsRuntime.InvokeAsync<string?>("localStorage.getItem", SessionKey);
            if (string.IsNullOrEmpty(_sessionId))
            {
                // A new session ID is made only when none is stored, so the same guest cart is
                // reused across reloads.
                _sessionId = Guid.NewGuid().ToString();
                await _jsRuntime.InvokeVoidAsync("localStorage.setItem", SessionKey, _sessionId);
            }

            // Sync with backend in background (non-blocking)
            _ = SyncWithBackendAsync();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to initialize cart from local storage, using empty cart");
            _cart = new Cart();
        }

        // This is also set after a failure, so a failed load is not retried.
        _initialized = true;
    }

    /// <summary>
    /// Syncs local cart with backend. Creates backend cart if needed.
    /// This is a background operation - failures don't affect local cart.
    /// </summary>
    private async Task SyncWithBackendAsync()
    {
        // Skip if no session ID
        if (string.IsNullOrEmpty(_sessionId)) return;

        try
        {
            // Get or create backend cart
            var backendCart = await _apiClient.GetOrCreateGuestCartAsync(_sessionId);
            if (backendCart != null)
            {
                _backendCartId = backendCart.Id;
                _cart.Id = backendCart.Id;
                _logger.LogDebug("Synced with backend cart {CartId}", _backendCartId);
            }
        }
        catch (Exception ex)
        {
            // Log at debug level - this is expected when backend isn't available
            _logger.LogDebug(ex, "Backend cart sync failed - continuing with local cart only");
        }
    }

    /// <summary>
    /// Gets cart totals from the backend (including tax calculation).
    /// Returns null if backend cart is not available.
    /// </summary>
    public async Task<CartTotals?> GetTotalsAsync()
    {
        // With no backend cart yet, no totals are returned instead of calling the API.
        if (_backendCartId == null) return null;
        return await _apiClient.GetCartTotalsAsync(_backendCartId.Value);
    }

    public async Task AddItemAsync(Product product, int quantity = 1, Dictionary<string, string>? options = null)
    {
        await InitializeAsync();

        // Lines are keyed by product and selected options together, so the same product with
        // different options becomes separate lines.
        var existingItem = _cart.Items.FirstOrDefault(i =>
            i.ProductId == product.Id &&
            OptionsMatch(i.SelectedOptions, options));

        if (existingItem != null)
        {
            // Adding to an existing line is capped at that line's MaxQuantity: with 97 in the
            // cart, a cap of 99 and 5 more added, the line holds 99, not 102, and 2 were added.
            var before = existingItem.Quantity;
            existingItem.Quantity = Math.Min(existingItem.Quantity + quantity, existingItem.MaxQuantity);
            quantity = existingItem.Quantity - before;
        }
        else
        {
            // A new line is capped the same way, at the stock and at 99.
            var maxQuantity = Math.Min(product.StockQuantity, 99);
            quantity = Math.Min(quantity, maxQuantity);
            _cart.Items.Add(new CartItem
            {
                ProductId = product.Id,
                ProductName = product.Name,
                ProductSku = product.Sku,
                ProductSlug = product.Slug,
                ImageUrl = product.ImageUrl,
                UnitPrice = product.Price,
                Quantity = quantity,
                MaxQuantity = maxQuantity,
                SelectedOptions = options,
                Product = product
            });
        }

        await SaveCartAsync();

        // Sync with backend (background, non-blocking)
        if (_backendCartId != null)
        {
            // The backend receives the amount the local line gained after capping.
            _ = SafeBackendOperationAsync(
                () => _apiClient.AddToBackendCartAsync(_backendCartId.Value, product.Id, quantity),
                "add item to backend cart");
        }

        OnCartChanged?.Invoke();
    }

    public async Task UpdateQuantityAsync(Guid productId, int quantity, Dictionary<string, string>? options = null)
    {
        await InitializeAsync();

        // Updates and removals match on product and selected options together, as lines are
        // keyed in AddItemAsync, so each option line of a product is changed on its own.
        var item = _cart.Items.FirstOrDefault(i => i.ProductId == productId && OptionsMatch(i.SelectedOptions, options));
        if (item != null)
        {
            // A quantity of zero or less removes the line instead of storing it.
            if (quantity <= 0)
            {
                _cart.Items.Remove(item);

                // Sync with backend
                if (_backendCartId != null)
                {
                    _ = SafeBackendOperationAsync(
                        () => SetBackendProductQuantityAsync(productId),
                        "remove item from backend cart");
                }
            }
            else
            {
                // Values above MaxQuantity are cut to it, and the backend is sent the product's
                // total after the cut.
                item.Quantity = Math.Min(quantity, item.MaxQuantity);

                // Sync with backend
                if (_backendCartId != null)
                {
                    _ = SafeBackendOperationAsync(
                        () => SetBackendProductQuantityAsync(productId),
                        "update item quantity in backend cart");
                }
            }

            await SaveCartAsync();
            OnCartChanged?.Invoke();
        }
    }

    public async Task RemoveItemAsync(Guid productId, Dictionary<string, string>? options = null)
    {
        await InitializeAsync();

        var item = _cart.Items.FirstOrDefault(i => i.ProductId == productId && OptionsMatch(i.SelectedOptions, options));
        if (item != null)
        {
            _cart.Items.Remove(item);
            await SaveCartAsync();

            // Sync with backend
            if (_backendCartId != null)
            {
                _ = SafeBackendOperationAsync(
                    () => SetBackendProductQuantityAsync(productId),
                    "remove item from backend cart");
            }

            OnCartChanged?.Invoke();
        }
    }

    public async Task ApplyDiscountCodeAsync(string code)
    {
        await InitializeAsync();

        // The code is checked against the current subtotal; a null result leaves any earlier
        // discount as it was.
        var discount = await _apiClient.ValidateDiscountCodeAsync(code, _cart.Subtotal);
        if (discount != null)
        {
            _cart.DiscountCode = code;
            _cart.AppliedDiscount = discount;
            await SaveCartAsync();
            OnCartChanged?.Invoke();
        }
    }

    public async Task RemoveDiscountCodeAsync()
    {
        await InitializeAsync();

        _cart.DiscountCode = null;
        _cart.AppliedDiscount = null;
        await SaveCartAsync();
        OnCartChanged?.Invoke();
    }

    public async Task ClearCartAsync()
    {
        // Clearing replaces the whole cart but keeps its back-end id, so any applied discount code goes too.
        _cart = new Cart { Id = _cart.Id };
        await SaveCartAsync();

        // Sync with backend
        if (_backendCartId != null)
        {
            _ = SafeBackendOperationAsync(
                () => _apiClient.ClearBackendCartAsync(_backendCartId.Value),
                "clear backend cart");
        }

        OnCartChanged?.Invoke();
    }

    /// <summary>
    /// Safely executes a backend operation with error logging.
    /// Backend failures are logged but don't throw exceptions or affect local cart.
    /// </summary>
    private async Task SafeBackendOperationAsync(Func<Task<bool>> operation, string operationName)
    {
        try
        {
            var success = await operation();
            if (!success)
            {
                // A false result is logged at debug level only; an exception is logged as a
                // warning.
                _logger.LogDebug("Backend operation '{Operation}' returned false - cart may be out of sync",
                    operationName);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex,
                "Failed to {Operation} - local cart may be out of sync with backend",
                operationName);
        }
    }

    /// <summary>
    /// The backend holds one line a product, so it is sent the total of the product's option lines,
    /// and the product is removed there once no line of it is left.
    /// </summary>
    private Task<bool> SetBackendProductQuantityAsync(Guid productId)
    {
        var quantity = _cart.Items.Where(i => i.ProductId == productId).Sum(i => i.Quantity);
        return quantity > 0
            ? _apiClient.UpdateBackendCartItemAsync(_backendCartId!.Value, productId, quantity)
            : _apiClient.RemoveFromBackendCartAsync(_backendCartId!.Value, productId);
    }

    private async Task SaveCartAsync()
    {
        try
        {
            var json = JsonSerializer.Serialize(_cart);
            await _jsRuntime.InvokeVoidAsync("localStorage.setItem", CartKey, json);
        }
        catch (Exception ex)
        {
            // Save failures are swallowed, so in-memory changes and change events still go ahead.
            _logger.LogWarning(ex, "Failed to save cart to local storage - cart may not persist across page reloads");
        }
    }

    private static bool OptionsMatch(Dictionary<string, string>? a, Dictionary<string, string>? b)
    {
        // Two null option sets count as equal, but null and an empty dictionary do not.
        if (a == null && b == null) return true;
        if (a == null || b == null) return false;
        if (a.Count != b.Count) return false;
        // Once the counts match, checking every key of a against b is enough to show the two hold
        // the same pairs.
        return a.All(kvp => b.TryGetValue(kvp.Key, out var value) && value == kvp.Value);
    }
}
