/*
 * Renders the storefront's cart page with bUnit against the in-memory shop inherited from
 * ShopContext, and checks both what the shopper sees and what reaches the back end's carts. Each
 * test fills the cart through AddToCartAsync or CartService, renders the page, clicks its buttons
 * and waits for the rerender with WaitForAssertion. Tests that check the back end poll Store.Carts
 * until it catches up. The last test checks the Cart model on its own, without rendering anything.
 */
using System.Text.Json;
using Bunit;
using MelnoLia.Commerce.Public.Models;
using Xunit;
using CartPage = MelnoLia.Commerce.Public.Pages.Cart;

namespace MelnoLia.Tests;

public class CartTests : ShopContext
{
    /// <summary>
    /// Upper bound for each WaitForAssertion, which retries its assertion after every render until
    /// it passes or this time runs out.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Single fails the test when no button, or more than one button, ends with the text, so a
    /// label shared by two buttons shows up at once.
    /// </summary>
    private static AngleSharp.Dom.IElement Button(IRenderedComponent<CartPage> cut, string text) =>
        cut.FindAll("button").Single(b => b.TextContent.Trim().EndsWith(text));

    [Fact]
    public async Task Cart_rows_change_quantity_remove_and_go_to_checkout()
    {
        // One lamp and five floor lamps. The row totals below (£49.00 and £645.00) put the units
        // at £49 and £129, and show that rows keep the order they were added in.
        await AddToCartAsync("aurora-table-lamp");
        await AddToCartAsync("ember-floor-lamp", 5);
        var cut = Render<CartPage>();

        Assert.Equal(new[] { "£49.00", "£645.00" }, cut.FindAll(".item-total").Select(e => e.TextContent.Trim()));
        // In a row's quantity control the last button raises the count and the first lowers it: 1
        // goes to 2 and back to 1, and at 1 the lower button is disabled.
        cut.Find(".cart-item .item-quantity button:last-child").Click();
        cut.WaitForAssertion(() => Assert.Equal("2", cut.Find(".quantity-value").TextContent), Wait);
        cut.Find(".cart-item .item-quantity button:first-child").Click();
        cut.WaitForAssertion(() => Assert.Equal("1", cut.Find(".quantity-value").TextContent), Wait);
        Assert.True(cut.Find(".cart-item .item-quantity button:first-child").HasAttribute("disabled"));
        Assert.True(cut.FindAll(".cart-item")[1].QuerySelector(".item-quantity button:last-child")!.HasAttribute("disabled")); // all 5 in stock

        // Find takes the first match, so this removes the lamp row and leaves the floor lamps.
        cut.Find(".item-remove button").Click();
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll(".cart-item")), Wait);
        Assert.Contains(Notifications.Messages, m => m.Summary == "Item Removed" && m.Detail == "Aurora Table Lamp removed from cart");

        Button(cut, "Proceed to Checkout").Click();
        cut.WaitForAssertion(() => Assert.EndsWith("/checkout", Nav.Uri), Wait);
    }

    [Fact]
    public async Task Option_lines_of_one_product_change_on_their_own()
    {
        // The back end cart id arrives asynchronously, so this polls up to 50 times at 50 ms for
        // it before adding anything.
        await CartService.InitializeAsync();
        for (var i = 0; i < 50 && CartService.BackendCartId == null; i++) await Task.Delay(50);
        // The back end is kept in step in the background: each step waits for it, so the calls land in order.
        async Task<int> BackendQuantity(int expected)
        {
            for (var i = 0; i < 50 && Store.Carts.Single().Items.Sum(l => l.Quantity) != expected; i++) await Task.Delay(50);
            return Store.Carts.Single().Items.Sum(l => l.Quantity);
        }
        var lamp = await Client.GetProductBySlugAsync("aurora-table-lamp");
        // The same lamp with two shades makes two rows on the page. The back end keys cart lines
        // by product id alone, so it holds at most one line for this lamp; that is why the test
        // compares summed quantities: 1 + 1 = 2.
        await CartService.AddItemAsync(lamp!, 1, new() { ["Shade"] = "Linen" });
        await CartService.AddItemAsync(lamp!, 1, new() { ["Shade"] = "Brass" });
        Assert.Equal(2, await BackendQuantity(2));
        var cut = Render<CartPage>();

        // Raising the Brass row to 2 leaves the Linen row at 1, so the back end total becomes 3.
        cut.FindAll(".cart-item")[1].QuerySelector(".item-quantity button:last-child")!.Click();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "1", "2" }, cut.FindAll(".quantity-value").Select(e => e.TextContent)), Wait);
        Assert.Equal(3, await BackendQuantity(3));
        // Removing the Brass row takes away only its 2 and leaves 1 in the back end, rather than
        // clearing the whole product.
        cut.FindAll(".item-remove button")[1].Click();
        cut.WaitForAssertion(() => Assert.Equal("Shade: Linen", cut.Find(".item-options").TextContent), Wait);
        Assert.Equal(1, await BackendQuantity(1)); // the back end keeps the Linen lamp
    }

    [Fact]
    public async Task Discount_codes_apply_warn_and_come_off()
    {
        // Two £49 lamps make a £98.00 subtotal.
        await AddToCartAsync("aurora-table-lamp", 2);
        var cut = Render<CartPage>();
        // Apply starts disabled while the code box is empty.
        Assert.True(Button(cut, "Apply").HasAttribute("disabled"));

        // A rejected code raises an Invalid Code notification and stays in the box so it can be
        // edited.
        cut.Find(".discount-input input").Change("SUMMER20");
        Button(cut, "Apply").Click();
        cut.WaitForAssertion(() => Assert.Contains(Notifications.Messages, m => m.Summary == "Invalid Code"), Wait);
        Assert.Equal("SUMMER20", cut.Find(".discount-input input").GetAttribute("value"));

        // Lower-case save10 is accepted, since codes are matched ignoring case after trimming;
        // -£9.80 is 10% of £98.00, which leaves a total of £88.20.
        cut.Find(".discount-input input").Change("save10");
        Button(cut, "Apply").Click();
        cut.WaitForAssertion(() => Assert.Equal("-£9.80", cut.Find(".summary-row.discount span:last-child").TextContent), Wait);
        Assert.Equal("£88.20", cut.Find(".summary-row.total span:last-child").TextContent);

        // Removing the applied code drops the discount row and restores the £98.00 total.
        cut.Find(".applied-discount button").Click();
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".summary-row.discount")), Wait);
        Assert.Equal("£98.00", cut.Find(".summary-row.total span:last-child").TextContent);
    }

    [Fact]
    public void Empty_cart_shows_its_empty_state()
    {
        // With nothing added, the page shows the empty message and no summary panel.
        var cut = Render<CartPage>();
        Assert.Contains("Your cart is empty", cut.Markup);
        Assert.Empty(cut.FindAll(".cart-summary"));
    }

    [Fact]
    public async Task Stored_cart_is_read_back_once_interop_is_up_and_a_guest_cart_is_made()
    {
        // Two throws at £69 give the £138 subtotal checked below.
        var stored = new Cart { Items = { new CartItem { ProductId = ProductBySlug("wool-throw").Id, ProductName = "Wool Throw", UnitPrice = 69, Quantity = 2, MaxQuantity = 18 } } };
        // While the page is prerendered the JS runtime refuses every call.
        JSInterop.Setup<string?>("localStorage.getItem", "melnolia_cart").SetException(new InvalidOperationException("prerendering"));
        // The failed read leaves the cart empty. Calling InitializeAsync again reads storage anew,
        // so a failure during prerendering does not block the later load.
        await CartService.InitializeAsync();
        Assert.True(CartService.IsEmpty);

        JSInterop.Setup<string?>("localStorage.getItem", "melnolia_cart").SetResult(JsonSerializer.Serialize(stored));
        await CartService.InitializeAsync();

        Assert.Equal(138m, CartService.Cart.Subtotal);
        // After loading, a guest cart is made in the back end for the service's session id, and
        // the local cart takes that cart's id.
        for (var i = 0; i < 50 && CartService.BackendCartId == null; i++) await Task.Delay(50);
        Assert.Equal(Store.Carts.Single(c => c.SessionId == CartService.SessionId).Id, CartService.BackendCartId);
        Assert.Equal(CartService.BackendCartId, CartService.Cart.Id);
    }

    [Fact]
    public void Cart_totals_follow_the_discount_and_survive_json()
    {
        // A £5 fixed code on a £2.50 line is cut to £2.50, and the weight is the product's 1.5
        // times quantity 1.
        var cart = new Cart
        {
            Id = Guid.NewGuid(),
            Items = { new CartItem { ProductName = "A", UnitPrice = 2.50m, Quantity = 1, Product = new Product { Weight = 1.5m } } },
            DiscountCode = "FIVEOFF",
            AppliedDiscount = new DiscountInfo { Code = "FIVEOFF", Type = "fixed", Value = 5 }
        };
        Assert.Equal(2.50m, cart.DiscountAmount); // a fixed amount never takes the total below zero
        Assert.Equal(0m, cart.Total);
        Assert.Equal(1.5m, cart.TotalWeight);

        // A JSON round trip keeps the id, the item count, the applied code and the zero total
        // worked out from them.
        var back = JsonSerializer.Deserialize<Cart>(JsonSerializer.Serialize(cart))!;
        Assert.Equal((cart.Id, 1, "FIVEOFF", 0m), (back.Id, back.ItemCount, back.AppliedDiscount!.Code, back.Total));
    }
}
