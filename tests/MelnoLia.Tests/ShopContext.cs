using Bunit;
using MelnoLia.CommerceBackend;
using MelnoLia.Commerce.Public.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Xunit;

namespace MelnoLia.Tests;

/// <summary>
/// A bUnit context joined as the website joins it: the real ShopApiClient, CartService and tax service
/// against the back-end stand-in running in memory, with a fresh store for each test.
/// </summary>
public abstract class ShopContext : BunitContext, IAsyncLifetime
{
    private WebApplication _backend = default!;
    protected HttpClient Api { get; private set; } = default!;
    protected Store Store => _backend.Services.GetRequiredService<Store>();
    protected NavigationManager Nav => Services.GetRequiredService<NavigationManager>();
    protected NotificationService Notifications => Services.GetRequiredService<NotificationService>();
    protected CartService CartService => Services.GetRequiredService<CartService>();
    protected ShopApiClient Client => Services.GetRequiredService<ShopApiClient>();

    public async Task InitializeAsync()
    {
        _backend = BackendApp.Build(Array.Empty<string>(), builder => builder.WebHost.UseTestServer());
        await _backend.StartAsync();
        var server = _backend.GetTestServer();
        Api = server.CreateClient();
        SignedInAs("jane@example.com");

        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddRadzenComponents();
        Services.AddHttpClient("CommerceApi", c => c.BaseAddress = server.BaseAddress)
            .ConfigurePrimaryHttpMessageHandler(() => server.CreateHandler());
        Services.AddScoped(_ => Api);
        Services.AddScoped<ShopApiClient>();
        Services.AddScoped<CartService>();
        Services.AddScoped<TaxCalculationService>();
    }

    async Task IAsyncLifetime.DisposeAsync()
    {
        await base.DisposeAsync();
        await _backend.DisposeAsync();
    }

    /// <summary>Names the signed-in customer on the back-end calls, as the website's client does.</summary>
    protected void SignedInAs(string email)
    {
        Api.DefaultRequestHeaders.Remove("X-Customer-Email");
        Api.DefaultRequestHeaders.Add("X-Customer-Email", email);
    }

    protected Product ProductBySlug(string slug) => Store.Products.Single(p => p.Slug == slug);

    /// <summary>Puts a product in the cart the way the product page does.</summary>
    protected async Task AddToCartAsync(string slug, int quantity = 1)
    {
        var product = await Client.GetProductBySlugAsync(slug);
        await CartService.AddItemAsync(product!, quantity);
    }
}
