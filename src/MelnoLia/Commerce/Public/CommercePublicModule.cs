/*
 * Describes the public storefront as an application module. When InitializeAsync runs, it fills
 * the EndPoints list with routes for browsing, the cart, checkout and customer order history.
 * Browsing and cart routes set Anonymous to true, while checkout, order confirmation and the
 * account pages set it to false. Only Shop and Cart are flagged VisibleInMenu; the other routes
 * are reached by link, and braced segments such as {slug} or {orderId} are route parameters.
 * Dependencies and Widgets stay empty, and the module offers neither a search provider nor tests.
 */
using Microsoft.Extensions.Logging;
using MelnoLia.AMS.Interfaces;
using MelnoLia.AMS.Models;

namespace MelnoLia.Commerce.Public;

public class CommercePublicModule : IAppModule
{
    public string Name { get; set; } = "Commerce Storefront";
    /// <summary>
    /// Each read builds a new Version instance with the fixed value 1.0.0. Unlike Name and Icon,
    /// which have setters, callers cannot change it.
    /// </summary>
    public System.Version Version => new(1, 0, 0);
    public bool Enabled { get; set; } = true;
    public string Description => "Customer-facing e-commerce storefront with product catalog, shopping cart, and checkout";
    public string Icon { get; set; } = "storefront";

    public List<string> Dependencies { get; } = new();
    public List<ModuleEndPoint> EndPoints { get; } = new();
    public List<ModuleWidget> Widgets { get; } = new();

    /// <summary>
    /// Returning null means this module contributes no search provider, and Tests returns null in
    /// the same way.
    /// </summary>
    public IModuleSearchProvider? SearchProvider => null;
    public IModuleTest? Tests => null;

    /// <summary>
    /// EndPoints is never cleared before the entries are added, so a second call appends another
    /// eight entries with the same paths.
    /// </summary>
    public Task InitializeAsync(ModuleContext context)
    {
        var logger = context.LoggerFactory.CreateLogger<CommercePublicModule>();
        logger.LogInformation("Initializing {ModuleName} v{Version}", Name, Version);

        // Register public-facing endpoints
        EndPoints.Add(new ModuleEndPoint
        {
            Text = "Shop",
            Path = "/shop",
            Icon = "storefront",
            Type = EndPointType.Menu,
            Anonymous = true,
            Order = 100,
            VisibleInMenu = true,
            Tooltip = "Browse our products"
        });

        EndPoints.Add(new ModuleEndPoint
        {
            Text = "Product Details",
            Path = "/shop/product/{slug}",
            Icon = "inventory_2",
            Type = EndPointType.Menu,
            Anonymous = true,
            Order = 101,
            VisibleInMenu = false
        });

        EndPoints.Add(new ModuleEndPoint
        {
            Text = "Category",
            Path = "/shop/category/{slug}",
            Icon = "category",
            Type = EndPointType.Menu,
            Anonymous = true,
            Order = 102,
            VisibleInMenu = false
        });

        // Shopping cart
        EndPoints.Add(new ModuleEndPoint
        {
            Text = "Cart",
            Path = "/cart",
            Icon = "shopping_cart",
            Type = EndPointType.Menu,
            Anonymous = true,
            Order = 110,
            VisibleInMenu = true,
            Tooltip = "View your shopping cart"
        });

        // Checkout flow (requires authentication)
        EndPoints.Add(new ModuleEndPoint
        {
            Text = "Checkout",
            Path = "/checkout",
            Icon = "payment",
            Type = EndPointType.Menu,
            Anonymous = false,
            Order = 120,
            VisibleInMenu = false
        });

        EndPoints.Add(new ModuleEndPoint
        {
            Text = "Order Confirmation",
            Path = "/checkout/confirmation/{orderId}",
            Icon = "check_circle",
            Type = EndPointType.Menu,
            Anonymous = false,
            Order = 121,
            VisibleInMenu = false
        });

        // Customer account area
        EndPoints.Add(new ModuleEndPoint
        {
            Text = "My Orders",
            Path = "/account/orders",
            Icon = "receipt_long",
            Type = EndPointType.Menu,
            Anonymous = false,
            Order = 130,
            VisibleInMenu = false
        });

        EndPoints.Add(new ModuleEndPoint
        {
            Text = "Order Details",
            Path = "/account/orders/{id}",
            Icon = "receipt",
            Type = EndPointType.Menu,
            Anonymous = false,
            Order = 131,
            VisibleInMenu = false
        });

        // The count logged here is the list's total after this call, which is eight on the first
        // run.
        logger.LogInformation("{ModuleName} initialized with {EndpointCount} endpoints", Name, EndPoints.Count);

        return Task.CompletedTask;
    }

    /// <summary>
    /// InitializeAsync keeps only the eight endpoint entries and a local logger, so there is
    /// nothing to release here.
    /// </summary>
    public Task DisposeAsync()
    {
        return Task.CompletedTask;
    }
}
