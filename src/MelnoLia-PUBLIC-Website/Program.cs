/*
 * Configures and starts the storefront host. Each scope gets one HttpClient aimed at the commerce
 * back end and carrying the signed-in customer's email, and ShopApiClient and
 * TaxCalculationService take that client through their constructors. Anonymous users are sent to
 * /login, and pages run as interactive server components. The commerce module is initialized
 * before the app serves requests and disposed when the host stops.
 */
using System.Security.Claims;
using MelnoLia.AMS;
using MelnoLia.AMS.Models;
using MelnoLia.Commerce.Public;
using MelnoLia.Commerce.Public.Services;
using MelnoLia.Commerce.Public.Website.Components;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Components.Authorization;
using Radzen;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();

// The pages call the commerce back end with relative api/... addresses on this base.
var commerceApi = new Uri(builder.Configuration["CommerceApi:BaseUrl"]!);
builder.Services.AddHttpClient("CommerceApi", client => client.BaseAddress = commerceApi);
// Each call also names the customer signed in on this circuit, whose orders the back end answers with.
builder.Services.AddScoped(sp =>
{
    var client = sp.GetRequiredService<IHttpClientFactory>().CreateClient("CommerceApi");
    // The header is set once per scope, from the user at the moment the client is first resolved.
    var user = sp.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync().GetAwaiter().GetResult().User;
    client.DefaultRequestHeaders.Add("X-Customer-Email", user.FindFirst(ClaimTypes.Email)?.Value);
    return client;
});
builder.Services.AddScoped<ShopApiClient>();
builder.Services.AddScoped<CartService>();
builder.Services.AddScoped<TaxCalculationService>();
builder.Services.AddRadzenComponents();

builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(options => options.LoginPath = "/login");
builder.Services.AddAuthorization();
builder.Services.AddCascadingAuthenticationState();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

var module = new CommercePublicModule();
builder.Services.AddSingleton(module);

var app = builder.Build();
await module.InitializeAsync(new ModuleContext { LoggerFactory = app.Services.GetRequiredService<ILoggerFactory>() });
app.Lifetime.ApplicationStopping.Register(() => module.DisposeAsync().GetAwaiter().GetResult());

app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapGet("/", () => Results.Redirect("/shop"));
app.MapSignInStandIn();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();
