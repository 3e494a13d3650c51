/*
 * Initialises the public commerce module and registers it with Radzen services, loose JS interop
 * and authorisation, then renders the main layout to check the header links and their order.
 */
using Bunit;
using MelnoLia.AMS.Models;
using MelnoLia.Commerce.Public;
using MelnoLia.Commerce.Public.Website.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Radzen;
using Xunit;

namespace MelnoLia.Tests;

public class ModuleMenuTests : BunitContext
{
    [Fact]
    public async Task Initialised_module_gives_the_menu_shop_then_cart()
    {
        var module = new CommercePublicModule();
        await module.InitializeAsync(new ModuleContext { LoggerFactory = NullLoggerFactory.Instance });
        Services.AddSingleton(module);
        Services.AddRadzenComponents();
        JSInterop.Mode = JSRuntimeMode.Loose;
        AddAuthorization();

        var layout = Render<MainLayout>();

        // Each header link's text is paired with its href, with an empty string when href is
        // absent, so labels, targets and order are compared together, with Sign in after the
        // module's Shop and Cart.
        var links = layout.FindAll("header a").Select(a => (a.TextContent, a.GetAttribute("href") ?? "")).ToList();
        Assert.Equal(new[] { ("Shop", "/shop"), ("Cart", "/cart"), ("Sign in", "/login") }, links);
    }
}
