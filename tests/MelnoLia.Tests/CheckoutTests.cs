/*
 * Renders both checkout pages with bUnit against the in-memory shop and checks prefilling,
 * country-dependent shipping choices, payment options, validation, the order written to
 * Store.Orders and the back end's refusals. Checkout is a single form whose summary updates as
 * choices change. CheckoutIndex steps through address, shipping method, payment and a final
 * summary with a Next button. Each order test ends either with one order, stock taken and an empty
 * cart, or with no order and the cart kept. The last test calls TaxCalculationService directly.
 */
using System.Security.Claims;
using Bunit;
using MelnoLia.Commerce.Domain;
using MelnoLia.Commerce.Public.Pages;
using MelnoLia.Commerce.Public.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using CheckoutPage = MelnoLia.Commerce.Public.Pages.Checkout;

namespace MelnoLia.Tests;

public class CheckoutTests : ShopContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Looks inputs up by placeholder text; Find throws when none matches, which fails the test.
    /// </summary>
    private static AngleSharp.Dom.IElement Input<T>(IRenderedComponent<T> cut, string placeholder) where T : Microsoft.AspNetCore.Components.IComponent =>
        cut.Find($"input[placeholder='{placeholder}']");

    /// <summary>
    /// bUnit's test authorization signs in Jane Doe with name and email claims, which the checkout
    /// form reads to prefill the email and both name fields.
    /// </summary>
    private void SignIn()
    {
        var auth = AddAuthorization();
        auth.SetAuthorized("Jane Doe");
        auth.SetClaims(new Claim(ClaimTypes.Name, "Jane Doe"), new Claim(ClaimTypes.Email, "jane@example.com"));
    }

    /// <summary>
    /// A Berlin address which, together with the prefilled name and email, completes the form.
    /// </summary>
    private static void FillAddress(IRenderedComponent<CheckoutPage> cut)
    {
        Input(cut, "Street address").Change("1 Hauptstr.");
        Input(cut, "City").Change("Berlin");
        Input(cut, "Postal code").Change("10115");
    }

    [Fact]
    public async Task Checkout_prefills_validates_and_places_the_order()
    {
        SignIn();
        // Two £69 throws make £138, and SAVE10 takes 10% of that, £13.80.
        await AddToCartAsync("wool-throw", 2);
        await CartService.ApplyDiscountCodeAsync("SAVE10");
        var cut = Render<CheckoutPage>();
        cut.WaitForAssertion(() => Assert.Contains("Standard Delivery", cut.Markup), Wait);

        // The name claim is split at the space into first and last name.
        Assert.Equal(new[] { "jane@example.com", "Jane", "Doe" },
            new[] { "you@example.com", "First name", "Last name" }.Select(p => Input(cut, p).GetAttribute("value")));
        Assert.Contains("FREE", cut.Find(".option-card.selected").TextContent); // free over £50 in the UK
        Assert.NotNull(cut.Find(".card-form"));

        // Picking Germany selects EU Standard and drops Standard Delivery, which does not deliver
        // there.
        cut.FindAll(".rz-dropdown-item").Single(e => e.TextContent.Trim() == "Germany").Click();
        cut.WaitForAssertion(() => Assert.Contains("EU Standard", cut.Find(".option-card.selected").TextContent), Wait);
        Assert.DoesNotContain("Standard Delivery", cut.Markup);
        Assert.Equal("£136.70", cut.Find(".summary-row.total span:last-child").TextContent); // 138 - 13.80 + 12.50

        // Choosing Bank Transfer hides the card form and shows the bank-details note.
        cut.FindAll(".option-card").Single(c => c.TextContent.Contains("Bank Transfer")).Click();
        cut.WaitForAssertion(() => Assert.Contains("you will receive bank details", cut.Markup), Wait);
        Assert.Empty(cut.FindAll(".card-form"));

        // With the first name cleared and no address filled in, submitting shows the summary and
        // four field errors, and creates no order.
        Input(cut, "First name").Change("");
        cut.Find(".place-order-btn").Click();
        var errors = cut.WaitForElement(".validation-summary", Wait).TextContent;
        Assert.Contains("First name is required", errors);
        Assert.Contains("Shipping address is required", errors);
        Assert.Equal(4, cut.FindAll(".validation-error").Count);
        Assert.Empty(Store.Orders);

        Input(cut, "First name").Change("Jane");
        FillAddress(cut);
        cut.Find(".place-order-btn").Click();

        // The order records bank_transfer and the £136.70 total, which means no tax was added.
        // Stock falls from 18 to 16 because PlaceOrder subtracts the quantities when it creates
        // the order. This page confirms at /order-confirmation/{id} and empties the cart.
        cut.WaitForAssertion(() => Assert.Single(Store.Orders), Wait);
        var order = Store.Orders[0];
        Assert.Equal((136.70m, "bank_transfer", "jane@example.com"), (order.Total, order.PaymentMethod, order.Email));
        Assert.Equal(16, ProductBySlug("wool-throw").StockQuantity);
        cut.WaitForAssertion(() => Assert.EndsWith($"/order-confirmation/{order.Id}", Nav.Uri), Wait);
        Assert.True(CartService.IsEmpty);
    }

    [Fact]
    public async Task Checkout_shows_the_back_ends_refusal_and_keeps_the_cart()
    {
        SignIn();
        // The cart holds 2, but stock is then cut to 1. Changing the cart does not check stock in
        // the back end, only PlaceOrder does, and its refusal message reaches the shopper as a
        // notification.
        await AddToCartAsync("wool-throw", 2);
        ProductBySlug("wool-throw").StockQuantity = 1;
        var cut = Render<CheckoutPage>();
        cut.WaitForAssertion(() => Assert.Contains("Standard Delivery", cut.Markup), Wait);

        FillAddress(cut);
        cut.Find(".place-order-btn").Click();

        cut.WaitForAssertion(() => Assert.Contains(Notifications.Messages, m => m.Detail == "Only 1 of Wool Throw left in stock"), Wait);
        Assert.Empty(Store.Orders);
        Assert.False(CartService.IsEmpty);
        Assert.DoesNotContain("confirmation", Nav.Uri);
    }

    [Fact]
    public async Task Checkout_index_steps_through_to_the_order()
    {
        // Waits for the back end cart and then for its first line, so the back end holds the
        // saucepans before the page renders.
        await CartService.InitializeAsync();
        for (var i = 0; i < 50 && CartService.BackendCartId == null; i++) await Task.Delay(50);
        await AddToCartAsync("copper-saucepan", 2);
        for (var i = 0; i < 50 && Store.Carts.Single().Items.Count == 0; i++) await Task.Delay(50);

        var cut = Render<CheckoutIndex>();
        // The address step starts with United States as the country, and Next stays disabled until
        // the required fields are filled.
        cut.WaitForAssertion(() => Assert.Contains("United States", cut.Find(".address-fields").TextContent), Wait);
        AngleSharp.Dom.IElement Next() => cut.FindAll("button").Single(b => b.TextContent.Trim() == "Next");
        Assert.True(Next().HasAttribute("disabled"));

        foreach (var (field, value) in new[] { ("First name", "Sam"), ("Last name", "Roe"), ("Email", "sam@example.com"),
                     ("Address", "5 Elm St"), ("City", "Austin"), ("Postal code", "73301") })
            Input(cut, field).Change(value);
        // The checkbox opens a second address block, and Same as shipping closes it again; Next is
        // enabled after that.
        cut.Find(".rz-chkbox").Click();
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".address-fields").Count), Wait);
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Same as shipping").Click();
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll(".address-fields")), Wait);

        cut.WaitForAssertion(() => Assert.False(Next().HasAttribute("disabled")), Wait);
        Next().Click();
        // The radio buttons appear only after Next, so the click itself is retried inside
        // WaitForAssertion.
        cut.WaitForAssertion(() => cut.FindAll(".rz-radio-btn").Single(r => r.TextContent.Contains("International")).Click(), Wait);
        // Adding 3 × 3.8 = 11.40 to the 24 base makes 35.40, the same Price + RatePerKg × weight
        // as the back end's PriceForWeight.
        cut.WaitForAssertion(() => Assert.Equal("Shipping: £35.40", cut.Find(".shipping-cost").TextContent), Wait); // 24 + 3 a kg x 3.8 kg
        Next().Click();
        cut.WaitForAssertion(() => cut.FindAll(".rz-radio-btn").Single(r => r.TextContent.Contains("Cash on delivery")).Click(), Wait);
        cut.WaitForAssertion(() => Assert.False(Next().HasAttribute("disabled")), Wait);
        Next().Click();

        // Spaces and newlines are stripped before comparing. The £158 subtotal is two saucepans at
        // £79, and 158 + 35.40 + 11.46 = 204.86.
        cut.WaitForAssertion(() => Assert.Equal("Subtotal£158.00Shipping£35.40Tax£11.46Total£204.86", cut.Find(".totals").TextContent.Replace(" ", "").Replace("\n", "")), Wait);
        ProductBySlug("copper-saucepan").StockQuantity = 1; // the back end refuses: the shopper is told and stays
        // The refused order leaves Store.Orders empty and the cart intact, so the same button can
        // be pressed again.
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Place Order").Click();
        cut.WaitForAssertion(() => Assert.Contains(Notifications.Messages, m => m.Summary == "Order Failed"), Wait);
        Assert.Empty(Store.Orders);
        Assert.False(CartService.IsEmpty);

        // With stock back at 15 the second attempt succeeds. This page confirms at
        // /checkout/confirmation/{id}, unlike Checkout's /order-confirmation/{id}.
        ProductBySlug("copper-saucepan").StockQuantity = 15;
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Place Order").Click();

        cut.WaitForAssertion(() => Assert.Single(Store.Orders), Wait);
        var order = Store.Orders[0];
        Assert.Equal((204.86m, 11.46m, "cod"), (order.Total, order.TaxAmount, order.PaymentMethod));
        cut.WaitForAssertion(() => Assert.EndsWith($"/checkout/confirmation/{order.Id}", Nav.Uri), Wait);
        Assert.True(CartService.IsEmpty);
    }

    [Fact]
    public void Checkout_index_with_an_empty_cart_goes_to_the_cart()
    {
        // With nothing in the cart, CheckoutIndex sends the shopper to /cart.
        var cut = Render<CheckoutIndex>();
        cut.WaitForAssertion(() => Assert.EndsWith("/cart", Nav.Uri), Wait);
    }

    [Fact]
    public async Task Tax_takes_the_category_rate_else_the_country_rate()
    {
        // Two lines of goods: 1 × £100 in the standard category and 3 × £10 in the reduced one.
        var tax = Services.GetRequiredService<TaxCalculationService>();
        var lines = new List<TaxCalculationService.TaxLineItem>
        {
            new() { Quantity = 1, UnitPriceExclTax = 100m, TaxCategoryId = "standard" },
            new() { Quantity = 3, UnitPriceExclTax = 10m, TaxCategoryId = "reduced" }
        };
        // Address.CountryId takes the country's Guid as a string.
        var uk = Store.Countries.Single(c => c.TwoLetterIsoCode == "GB").Id.ToString();

        // The UK gives £21.50 on the £130 of goods, while an address with no country gives no tax
        // at all.
        Assert.Equal(21.50m, (await tax.CalculateTaxAsync(lines, new Address { CountryId = uk })).TotalTax);
        Assert.Equal(0m, (await tax.CalculateTaxAsync(lines, new Address())).TotalTax);
    }
}
