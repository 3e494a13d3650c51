/*
 * Renders the shopping cart page at /cart from the state that CartService holds. It shows either
 * an empty-cart prompt or a list of line items beside an order summary. BuildRenderTree builds the
 * markup by hand, and each button's callback goes to a private handler that forwards the action to
 * CartService and sometimes shows a toast through NotificationService. OnInitializedAsync
 * subscribes to the service's change event and then loads the cart, and Dispose unsubscribes, so
 * the page redraws whenever the service reports a change. Two fields keep the discount-code text
 * and its busy flag between renders, and a constant style block is written out after the content.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using MelnoLia.Commerce.Public.Services;

namespace MelnoLia.Commerce.Public.Pages;

/// <summary>
/// The nested attribute defined at the bottom of the class sets interactive server rendering.
/// Without an interactive mode the page would still render, but none of its Click or ValueChanged
/// callbacks would ever run.
/// </summary>
[Cart.InteractiveServerRenderMode]
[Route("/cart")]
public class Cart : ComponentBase, IDisposable
{
    /// <summary>
    /// The injected properties use default! only to silence nullable warnings. The framework
    /// assigns them before any lifecycle method runs, so BuildRenderTree and the handlers read them
    /// as non-null.
    /// </summary>
    [Inject] private ShopApiClient ApiClient { get; set; } = default!;
    [Inject] private NotificationService NotificationService { get; set; } = default!;
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] private CartService CartService { get; set; } = default!;

    /// <summary>
    /// Bound two ways to the discount text box. It is set to null after a code is accepted, so the
    /// box is empty again if the discount is later removed and the input comes back.
    /// </summary>
    private string? discountCode;
    /// <summary>
    /// True only while ApplyDiscount is awaiting the service. While it is true the Apply button is
    /// disabled and shows its busy indicator.
    /// </summary>
    private bool applyingDiscount = false;

    /// <summary>
    /// Each sequence number is a fixed constant tied to its call site, not a counter. The diffing
    /// step matches frames across renders by these numbers, so reusing one number for two different
    /// calls, or computing numbers at run time, would break how updates are applied.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // PageTitle takes its text as a ChildContent fragment and sets the browser tab title.
        builder.OpenComponent<PageTitle>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Shopping Cart")));
        builder.CloseComponent();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "cart-page");
        builder.AddMarkupContent(6, "<h1 class=\"page-title\">Shopping Cart</h1>");

        // Only the IsEmpty flag picks between the empty prompt and the full layout. The Items list
        // and totals below are read only when the cart is not empty.
        if (CartService.IsEmpty)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "empty-cart");
            builder.OpenComponent<RadzenIcon>(9);
            builder.AddComponentParameter(10, "Icon", "shopping_cart");
            builder.AddComponentParameter(11, "Style", "font-size: 5rem; color: var(--rz-text-disabled-color)");
            builder.CloseComponent();
            builder.AddMarkupContent(13, "<h2>Your cart is empty</h2>");
            builder.AddMarkupContent(14, "<p>Looks like you haven't added anything to your cart yet.</p>");
            builder.OpenComponent<RadzenButton>(15);
            builder.AddComponentParameter(16, "Text", "Continue Shopping");
            builder.AddComponentParameter(17, "Icon", "storefront");
            builder.AddComponentParameter(18, "ButtonStyle", ButtonStyle.Primary);
            builder.AddComponentParameter(19, "Size", ButtonSize.Large);
            // The lambda runs only on click, so navigation happens then and not during rendering.
            builder.AddComponentParameter(20, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigation.NavigateTo("/shop")));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "cart-layout");

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "cart-items");
            // Each pass builds one card with six child divs: image, details, unit price, quantity
            // controls, line total and remove. These line up with the six columns of the
            // .cart-item grid in PageStyles.
            foreach (var item in CartService.Cart.Items)
            {
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "cart-item");

                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "item-image");
                // An item with a null or empty ImageUrl gets a placeholder icon instead of an img
                // tag, so no empty src attribute is emitted.
                if (!string.IsNullOrEmpty(item.ImageUrl))
                {
                    builder.OpenElement(29, "img");
                    builder.AddAttribute(30, "src", item.ImageUrl);
                    builder.AddAttribute(31, "alt", item.ProductName);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(32, "div");
                    builder.AddAttribute(33, "class", "placeholder");
                    builder.OpenComponent<RadzenIcon>(34);
                    builder.AddComponentParameter(35, "Icon", "image");
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "item-details");
                builder.OpenElement(39, "a");
                builder.AddAttribute(40, "class", "item-name");
                // The link is built by joining the slug straight onto /shop/product/, so a slug of
                // "blue-mug" gives "/shop/product/blue-mug".
                builder.AddAttribute(41, "href", "/shop/product/" + item.ProductSlug);
                builder.AddContent(42, item.ProductName);
                builder.CloseElement();
                if (!string.IsNullOrEmpty(item.ProductSku))
                {
                    builder.OpenElement(43, "span");
                    builder.AddAttribute(44, "class", "item-sku");
                    builder.AddContent(45, "SKU: ");
                    builder.AddContent(46, item.ProductSku);
                    builder.CloseElement();
                }
                // The null-conditional check with == true covers both a null dictionary and an
                // empty one. In either case no options div is rendered at all.
                if (item.SelectedOptions?.Any() == true)
                {
                    builder.OpenElement(47, "div");
                    builder.AddAttribute(48, "class", "item-options");
                    foreach (var option in item.SelectedOptions)
                    {
                        builder.OpenElement(49, "span");
                        builder.AddContent(50, option.Key);
                        builder.AddContent(51, ": ");
                        builder.AddContent(52, option.Value);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "item-price");
                builder.OpenElement(56, "span");
                builder.AddMarkupContent(57, "£");
                // The price is formatted with N2 under the current culture, so under an English
                // culture 1234.5 renders as "1,234.50" after the pound sign.
                builder.AddContent(58, item.UnitPrice.ToString("N2"));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "item-quantity");
                builder.OpenComponent<RadzenButton>(62);
                builder.AddComponentParameter(63, "Icon", "remove");
                builder.AddComponentParameter(64, "ButtonStyle", ButtonStyle.Light);
                builder.AddComponentParameter(65, "Size", ButtonSize.Small);
                // The lambda captures this row's item, and C# gives each foreach pass its own
                // variable, so every button acts on its own line. The new quantity is worked out
                // when the button is clicked: Quantity 3 sends 2. The selected options go with the
                // product id so the service gets the same key the row was built from.
                builder.AddComponentParameter(66, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateQuantity(item.ProductId, item.Quantity - 1, item.SelectedOptions)));
                // At Quantity 1 the minus button is disabled, so this path never asks for a
                // quantity below 1. Taking a line out of the cart goes through the remove button
                // instead.
                builder.AddComponentParameter(67, "Disabled", item.Quantity <= 1);
                builder.CloseComponent();
                builder.OpenElement(69, "span");
                builder.AddAttribute(70, "class", "quantity-value");
                builder.AddContent(71, item.Quantity);
                builder.CloseElement();
                builder.OpenComponent<RadzenButton>(73);
                builder.AddComponentParameter(74, "Icon", "add");
                builder.AddComponentParameter(75, "ButtonStyle", ButtonStyle.Light);
                builder.AddComponentParameter(76, "Size", ButtonSize.Small);
                builder.AddComponentParameter(77, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateQuantity(item.ProductId, item.Quantity + 1, item.SelectedOptions)));
                // The plus button is disabled once Quantity reaches MaxQuantity. For example, with
                // Quantity 5 and MaxQuantity 5 it is disabled, and with 4 of 5 it sends 5.
                builder.AddComponentParameter(78, "Disabled", item.Quantity >= item.MaxQuantity);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(80, "div");
                builder.AddAttribute(81, "class", "item-total");
                builder.OpenElement(82, "span");
                builder.AddMarkupContent(83, "£");
                builder.AddContent(84, item.LineTotal.ToString("N2"));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(86, "div");
                builder.AddAttribute(87, "class", "item-remove");
                builder.OpenComponent<RadzenButton>(88);
                builder.AddComponentParameter(89, "Icon", "close");
                builder.AddComponentParameter(90, "ButtonStyle", ButtonStyle.Danger);
                builder.AddComponentParameter(91, "Variant", Variant.Text);
                builder.AddComponentParameter(92, "Size", ButtonSize.Small);
                // The product name is captured here so the removal toast can still name the item
                // after the service has dropped the line.
                builder.AddComponentParameter(93, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveItem(item.ProductId, item.ProductName, item.SelectedOptions)));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(95, "aside");
            builder.AddAttribute(96, "class", "cart-summary");
            builder.AddMarkupContent(97, "<h3>Order Summary</h3>");

            builder.OpenElement(98, "div");
            builder.AddAttribute(99, "class", "summary-row");
            builder.OpenElement(100, "span");
            builder.AddContent(101, "Subtotal (");
            // ItemCount comes from the cart model as it stands. This page does not sum it from the
            // quantities of the rendered lines.
            builder.AddContent(102, CartService.Cart.ItemCount);
            builder.AddContent(103, " items)");
            builder.CloseElement();
            builder.OpenElement(105, "span");
            builder.AddMarkupContent(106, "£");
            builder.AddContent(107, CartService.Cart.Subtotal.ToString("N2"));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(109, "div");
            builder.AddAttribute(110, "class", "discount-section");
            // A discount that is already applied replaces the code input with a chip and a
            // discount row. So at most one code shows here at a time, and the input only exists
            // while no discount is applied.
            if (CartService.Cart.AppliedDiscount != null)
            {
                builder.OpenElement(111, "div");
                builder.AddAttribute(112, "class", "applied-discount");
                builder.OpenElement(113, "div");
                builder.AddAttribute(114, "class", "discount-info");
                builder.OpenComponent<RadzenIcon>(115);
                builder.AddComponentParameter(116, "Icon", "local_offer");
                builder.CloseComponent();
                builder.OpenElement(118, "span");
                builder.AddContent(119, CartService.Cart.AppliedDiscount.Code);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenComponent<RadzenButton>(121);
                builder.AddComponentParameter(122, "Icon", "close");
                builder.AddComponentParameter(123, "ButtonStyle", ButtonStyle.Light);
                builder.AddComponentParameter(124, "Size", ButtonSize.ExtraSmall);
                // The method group is wrapped with this as the receiver, so the page re-renders
                // after RemoveDiscount finishes even before the service event fires.
                builder.AddComponentParameter(125, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveDiscount));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(127, "div");
                builder.AddAttribute(128, "class", "summary-row discount");
                builder.AddMarkupContent(129, "<span>Discount</span>");
                builder.OpenElement(130, "span");
                // The minus sign is part of the markup, so DiscountAmount is shown as a positive
                // value with the sign in front. An amount of 5 renders as "-£5.00".
                builder.AddMarkupContent(131, "-£");
                builder.AddContent(132, CartService.Cart.DiscountAmount.ToString("N2"));
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(133, "div");
                builder.AddAttribute(134, "class", "discount-input");
                builder.OpenComponent<RadzenTextBox>(135);
                builder.AddComponentParameter(136, "Placeholder", "Enter discount code");
                builder.AddComponentParameter(137, "Style", "flex: 1");
                builder.AddComponentParameter(138, "Value", discountCode);
                // Together with Value and ValueExpression this forms the usual two-way binding.
                // Because the callback's receiver is this page, each change re-renders the page
                // and recomputes whether the Apply button is disabled.
                builder.AddComponentParameter(139, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => discountCode = value));
                // The text box uses this expression to identify which field it is bound to, for
                // example when it takes part in form validation.
                builder.AddComponentParameter(140, "ValueExpression", (Expression<Func<string?>>)(() => discountCode));
                builder.CloseComponent();
                builder.OpenComponent<RadzenButton>(142);
                builder.AddComponentParameter(143, "Text", "Apply");
                builder.AddComponentParameter(144, "ButtonStyle", ButtonStyle.Secondary);
                builder.AddComponentParameter(145, "Size", ButtonSize.Small);
                builder.AddComponentParameter(146, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyDiscount));
                // The button is disabled for a null, empty or all-whitespace code, such as "   ",
                // and also while a request is running, which blocks a second submit.
                builder.AddComponentParameter(147, "Disabled", string.IsNullOrWhiteSpace(discountCode) || applyingDiscount);
                builder.AddComponentParameter(148, "IsBusy", applyingDiscount);
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();

            // The shipping row is fixed markup and does not use any cart value.
            builder.AddMarkupContent(150, "<div class=\"summary-row shipping-note\"><span>Shipping</span>\r\n                    <span>Calculated at checkout</span></div>");

            builder.OpenElement(151, "div");
            builder.AddAttribute(152, "class", "summary-row total");
            builder.AddMarkupContent(153, "<span>Total</span>");
            builder.OpenElement(154, "span");
            builder.AddMarkupContent(155, "£");
            // Total is read from the cart model, not computed here from the subtotal and discount.
            builder.AddContent(156, CartService.Cart.Total.ToString("N2"));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<RadzenButton>(158);
            builder.AddComponentParameter(159, "Text", "Proceed to Checkout");
            builder.AddComponentParameter(160, "Icon", "payment");
            builder.AddComponentParameter(161, "ButtonStyle", ButtonStyle.Primary);
            builder.AddComponentParameter(162, "Size", ButtonSize.Large);
            builder.AddComponentParameter(163, "Style", "width: 100%; margin-top: 1rem");
            builder.AddComponentParameter(164, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, GoToCheckout));
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(166);
            builder.AddComponentParameter(167, "Text", "Continue Shopping");
            builder.AddComponentParameter(168, "Icon", "storefront");
            builder.AddComponentParameter(169, "ButtonStyle", ButtonStyle.Light);
            builder.AddComponentParameter(170, "Size", ButtonSize.Medium);
            builder.AddComponentParameter(171, "Style", "width: 100%; margin-top: 0.5rem");
            builder.AddComponentParameter(172, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigation.NavigateTo("/shop")));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        // The style block is written as raw markup after the page content, so it is emitted on
        // every render of this component.
        builder.AddMarkupContent(174, PageStyles);
    }

    protected override async Task OnInitializedAsync()
    {
        // Subscribe before the cart loads, so a Dispose that runs while it is loading removes the
        // handler. From then on, any change the service reports redraws this page, including
        // changes made by the handlers below.
        CartService.OnCartChanged += StateHasChanged;
        // When this await yields, the base component renders once with whatever the service holds
        // at that moment. It renders again when initialization completes.
        await CartService.InitializeAsync();
    }

    /// <summary>
    /// Removing the handler matters because the delegate keeps a reference to this component.
    /// Without this, the service would keep calling StateHasChanged on a page that has already left
    /// the screen.
    /// </summary>
    public void Dispose()
    {
        CartService.OnCartChanged -= StateHasChanged;
    }

    /// <summary>
    /// No toast is shown for quantity changes. The redraw comes from the service's change event and
    /// from the event callback finishing.
    /// </summary>
    private async Task UpdateQuantity(Guid productId, int quantity, Dictionary<string, string>? options)
    {
        await CartService.UpdateQuantityAsync(productId, quantity, options);
    }

    private async Task RemoveItem(Guid productId, string productName, Dictionary<string, string>? options)
    {
        await CartService.RemoveItemAsync(productId, options);
        // The toast is shown only after the awaited removal returns; 3000 is how long it stays
        // visible, in milliseconds.
        NotificationService.Notify(NotificationSeverity.Info, "Item Removed", $"{productName} removed from cart", 3000);
    }

    /// <summary>
    /// Success is judged by reading AppliedDiscount after the call, not by a return value. Because
    /// the input only renders when no discount is applied, a non-null value here means the code
    /// just submitted was accepted.
    /// </summary>
    private async Task ApplyDiscount()
    {
        // The handler checks again for a blank code even though the button is disabled for one, so
        // it never sends an empty code to the service.
        if (string.IsNullOrWhiteSpace(discountCode))
            return;

        // The event callback re-renders the page when this handler first yields at the await
        // below. That is what makes the busy state and the disabled button appear while the
        // request is running.
        applyingDiscount = true;

        try
        {
            await CartService.ApplyDiscountCodeAsync(discountCode);

            if (CartService.Cart.AppliedDiscount != null)
            {
                // The toast quotes discountCode before the next line clears it, so these two steps
                // must stay in this order.
                NotificationService.Notify(NotificationSeverity.Success, "Discount Applied", $"Code '{discountCode}' applied successfully", 3000);
                discountCode = null;
            }
            else
            {
                NotificationService.Notify(NotificationSeverity.Warning, "Invalid Code", "The discount code is invalid or has expired", 3000);
            }
        }
        finally
        {
            // The finally block clears the busy flag even if the service throws. Otherwise the
            // Apply button would stay disabled and busy. The exception itself still propagates.
            applyingDiscount = false;
        }
    }

    private async Task RemoveDiscount()
    {
        await CartService.RemoveDiscountCodeAsync();
        // The toast follows the awaited call and does not check whether the removal changed
        // anything.
        NotificationService.Notify(NotificationSeverity.Info, "Discount Removed", "Discount code has been removed", 3000);
    }

    private void GoToCheckout()
    {
        Navigation.NavigateTo("/checkout");
    }

    /// <summary>
    /// Most selectors are prefixed with .cart-page to keep them within this page, and color is
    /// forced with !important throughout. Below 1024px the layout becomes one column, and each item
    /// card changes to an 80px image spanning two rows, with the other parts placed in column 2.
    /// </summary>
    private const string PageStyles = """
<style>
    .cart-page,
    .cart-page * {
        color: #1a1a2e !important;
    }

    .cart-page {
        max-width: 1200px;
        margin: 0 auto;
        padding: 2rem;
    }

    .page-title {
        font-family: 'Playfair Display', serif;
        font-size: 2rem;
        margin-bottom: 2rem;
        color: #1a1a2e !important;
    }

    .empty-cart {
        display: flex;
        flex-direction: column;
        align-items: center;
        justify-content: center;
        min-height: 400px;
        gap: 1rem;
        text-align: center;
    }

    .empty-cart h2 {
        margin: 0;
        color: #1a1a2e !important;
    }

    .empty-cart p {
        color: #666 !important;
        margin-bottom: 1rem;
    }

    .cart-layout {
        display: grid;
        grid-template-columns: 1fr 380px;
        gap: 2rem;
        align-items: start;
    }

    .cart-items {
        display: flex;
        flex-direction: column;
        gap: 1rem;
    }

    .cart-item {
        display: grid;
        grid-template-columns: 100px 1fr auto auto auto auto;
        gap: 1rem;
        align-items: center;
        padding: 1.5rem;
        background: #ffffff;
        border-radius: 12px;
        box-shadow: 0 2px 8px rgba(0,0,0,0.08);
    }

    .item-image {
        width: 100px;
        height: 100px;
        border-radius: 8px;
        overflow: hidden;
        background: linear-gradient(135deg, #f5f7fa, #e4e8ec);
    }

    .item-image img {
        width: 100%;
        height: 100%;
        object-fit: cover;
    }

    .item-image .placeholder {
        width: 100%;
        height: 100%;
        display: flex;
        align-items: center;
        justify-content: center;
        font-size: 2rem;
        color: #999 !important;
    }

    .item-details {
        display: flex;
        flex-direction: column;
        gap: 0.25rem;
    }

    .item-name {
        font-weight: 600;
        color: #1a1a2e !important;
        text-decoration: none;
    }

    .item-name:hover {
        color: #4CAF50 !important;
    }

    .item-sku {
        font-size: 0.8rem;
        color: #888 !important;
    }

    .item-options {
        font-size: 0.85rem;
        color: #666 !important;
    }

    .item-price {
        font-weight: 500;
        text-align: center;
        min-width: 80px;
        color: #1a1a2e !important;
    }

    .item-quantity {
        display: flex;
        align-items: center;
        gap: 0.5rem;
    }

    .quantity-value {
        min-width: 30px;
        text-align: center;
        font-weight: 600;
        color: #1a1a2e !important;
    }

    .item-total {
        font-weight: 700;
        font-size: 1.1rem;
        text-align: right;
        min-width: 90px;
        color: #1a1a2e !important;
    }

    .cart-summary {
        background: #ffffff;
        border-radius: 12px;
        padding: 1.5rem;
        box-shadow: 0 2px 8px rgba(0,0,0,0.08);
        position: sticky;
        top: 1rem;
    }

    .cart-summary h3 {
        margin: 0 0 1.5rem 0;
        font-size: 1.25rem;
        color: #1a1a2e !important;
    }

    .summary-row {
        display: flex;
        justify-content: space-between;
        padding: 0.75rem 0;
        border-bottom: 1px solid #e0e0e0;
        color: #1a1a2e !important;
    }

    .summary-row.discount {
        color: #27ae60 !important;
    }

    .summary-row.shipping-note span:last-child {
        font-size: 0.9rem;
        color: #666 !important;
    }

    .summary-row.total {
        border-bottom: none;
        font-size: 1.25rem;
        font-weight: 700;
        padding-top: 1rem;
        color: #1a1a2e !important;
    }

    .discount-section {
        padding: 1rem 0;
        border-bottom: 1px solid #e0e0e0;
    }

    .discount-input {
        display: flex;
        gap: 0.5rem;
    }

    .applied-discount {
        display: flex;
        justify-content: space-between;
        align-items: center;
        padding: 0.5rem 0.75rem;
        background: #e8f5e9;
        border-radius: 8px;
        margin-bottom: 0.5rem;
    }

    .discount-info {
        display: flex;
        align-items: center;
        gap: 0.5rem;
        color: #27ae60 !important;
        font-weight: 500;
    }

    /* Radzen component overrides */
    .cart-page .rz-textbox,
    .cart-page input {
        background: #ffffff !important;
        color: #1a1a2e !important;
        border: 1px solid #ccc !important;
    }

    .cart-page .rz-button {
        color: inherit;
    }

    @media (max-width: 1024px) {
        .cart-layout {
            grid-template-columns: 1fr;
        }

        .cart-item {
            grid-template-columns: 80px 1fr;
            grid-template-rows: auto auto;
        }

        .item-image {
            width: 80px;
            height: 80px;
            grid-row: span 2;
        }

        .item-price, .item-quantity, .item-total, .item-remove {
            grid-column: 2;
        }
    }
</style>
""";

    /// <summary>
    /// Applied to the page at the top of the class. Mode returns the built-in interactive server
    /// render mode, which makes the page's event handlers run over a live server connection.
    /// </summary>
    internal sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => Microsoft.AspNetCore.Components.Web.RenderMode.InteractiveServer;
    }
}
