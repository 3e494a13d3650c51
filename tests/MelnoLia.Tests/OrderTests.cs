/*
 * Places orders through the shop client against the in-memory back end, then renders the order
 * confirmation and order history pages to check what they show. PlaceAsync builds a checkout with
 * the first shipping method returned, a fixed UK address and the given product lines. Tests switch
 * the signed-in customer header and shift order creation times between calls, which decides whose
 * orders a page lists and in what order.
 */
using Bunit;
using MelnoLia.Commerce.Public.Models;
using MelnoLia.Commerce.Public.Pages;
using Xunit;

namespace MelnoLia.Tests;

public class OrderTests : ShopContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    /// <summary>Places an order through the storefront's client, as the checkout page does.</summary>
    private async Task<CheckoutResult> PlaceAsync(string paymentMethod, params (string Slug, int Quantity)[] lines)
    {
        // The first shipping method returned for the country is used, so this needs the back end
        // to offer at least one.
        var methods = await Client.GetShippingMethodsAsync(0, "United Kingdom");
        return await Client.CheckoutAsync(new CheckoutRequest
        {
            Email = "jane@example.com",
            PaymentMethod = paymentMethod,
            ShippingMethodId = methods[0].Id,
            ShippingAddress = new CheckoutAddressRequest { AddressLine1 = "1 High St", City = "Leeds", PostalCode = "LS1", Country = "United Kingdom" },
            Items = lines.Select(l => new CheckoutItemRequest { ProductId = ProductBySlug(l.Slug).Id, Quantity = l.Quantity }).ToList()
        });
    }

    [Fact]
    public async Task Confirmation_shows_the_order_and_how_to_pay()
    {
        // One jute rug gives £99.00, and as the first order placed in this test its number is
        // ML-100001; bank transfer leaves it Awaiting Payment.
        var bank = await PlaceAsync("bank_transfer", ("jute-rug", 1));
        var cut = Render<OrderConfirmation>(p => p.Add(c => c.OrderId, bank.OrderId!.Value));
        cut.WaitForAssertion(() => Assert.Contains("Bank Transfer Details", cut.Markup), Wait);

        Assert.Equal(new[] { "ML-100001", "£99.00", "Awaiting Payment" }, cut.FindAll(".info-row .value").Select(e => e.TextContent));
        Assert.Equal("ML-100001", cut.Find(".detail-row.reference strong").TextContent);
        // Clicking the reference copies it through navigator.clipboard.writeText, and loose
        // interop records that call so its single argument can be checked.
        cut.Find(".detail-row.reference .value").Click();
        cut.WaitForAssertion(() => Assert.Contains("Copied to clipboard", cut.Markup), Wait);
        Assert.Equal("ML-100001", JSInterop.VerifyInvoke("navigator.clipboard.writeText").Arguments.Single());

        // Each button is picked by its text and must match exactly once; the navigation manager's
        // URI shows where the click sent the user.
        cut.FindAll("button").Single(b => b.TextContent.Contains("View My Orders")).Click();
        cut.WaitForAssertion(() => Assert.EndsWith("/account/orders", Nav.Uri), Wait);
        cut.FindAll("button").Single(b => b.TextContent.Contains("Continue Shopping")).Click();
        cut.WaitForAssertion(() => Assert.EndsWith("/shop", Nav.Uri), Wait);

        // The payment method decides the instructions section: dalsalixpay shows the
        // cryptocurrency block without bank details, and test_card shows a pending card status.
        var crypto = await PlaceAsync("dalsalixpay", ("jute-rug", 1));
        var cryptoPage = Render<OrderConfirmation>(p => p.Add(c => c.OrderId, crypto.OrderId!.Value));
        cryptoPage.WaitForAssertion(() => Assert.Contains("Cryptocurrency Payment", cryptoPage.Markup), Wait);
        Assert.DoesNotContain("Bank Transfer Details", cryptoPage.Markup);

        var card = await PlaceAsync("test_card", ("jute-rug", 1));
        var cardPage = Render<OrderConfirmation>(p => p.Add(c => c.OrderId, card.OrderId!.Value));
        cardPage.WaitForAssertion(() => Assert.Contains("Payment pending", cardPage.Find(".card-status").TextContent), Wait);

        // A fresh Guid matches no order, so the page shows its could-not-be-loaded note and puts
        // Unavailable in the second info value, where the total normally appears.
        var unknown = Render<OrderConfirmation>(p => p.Add(c => c.OrderId, Guid.NewGuid()));
        unknown.WaitForAssertion(() => Assert.Contains("could not be loaded", unknown.Find(".important-note").TextContent), Wait);
        Assert.Equal("Unavailable", unknown.FindAll(".info-row .value")[1].TextContent);
    }

    [Fact]
    public async Task Order_history_lists_newest_first_pages_and_opens_details()
    {
        // Eleven orders go to the signed-in customer: one with four lines and ten single-line bank
        // transfers.
        var big = await PlaceAsync("test_card", ("jute-rug", 1), ("wool-throw", 1), ("velvet-cushion", 2), ("ash-chopping-board", 1));
        for (var i = 0; i < 10; i++) await PlaceAsync("bank_transfer", ("linen-tea-towels", 1));
        // The four-line order was placed first, so it is Store.Orders[0]; dating it a day ahead
        // makes it head the newest-first list.
        Store.Orders[0].CreatedAt = DateTime.UtcNow.AddDays(1); // the four-line order is the newest
        SignedInAs("lee@example.org");
        // This order belongs to another customer and is dated newer still, yet it must not appear
        // in the list.
        var others = await PlaceAsync("test_card", ("jute-rug", 1));
        Store.Orders[^1].CreatedAt = DateTime.UtcNow.AddDays(2);
        SignedInAs("jane@example.com");

        var cut = Render<OrderHistory>();
        // Ten cards fill the first page, leaving one of the eleven orders for page two.
        cut.WaitForAssertion(() => Assert.Equal(10, cut.FindAll(".order-card").Count), Wait);
        Assert.Equal(big.OrderNumber, cut.Find(".order-number").TextContent);
        // The newest card shows three of its four lines and counts the fourth as +1 more.
        Assert.Equal(3, cut.Find(".order-card").QuerySelectorAll(".order-item").Length);
        Assert.Contains("+1 more item(s)", cut.Find(".more-items").TextContent);
        Assert.NotNull(cut.Find(".pagination"));
        Assert.DoesNotContain(others.OrderNumber!, cut.Markup);

        cut.FindAll(".rz-pager-page").Single(e => e.TextContent.Trim() == "2").Click();
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll(".order-card")), Wait);

        // The order left on page two is a bank transfer, and its Details button opens a dialog
        // titled with its ML-1000… number; the dialog's button closes it again.
        cut.Find(".order-actions button").Click();
        cut.WaitForAssertion(() => Assert.Contains("Order ML-1000", cut.Find(".order-detail-dialog h3").TextContent), Wait);
        Assert.Single(cut.FindAll(".status-step.completed")); // pending: placed, nothing further
        cut.Find(".dialog-actions button").Click();
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".order-detail-dialog")), Wait);
    }

    [Fact]
    public async Task Order_details_address_opens_that_order()
    {
        var order = await PlaceAsync("test_card", ("jute-rug", 2));
        // Passing the order id opens its detail dialog on load; two rugs at £99.00 each make the
        // £198.00 total.
        var cut = Render<OrderHistory>(p => p.Add(h => h.Id, order.OrderId));

        cut.WaitForAssertion(() => Assert.Equal($"Order {order.OrderNumber}", cut.Find(".order-detail-dialog h3").TextContent), Wait);
        Assert.Contains("£198.00", cut.Find(".summary-row.total").TextContent);

        SignedInAs("lee@example.org"); // another customer opens no details of it
        // For this customer the list is empty and the dialog never opens.
        var other = Render<OrderHistory>(p => p.Add(h => h.Id, order.OrderId));
        other.WaitForElement(".empty-state", Wait);
        Assert.Empty(other.FindAll(".order-detail-dialog"));
    }
}
