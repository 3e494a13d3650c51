/*
 * Renders the /checkout page for signed-in users, building all markup by hand through
 * RenderTreeBuilder. OnInitializedAsync loads the cart, fills contact fields from the user's
 * claims, sets a default country and fetches shipping and payment options; until it finishes, the
 * page shows only a spinner. User input flows through ValueChanged callbacks into checkoutState,
 * selectedPaymentMethod and the selected shipping method, and each render reads back from those
 * same fields. PlaceOrder checks that state and writes problems into validationErrors, which the
 * field renderers read to highlight fields. It then sends a CheckoutRequest and, on success,
 * clears the cart and navigates to the confirmation page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using MelnoLia.Commerce.Public.Models;
using MelnoLia.Commerce.Public.Services;

namespace MelnoLia.Commerce.Public.Pages;

/// <summary>
/// The Authorize attribute asks the app's route authorization to admit only signed-in users.
/// PrePopulateUserInfoAsync still tests IsAuthenticated on its own.
/// </summary>
[Authorize]
[Route("/checkout")]
[Cart.InteractiveServerRenderMode]
public class Checkout : ComponentBase, IDisposable
{
    /// <summary>
    /// Services set by dependency injection. default! silences nullable warnings, because the
    /// framework assigns these before any lifecycle method runs.
    /// </summary>
    [Inject] private AuthenticationStateProvider AuthStateProvider { get; set; } = default!;
    [Inject] private NotificationService NotificationService { get; set; } = default!;
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] private ShopApiClient ApiClient { get; set; } = default!;
    [Inject] private CartService CartService { get; set; } = default!;

    /// <summary>
    /// False until OnInitializedAsync has finished, whether it succeeded or not. While it is false,
    /// BuildRenderTree shows only the full-page spinner.
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// Holds everything the user enters. All four sub-objects are created here, so the render
    /// methods can read paths like checkoutState.Customer.Email without null checks. PlaceOrder
    /// builds the request's billing part from ShippingAddress values.
    /// </summary>
    private CheckoutState checkoutState = new()
    {
        Customer = new CustomerInfo(),
        ShippingAddress = new ShippingAddress(),
        BillingAddress = new ShippingAddress(),
        Payment = new PaymentInfo()
    };
    /// <summary>
    /// Replaced by each successful LoadShippingMethods call. It keeps its previous contents when a
    /// fetch throws.
    /// </summary>
    private List<ShippingMethod> shippingMethods = new();
    /// <summary>
    /// Filled once. LoadPaymentMethods returns early as soon as this list has entries.
    /// </summary>
    private List<PaymentMethodInfo> paymentMethods = new();
    /// <summary>
    /// Loading flags drive the inline spinners in the shipping and payment sections. The shipping
    /// flag also stops a second shipping fetch from starting while one is still running.
    /// </summary>
    private bool loadingShipping;
    private bool loadingPaymentMethods;
    /// <summary>
    /// True while PlaceOrder is waiting on the API. It disables the button and switches its label
    /// to Processing.
    /// </summary>
    private bool placingOrder;
    /// <summary>
    /// Name of the chosen payment method, matched against PaymentMethodInfo.Name. Empty means none
    /// is chosen, which ValidateCheckout reports. SelectPaymentMethod keeps this in step with
    /// checkoutState.Payment.Method.
    /// </summary>
    private string selectedPaymentMethod = "";
    /// <summary>
    /// Maps a field key to its error message. A field is highlighted only when its key equals the
    /// errorKey passed to RenderTextField. ShippingMethod and PaymentMethod have no field of their
    /// own, so they appear only in the summary.
    /// </summary>
    private Dictionary<string, string> validationErrors = new();

    /// <summary>
    /// Options for the country dropdown. The default set in OnInitializedAsync, United Kingdom, is
    /// one of these entries.
    /// </summary>
    private List<string> countries = new()
    {
        "United Kingdom", "Ireland", "France", "Germany", "Spain", "Italy",
        "Netherlands", "Belgium", "United States", "Canada", "Australia"
    };

    /// <summary>
    /// Picks one of three views: a spinner until initialization ends, an empty-cart notice, or the
    /// full form. Each view sits in its own region, so the helper methods can number their frames
    /// from zero without clashing with the sequence numbers here.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        // PageTitle sets the browser tab title through a child-content fragment.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Checkout")));
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "checkout-page");

        if (!_initialized)
        {
            builder.OpenRegion(4);
            RenderInitialLoading(builder);
            builder.CloseRegion();
        }
        else if (CartService.IsEmpty)
        {
            builder.OpenRegion(5);
            RenderEmptyCart(builder);
            builder.CloseRegion();
        }
        else
        {
            builder.OpenRegion(6);
            RenderCheckoutContent(builder);
            builder.CloseRegion();
        }

        builder.CloseElement();
        // The stylesheet is appended after the page div on every render. Its rules are scoped by
        // class names such as checkout-page, not by the component.
        builder.AddMarkupContent(7, "<style>" + PageStyles + "</style>");
    }

    /// <summary>
    /// Full-page indeterminate spinner, shown while OnInitializedAsync is still running.
    /// </summary>
    private static void RenderInitialLoading(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "loading-checkout");
        builder.OpenComponent<RadzenProgressBarCircular>(2);
        builder.AddComponentParameter(3, "ShowValue", false);
        builder.AddComponentParameter(4, "Mode", ProgressBarMode.Indeterminate);
        builder.CloseComponent();
        builder.AddMarkupContent(5, "<p>Loading checkout...</p>");
        builder.CloseElement();
    }

    /// <summary>
    /// Shown once initialization is done and CartService reports no items. This also happens after
    /// an initialization failure that left the cart empty. The button only navigates to /shop.
    /// </summary>
    private void RenderEmptyCart(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "empty-cart");
        builder.OpenComponent<RadzenIcon>(2);
        builder.AddComponentParameter(3, "Icon", "shopping_cart");
        builder.AddComponentParameter(4, "Style", "font-size: 4rem; color: #999");
        builder.CloseComponent();
        builder.AddMarkupContent(5, "<h2>Your cart is empty</h2>\n<p>Add some items to your cart before checking out.</p>");
        builder.OpenComponent<RadzenButton>(6);
        builder.AddComponentParameter(7, "Text", "Continue Shopping");
        builder.AddComponentParameter(8, "Icon", "storefront");
        builder.AddComponentParameter(9, "ButtonStyle", ButtonStyle.Primary);
        builder.AddComponentParameter(10, "Click",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigation.NavigateTo("/shop")));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Lays out, in order: the error summary, the five form sections, the place-order button, and
    /// then the order summary as a side column. The summary block appears only after a failed
    /// ValidateCheckout has left entries in validationErrors.
    /// </summary>
    private void RenderCheckoutContent(RenderTreeBuilder builder)
    {
        if (validationErrors.Any())
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "validation-summary");
            builder.OpenComponent<RadzenIcon>(2);
            builder.AddComponentParameter(3, "Icon", "error_outline");
            builder.CloseComponent();
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "validation-summary-content");
            builder.AddMarkupContent(6, "<strong>Please fix the following errors:</strong>");
            builder.OpenElement(7, "ul");
            // Lists every message, including ShippingMethod and PaymentMethod, which have no field
            // to sit next to. All list items share sequence numbers 8 and 9.
            foreach (var error in validationErrors)
            {
                builder.OpenElement(8, "li");
                builder.AddContent(9, error.Value);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "checkout-layout");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "checkout-main");

        builder.OpenRegion(14);
        RenderContactSection(builder);
        builder.CloseRegion();

        builder.OpenRegion(15);
        RenderShippingAddressSection(builder);
        builder.CloseRegion();

        builder.OpenRegion(16);
        RenderShippingMethodSection(builder);
        builder.CloseRegion();

        builder.OpenRegion(17);
        RenderPaymentSection(builder);
        builder.CloseRegion();

        builder.OpenRegion(18);
        RenderNotesSection(builder);
        builder.CloseRegion();

        // Place order button
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "place-order-section");
        builder.OpenElement(21, "button");
        builder.AddAttribute(22, "type", "button");
        builder.AddAttribute(23, "class", "place-order-btn");
        // The callback's receiver is this component. It therefore re-renders when PlaceOrder first
        // yields at its await, which shows Processing, and again when PlaceOrder completes.
        builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PlaceOrder));
        // Blazor omits a boolean attribute whose value is false, so the button is enabled except
        // while an order is being placed. Disabling it is what stops a second click from starting
        // another PlaceOrder during the request.
        builder.AddAttribute(25, "disabled", placingOrder);
        if (placingOrder)
        {
            builder.AddMarkupContent(26, "<span>Processing...</span>");
        }
        else
        {
            builder.AddMarkupContent(27, "<span>Place Order</span>");
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        // Rendered after checkout-main inside checkout-layout, so it forms the 380px right-hand
        // column. The stylesheet moves it above the form on narrow screens.
        builder.OpenRegion(28);
        RenderOrderSummary(builder);
        builder.CloseRegion();

        builder.CloseElement();
    }

    /// <summary>
    /// Wraps the heading in a region at the caller's sequence, so every section can reuse the same
    /// inner numbers. The leading space separates the title text from the icon.
    /// </summary>
    private static void RenderSectionHeader(RenderTreeBuilder builder, int sequence, string icon, string title)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "h2");
        builder.OpenComponent<RadzenIcon>(1);
        builder.AddComponentParameter(2, "Icon", icon);
        builder.CloseComponent();
        builder.AddContent(3, " " + title);
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderTextField(RenderTreeBuilder builder, int sequence, string fieldClass, string labelMarkup,
        string placeholder, string? errorKey, string? value, Action<string> setValue,
        Expression<Func<string>> valueExpression)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", fieldClass);
        builder.AddMarkupContent(2, labelMarkup);
        builder.OpenComponent<RadzenTextBox>(3);
        builder.AddComponentParameter(4, "Placeholder", placeholder);
        builder.AddComponentParameter(5, "Style", "width: 100%");
        if (errorKey != null)
        {
            // Looks up errorKey in validationErrors. The red styling therefore appears only after
            // ValidateCheckout has flagged this key, and it disappears after a later validation
            // that passes the field.
            builder.AddComponentParameter(6, "class", validationErrors.ContainsKey(errorKey) ? "field-error" : "");
        }
        builder.AddComponentParameter(7, "Value", value);
        // The receiver is this component, so every value change written back by setValue is
        // followed by a re-render of the page.
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.AddComponentParameter(9, "ValueExpression", valueExpression);
        builder.CloseComponent();
        // Message shown under the field. The same text also appears in the summary at the top of
        // the form.
        if (errorKey != null && validationErrors.TryGetValue(errorKey, out var error))
        {
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "validation-error");
            builder.AddContent(12, error);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderContactSection(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "checkout-section");
        RenderSectionHeader(builder, 2, "person", "Contact Information");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "form-grid");

        // Email gets an errorKey even though it is optional, so the format check in
        // ValidateCheckout can flag it. Last Name and Phone pass null and are never flagged.
        RenderTextField(builder, 5, "form-field full-width",
            "<label>Email Address <span class=\"optional-hint\">(for order updates)</span></label>",
            "you@example.com", "Email", checkoutState.Customer.Email,
            value => checkoutState.Customer.Email = value, () => checkoutState.Customer.Email);

        RenderTextField(builder, 6, "form-field", "<label>First Name *</label>",
            "First name", "FirstName", checkoutState.Customer.FirstName,
            value => checkoutState.Customer.FirstName = value, () => checkoutState.Customer.FirstName);

        RenderTextField(builder, 7, "form-field", "<label>Last Name</label>",
            "Last name", null, checkoutState.Customer.LastName,
            value => checkoutState.Customer.LastName = value, () => checkoutState.Customer.LastName);

        RenderTextField(builder, 8, "form-field full-width", "<label>Phone (optional)</label>",
            "Phone number", null, checkoutState.Customer.Phone,
            value => checkoutState.Customer.Phone = value, () => checkoutState.Customer.Phone);

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderShippingAddressSection(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "checkout-section");
        RenderSectionHeader(builder, 2, "local_shipping", "Shipping Address");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "form-grid");

        // The keys AddressLine1, City and PostalCode here must stay spelled exactly as in
        // ValidateCheckout for their errors to show next to these fields.
        RenderTextField(builder, 5, "form-field full-width", "<label>Address Line 1 *</label>",
            "Street address", "AddressLine1", checkoutState.ShippingAddress.AddressLine1,
            value => checkoutState.ShippingAddress.AddressLine1 = value, () => checkoutState.ShippingAddress.AddressLine1);

        RenderTextField(builder, 6, "form-field full-width", "<label>Address Line 2</label>",
            "Apartment, suite, etc.", null, checkoutState.ShippingAddress.AddressLine2,
            value => checkoutState.ShippingAddress.AddressLine2 = value, () => checkoutState.ShippingAddress.AddressLine2);

        RenderTextField(builder, 7, "form-field", "<label>City *</label>",
            "City", "City", checkoutState.ShippingAddress.City,
            value => checkoutState.ShippingAddress.City = value, () => checkoutState.ShippingAddress.City);

        RenderTextField(builder, 8, "form-field", "<label>Postal Code *</label>",
            "Postal code", "PostalCode", checkoutState.ShippingAddress.PostalCode,
            value => checkoutState.ShippingAddress.PostalCode = value, () => checkoutState.ShippingAddress.PostalCode);

        // Country uses a dropdown instead of RenderTextField, so that choosing a value can also
        // fire a Change callback.
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "form-field full-width");
        builder.AddMarkupContent(11, "<label>Country *</label>");
        builder.OpenComponent<RadzenDropDown<string>>(12);
        builder.AddComponentParameter(13, "Data", countries);
        builder.AddComponentParameter(14, "Style", "width: 100%");
        // Change runs OnCountryChanged, which fetches shipping methods again for the country held
        // in ShippingAddress.Country. ValueChanged below is what writes the chosen country into
        // that property.
        builder.AddComponentParameter(15, "Change", EventCallback.Factory.Create<object>(this, OnCountryChanged));
        builder.AddComponentParameter(16, "Value", checkoutState.ShippingAddress.Country);
        builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this,
            value => checkoutState.ShippingAddress.Country = value));
        builder.AddComponentParameter(18, "ValueExpression",
            (Expression<Func<string>>)(() => checkoutState.ShippingAddress.Country));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Small inline spinner with a caption. The shipping and payment sections show it while their
    /// own loading flag is set.
    /// </summary>
    private static void RenderLoadingSection(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "loading-section");
        builder.OpenComponent<RadzenProgressBarCircular>(2);
        builder.AddComponentParameter(3, "ShowValue", false);
        builder.AddComponentParameter(4, "Mode", ProgressBarMode.Indeterminate);
        builder.AddComponentParameter(5, "Size", ProgressBarCircularSize.Small);
        builder.CloseComponent();
        builder.OpenElement(6, "span");
        builder.AddContent(7, text);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Warning alert that adds its text as encoded content. The user cannot close it.
    /// </summary>
    private static void RenderWarningAlert(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<RadzenAlert>(0);
        builder.AddComponentParameter(1, "AlertStyle", AlertStyle.Warning);
        builder.AddComponentParameter(2, "AllowClose", false);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Unlike RenderWarningAlert, this adds its string as raw markup, so callers pass HTML such as
    /// strong and br tags. The callers here pass only fixed strings written in this class.
    /// </summary>
    private static void RenderPaymentInfoAlert(RenderTreeBuilder builder, int sequence, string markup)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<RadzenAlert>(0);
        builder.AddComponentParameter(1, "AlertStyle", AlertStyle.Info);
        builder.AddComponentParameter(2, "Shade", Shade.Darker);
        builder.AddComponentParameter(3, "AllowClose", false);
        builder.AddComponentParameter(4, "class", "payment-info");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, markup)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Shows one of three states: a spinner while loading, one clickable card per method, or a
    /// warning when the list is empty.
    /// </summary>
    private void RenderShippingMethodSection(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "checkout-section");
        RenderSectionHeader(builder, 2, "inventory_2", "Shipping Method");

        if (loadingShipping)
        {
            RenderLoadingSection(builder, 3, "Loading shipping options...");
        }
        else if (shippingMethods.Any())
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "option-list");
            foreach (var method in shippingMethods)
            {
                // Selection is compared by Id, so a card stays marked as selected across a reload
                // as long as the new list has a method with the same Id.
                var isSelected = checkoutState.SelectedShippingMethod?.Id == method.Id;

                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "option-card " + (isSelected ? "selected" : ""));
                // C# gives each foreach iteration its own variable, so each card's lambda selects
                // the method it was rendered for.
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectShipping(method)));
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "option-radio");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "radio-dot " + (isSelected ? "checked" : ""));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "option-info");
                builder.OpenElement(15, "strong");
                builder.AddContent(16, method.Name);
                builder.CloseElement();
                if (!string.IsNullOrEmpty(method.EstimatedDelivery))
                {
                    builder.OpenElement(17, "span");
                    builder.AddAttribute(18, "class", "option-detail");
                    builder.AddContent(19, method.EstimatedDelivery);
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "option-price");
                // Free methods show a FREE badge instead of a price. Otherwise FinalPrice is
                // formatted with N2 in the current culture; under an English culture, 4.5 is shown
                // as £4.50.
                if (method.IsFree)
                {
                    builder.AddMarkupContent(22, "<span class=\"free-badge\">FREE</span>");
                }
                else
                {
                    builder.OpenElement(23, "span");
                    builder.AddContent(24, "£" + method.FinalPrice.ToString("N2"));
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();
        }
        else
        {
            // An empty list also appears when the shipping fetch failed. The failure itself is
            // shown as an error notice, beside this warning.
            RenderWarningAlert(builder, 25, "Please select a country to see shipping options.");
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Lists payment methods as cards, then adds extra content chosen by the selected name: card
    /// fields, a bank transfer note, or a dalsalixpay note. Any other name gets nothing below the
    /// list.
    /// </summary>
    private void RenderPaymentSection(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "checkout-section");
        RenderSectionHeader(builder, 2, "payment", "Payment Method");

        if (loadingPaymentMethods)
        {
            RenderLoadingSection(builder, 3, "Loading payment methods...");
        }
        else if (paymentMethods.Any())
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "option-list");
            foreach (var method in paymentMethods)
            {
                // Selection is tracked by Name, which is the value SelectPaymentMethod stores.
                var isSelected = selectedPaymentMethod == method.Name;

                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "option-card " + (isSelected ? "selected" : ""));
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectPaymentMethod(method)));
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "option-radio");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "radio-dot " + (isSelected ? "checked" : ""));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "option-info");
                builder.OpenElement(15, "strong");
                builder.AddContent(16, method.DisplayName);
                builder.CloseElement();
                if (!string.IsNullOrEmpty(method.Description))
                {
                    builder.OpenElement(17, "span");
                    builder.AddAttribute(18, "class", "option-detail");
                    builder.AddContent(19, method.Description);
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "option-icon");
                builder.OpenComponent<RadzenIcon>(22);
                // GetPaymentIcon lowercases the name before matching, while the checks below
                // compare selectedPaymentMethod with case-sensitive equality.
                builder.AddComponentParameter(23, "Icon", GetPaymentIcon(method.Name));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            // The card fields appear only for these two exact names. They pass no errorKey, so
            // ValidateCheckout never checks them.
            if (selectedPaymentMethod == "test_card" || selectedPaymentMethod == "stripe")
            {
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "card-form");

                RenderTextField(builder, 26, "form-field full-width", "<label>Card Number</label>",
                    "1234 5678 9012 3456", null, checkoutState.Payment.CardNumber,
                    value => checkoutState.Payment.CardNumber = value, () => checkoutState.Payment.CardNumber);

                RenderTextField(builder, 27, "form-field", "<label>Expiry Date</label>",
                    "MM/YY", null, checkoutState.Payment.CardExpiry,
                    value => checkoutState.Payment.CardExpiry = value, () => checkoutState.Payment.CardExpiry);

                RenderTextField(builder, 28, "form-field", "<label>CVC</label>",
                    "123", null, checkoutState.Payment.CardCvc,
                    value => checkoutState.Payment.CardCvc = value, () => checkoutState.Payment.CardCvc);

                builder.CloseElement();
            }
            else if (selectedPaymentMethod == "bank_transfer")
            {
                RenderPaymentInfoAlert(builder, 29,
                    "<strong>Bank Transfer</strong><br>\nAfter placing your order, you will receive bank details to complete the payment.");
            }
            else if (selectedPaymentMethod == "dalsalixpay")
            {
                RenderPaymentInfoAlert(builder, 30,
                    "<strong>Cryptocurrency Payment</strong><br>\nPay with Bitcoin, Ethereum, or Litecoin. You will be redirected after placing your order.");
            }
        }
        else
        {
            RenderWarningAlert(builder, 31, "No payment methods available. Please contact support.");
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Free-text notes bound to checkoutState.OrderNotes and sent as Notes in the request. They are
    /// never validated.
    /// </summary>
    private void RenderNotesSection(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "checkout-section");
        RenderSectionHeader(builder, 2, "notes", "Order Notes (optional)");
        builder.OpenComponent<RadzenTextArea>(3);
        builder.AddComponentParameter(4, "Placeholder", "Any special instructions for your order");
        builder.AddComponentParameter(5, "Rows", 3);
        builder.AddComponentParameter(6, "Style", "width: 100%");
        builder.AddComponentParameter(7, "Value", checkoutState.OrderNotes);
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this,
            value => checkoutState.OrderNotes = value));
        builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<string>>)(() => checkoutState.OrderNotes));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// One label and amount row, placed in a region at the caller's sequence. The amount arrives
    /// already formatted by the caller.
    /// </summary>
    private static void RenderSummaryRow(RenderTreeBuilder builder, int sequence, string rowClass, string label, string amount)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", rowClass);
        builder.OpenElement(2, "span");
        builder.AddContent(3, label);
        builder.CloseElement();
        builder.OpenElement(4, "span");
        builder.AddContent(5, amount);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Side panel listing the cart lines and totals. Subtotal and discount are read from
    /// CartService.Cart, and shipping and total from checkoutState. The discount row appears only
    /// when DiscountAmount is above zero.
    /// </summary>
    private void RenderOrderSummary(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "aside");
        builder.AddAttribute(1, "class", "order-summary");
        builder.AddMarkupContent(2, "<h3>Order Summary</h3>");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "summary-items");
        // Reads CartService.Cart directly on each render, so the re-render triggered by
        // OnCartChanged shows the current items.
        foreach (var item in CartService.Cart.Items)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "summary-item");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "item-image");
            if (!string.IsNullOrEmpty(item.ImageUrl))
            {
                builder.OpenElement(9, "img");
                builder.AddAttribute(10, "src", item.ImageUrl);
                builder.AddAttribute(11, "alt");
                builder.CloseElement();
            }
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "item-qty");
            // Quantity is drawn as a badge on the image corner. The span is rendered even when the
            // item has no image.
            builder.AddContent(14, item.Quantity);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "item-info");
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "item-name");
            builder.AddContent(19, item.ProductName);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(20, "span");
            builder.AddAttribute(21, "class", "item-price");
            builder.AddContent(22, "£" + item.LineTotal.ToString("N2"));
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "summary-totals");
        RenderSummaryRow(builder, 25, "summary-row", "Subtotal", "£" + CartService.Cart.Subtotal.ToString("N2"));
        if (CartService.Cart.DiscountAmount > 0)
        {
            RenderSummaryRow(builder, 26, "summary-row discount", "Discount", "-£" + CartService.Cart.DiscountAmount.ToString("N2"));
        }
        RenderSummaryRow(builder, 27, "summary-row", "Shipping", "£" + checkoutState.ShippingCost.ToString("N2"));
        RenderSummaryRow(builder, 28, "summary-row total", "Total", "£" + checkoutState.OrderTotal.ToString("N2"));
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Runs once per component instance, and the order of steps matters. The cart is loaded before
    /// checkoutState refers to it, and the country is set before LoadShippingMethods reads it. The
    /// catch mainly covers CartService.InitializeAsync, because both loaders and
    /// PrePopulateUserInfoAsync catch their own errors. The finally sets _initialized even on
    /// failure, so the page always leaves the spinner.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Initialize cart service
            await CartService.InitializeAsync();
            // OnCartChanged also reassigns this, so checkoutState.Cart keeps pointing at the cart
            // CartService currently holds.
            checkoutState.Cart = CartService.Cart;

            // Subscribe to cart changes
            CartService.OnCartChanged += OnCartChanged;

            // Pre-populate user info if authenticated
            await PrePopulateUserInfoAsync();

            // Set default country
            if (string.IsNullOrEmpty(checkoutState.ShippingAddress?.Country))
            {
                // ShippingAddress is created in the field initializer, which is why the
                // null-forgiving operator is used here.
                checkoutState.ShippingAddress!.Country = "United Kingdom";
            }

            // Load shipping and payment methods in parallel
            await Task.WhenAll(
                LoadShippingMethods(),
                LoadPaymentMethods()
            );
        }
        catch (Exception ex)
        {
            // The error is only written to the console. The user sees no notification from this
            // catch.
            Console.WriteLine($"Checkout init error: {ex.Message}");
        }
        finally
        {
            _initialized = true;
        }
    }

    /// <summary>
    /// Copies the email and the name from the user's claims into checkoutState.Customer, replacing
    /// what was there. A failure is logged, and any fields already written before it stay as they
    /// are.
    /// </summary>
    private async Task PrePopulateUserInfoAsync()
    {
        try
        {
            var authState = await AuthStateProvider.GetAuthenticationStateAsync();
            var user = authState.User;

            // Anonymous users return without any change to the form.
            if (user.Identity?.IsAuthenticated == true)
            {
                // Email
                var email = user.FindFirst(ClaimTypes.Email)?.Value ?? user.FindFirst("email")?.Value;
                // Email comes from the standard email claim type first, then from a claim named
                // email. If the first claim exists but is empty, the second is not tried, and
                // nothing is written.
                if (!string.IsNullOrEmpty(email))
                {
                    checkoutState.Customer.Email = email;
                }

                // Name
                var displayName = user.FindFirst("displayName")?.Value
                    ?? user.FindFirst(ClaimTypes.Name)?.Value
                    ?? user.FindFirst("unique_name")?.Value;

                // The name comes from displayName, then the standard name claim, then unique_name;
                // the first claim present wins. An empty value stops the lookup here and leaves
                // the name fields untouched.
                if (!string.IsNullOrEmpty(displayName))
                {
                    // Splits at the first space only. For example, "first middle last" gives
                    // FirstName "first" and LastName "middle last", while a single word leaves
                    // LastName unchanged.
                    var nameParts = displayName.Split(' ', 2);
                    checkoutState.Customer.FirstName = nameParts[0];
                    if (nameParts.Length > 1)
                    {
                        checkoutState.Customer.LastName = nameParts[1];
                    }
                }

                // Runs for every authenticated user, even when no email claim was found.
                Console.WriteLine($"Pre-populated checkout for authenticated user: {email}");
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error pre-populating user info: {ex.Message}");
        }
    }

    /// <summary>
    /// Handler for CartService's change event. It may be raised outside the renderer's
    /// synchronization context, so the re-render goes through InvokeAsync. It only re-renders;
    /// shipping methods are not fetched again for the new cart total.
    /// </summary>
    private void OnCartChanged()
    {
        checkoutState.Cart = CartService.Cart;
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Detaches the handler so CartService stops calling into this component after it leaves the
    /// page. Removing a handler that was never added does nothing, so Dispose also works when
    /// initialization stopped before subscribing.
    /// </summary>
    public void Dispose()
    {
        CartService.OnCartChanged -= OnCartChanged;
    }

    /// <summary>
    /// Fetches shipping methods for the cart total and the current country. A call made while a
    /// fetch is still running returns at once without fetching. This is how the initial load and
    /// country changes share one loader.
    /// </summary>
    private async Task LoadShippingMethods()
    {
        if (loadingShipping) return;
        loadingShipping = true;

        try
        {
            // The country falls back to United Kingdom when ShippingAddress is null.
            shippingMethods = await ApiClient.GetShippingMethodsAsync(
                CartService.Cart.Total,
                checkoutState.ShippingAddress?.Country ?? "United Kingdom");

            Console.WriteLine($"Loaded {shippingMethods.Count} shipping methods");

            // Keep the selected method while the country still offers it, else select the first
            // offered (none when the country has none)
            if (shippingMethods.All(m => m.Id != checkoutState.SelectedShippingMethod?.Id))
            {
                // FirstOrDefault returns null for an empty list, and the ! only silences the
                // compiler. SelectedShippingMethod then becomes null, which ValidateCheckout
                // reports as a missing shipping method.
                SelectShipping(shippingMethods.FirstOrDefault()!);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Failed to load shipping methods: {ex.Message}");
            // Unlike a payment failure, this one is shown to the user for 3000 ms. shippingMethods
            // keeps what it held before the failed fetch.
            NotificationService.Notify(NotificationSeverity.Error, "Error",
                "Failed to load shipping options. Please try again.", duration: 3000);
        }
        finally
        {
            // Cleared in finally, so that a failed fetch does not leave the guard above blocking
            // every later call.
            loadingShipping = false;
        }
    }

    /// <summary>
    /// Loads payment methods at most once: it returns early while loading, or once the list has
    /// entries. An empty result or a failure leaves the list empty, so a later call would try
    /// again. Failures are only logged, and the section then shows the no-methods warning.
    /// </summary>
    private async Task LoadPaymentMethods()
    {
        if (loadingPaymentMethods || paymentMethods.Any()) return;
        loadingPaymentMethods = true;

        try
        {
            paymentMethods = await ApiClient.GetPaymentMethodsAsync();

            Console.WriteLine($"Loaded {paymentMethods.Count} payment methods");

            // Auto-select first method if available
            if (paymentMethods.Any() && string.IsNullOrEmpty(selectedPaymentMethod))
            {
                SelectPaymentMethod(paymentMethods.First());
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Failed to load payment methods: {ex.Message}");
        }
        finally
        {
            loadingPaymentMethods = false;
        }
    }

    /// <summary>
    /// Handler for the country dropdown's Change event.
    /// </summary>
    private async Task OnCountryChanged()
    {
        // Reload shipping methods when country changes
        await LoadShippingMethods();
    }

    /// <summary>
    /// Stores the chosen method, where null clears the choice, and re-renders. The summary then
    /// reads ShippingCost and OrderTotal from checkoutState on that render.
    /// </summary>
    private void SelectShipping(ShippingMethod method)
    {
        checkoutState.SelectedShippingMethod = method;
        StateHasChanged();
    }

    /// <summary>
    /// Stores the method's Name in two places. selectedPaymentMethod drives rendering, validation
    /// and the request, while Payment.Method stays on checkoutState.
    /// </summary>
    private void SelectPaymentMethod(PaymentMethodInfo method)
    {
        selectedPaymentMethod = method.Name;
        if (checkoutState.Payment != null)
        {
            checkoutState.Payment.Method = method.Name;
        }
        StateHasChanged();
    }

    /// <summary>
    /// Maps a method name to a Material icon name, ignoring case. For example, "Stripe" gives
    /// credit_card, and an unlisted name such as "voucher" falls through to payment.
    /// </summary>
    private string GetPaymentIcon(string methodName)
    {
        return methodName.ToLowerInvariant() switch
        {
            "stripe" or "test_card" => "credit_card",
            "paypal" => "account_balance_wallet",
            "bank_transfer" => "account_balance",
            "manual" => "receipt_long",
            "dalsalixpay" => "currency_bitcoin",
            _ => "payment"
        };
    }

    /// <summary>
    /// Rebuilds validationErrors from scratch, so fields that are now fixed lose their error on the
    /// next attempt. Returns true only when no error was added. The keys written here must match
    /// the errorKey arguments used in the render methods.
    /// </summary>
    private bool ValidateCheckout()
    {
        validationErrors.Clear();

        // Email is optional, but must have a valid format when filled in
        var email = checkoutState.Customer?.Email;
        // A blank or whitespace-only email is allowed. Otherwise the only check is for an @ sign,
        // so "a@" passes and "abc" fails.
        if (!string.IsNullOrWhiteSpace(email) && !email.Contains("@"))
        {
            validationErrors["Email"] = "Please enter a valid email address";
        }

        // First Name is required
        if (string.IsNullOrWhiteSpace(checkoutState.Customer?.FirstName))
        {
            validationErrors["FirstName"] = "First name is required";
        }

        // Shipping address fields required
        if (string.IsNullOrWhiteSpace(checkoutState.ShippingAddress?.AddressLine1))
        {
            validationErrors["AddressLine1"] = "Shipping address is required";
        }

        if (string.IsNullOrWhiteSpace(checkoutState.ShippingAddress?.City))
        {
            validationErrors["City"] = "City is required";
        }

        if (string.IsNullOrWhiteSpace(checkoutState.ShippingAddress?.PostalCode))
        {
            validationErrors["PostalCode"] = "Postal code is required";
        }

        // Shipping method must be selected
        if (checkoutState.SelectedShippingMethod == null)
        {
            validationErrors["ShippingMethod"] = "Please select a shipping method";
        }

        // Payment method must be selected
        if (string.IsNullOrEmpty(selectedPaymentMethod))
        {
            validationErrors["PaymentMethod"] = "Please select a payment method";
        }

        return !validationErrors.Any();
    }

    /// <summary>
    /// Validates, then builds a CheckoutRequest from checkoutState and the cart and submits it.
    /// When validation fails, it returns before setting placingOrder, so the button stays enabled
    /// and the error summary appears. placingOrder is reset in finally whatever the outcome.
    /// </summary>
    private async Task PlaceOrder()
    {
        if (!ValidateCheckout())
        {
            StateHasChanged();
            return;
        }

        placingOrder = true;

        try
        {
            var request = new CheckoutRequest
            {
                Email = checkoutState.Customer?.Email ?? string.Empty,
                FirstName = checkoutState.Customer?.FirstName,
                LastName = checkoutState.Customer?.LastName,
                Phone = checkoutState.Customer?.Phone,
                ShippingMethodId = checkoutState.SelectedShippingMethod?.Id,
                ShippingCost = checkoutState.ShippingCost,
                Notes = checkoutState.OrderNotes,
                PaymentMethod = selectedPaymentMethod,
                DiscountCode = CartService.Cart.DiscountCode,
                ShippingAddress = new CheckoutAddressRequest
                {
                    AddressLine1 = checkoutState.ShippingAddress?.AddressLine1 ?? "",
                    AddressLine2 = checkoutState.ShippingAddress?.AddressLine2,
                    City = checkoutState.ShippingAddress?.City ?? "",
                    State = checkoutState.ShippingAddress?.State,
                    PostalCode = checkoutState.ShippingAddress?.PostalCode,
                    Country = checkoutState.ShippingAddress?.Country ?? ""
                },
                BillingAddress = new CheckoutAddressRequest
                {
                    AddressLine1 = checkoutState.ShippingAddress?.AddressLine1 ?? "",
                    AddressLine2 = checkoutState.ShippingAddress?.AddressLine2,
                    City = checkoutState.ShippingAddress?.City ?? "",
                    State = checkoutState.ShippingAddress?.State,
                    PostalCode = checkoutState.ShippingAddress?.PostalCode,
                    Country = checkoutState.ShippingAddress?.Country ?? ""
                },
                Items = CartService.Cart.Items.Select(item => new CheckoutItemRequest
                {
                    ProductId = item.ProductId,
                    ProductName = item.ProductName,
                    ProductSku = item.ProductSku,
                    Quantity = item.Quantity,
                    UnitPrice = item.UnitPrice
                }).ToList()
            };

            // The await yields here, and that yield lets the Processing label render while the
            // request runs.
            var result = await ApiClient.CheckoutAsync(request);

            // An order counts as placed only when the result also carries an OrderId. A success
            // flag without one takes the error branch.
            if (result.Success && result.OrderId.HasValue)
            {
                // The cart is cleared before the notice and the navigation. The confirmation route
                // uses OrderId, while the notice shows OrderNumber.
                await CartService.ClearCartAsync();
                NotificationService.Notify(NotificationSeverity.Success, "Order Placed",
                    $"Thank you! Order #{result.OrderNumber}", duration: 3000);

                Navigation.NavigateTo($"/order-confirmation/{result.OrderId}");
            }
            else
            {
                // Shows the server's ErrorMessage when there is one, otherwise a fixed text. The
                // form keeps its values so the user can try again.
                NotificationService.Notify(NotificationSeverity.Error, "Order Failed",
                    result.ErrorMessage ?? "Failed to place order. Please try again.", duration: 3000);
            }
        }
        catch (Exception ex)
        {
            // Covers exceptions from building or sending the request and from the success branch.
            // The user sees a generic message, and details go only to the console.
            Console.WriteLine($"Order error: {ex.Message}");
            NotificationService.Notify(NotificationSeverity.Error, "Error",
                "Failed to place order. Please try again.", duration: 3000);
        }
        finally
        {
            placingOrder = false;
        }
    }

    /// <summary>
    /// Stylesheet emitted inside a style element. Many rules use !important to force dark text over
    /// Radzen's own colors, and later rules restore green or white for the badges and the selected
    /// dot. At 1024px width or less, the layout collapses to one column and the order summary moves
    /// above the form.
    /// </summary>
    private const string PageStyles = @"
    .checkout-page,
    .checkout-page * {
        color: #1a1a2e !important;
    }

    .checkout-page {
        max-width: 1200px;
        margin: 0 auto;
        padding: 2rem;
    }

    .loading-checkout {
        display: flex;
        flex-direction: column;
        align-items: center;
        justify-content: center;
        min-height: 400px;
        gap: 1rem;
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

    .checkout-layout {
        display: grid;
        grid-template-columns: 1fr 380px;
        gap: 2rem;
        align-items: start;
    }

    .checkout-main {
        display: flex;
        flex-direction: column;
        gap: 1.5rem;
    }

    .checkout-section {
        background: #ffffff;
        border-radius: 12px;
        padding: 1.5rem;
        box-shadow: 0 2px 8px rgba(0,0,0,0.08);
    }

    .checkout-section h2 {
        margin: 0 0 1.25rem 0;
        font-size: 1.25rem;
        color: #1a1a2e;
        display: flex;
        align-items: center;
        gap: 0.5rem;
    }

    .form-grid {
        display: grid;
        grid-template-columns: 1fr 1fr;
        gap: 1rem;
    }

    .form-field {
        display: flex;
        flex-direction: column;
        gap: 0.5rem;
    }

    .form-field.full-width {
        grid-column: span 2;
    }

    .form-field label {
        font-weight: 500;
        color: #333;
        font-size: 0.9rem;
    }

    .loading-section {
        display: flex;
        align-items: center;
        gap: 1rem;
        padding: 1rem;
        color: #666;
    }

    .option-list {
        display: flex;
        flex-direction: column;
        gap: 0.75rem;
    }

    .option-card {
        display: flex;
        align-items: center;
        gap: 1rem;
        padding: 1rem;
        border: 2px solid #e0e0e0;
        border-radius: 8px;
        cursor: pointer;
        transition: all 0.2s;
        background: #fafafa;
    }

    .option-card:hover {
        border-color: #4CAF50;
        background: #f5fff5;
    }

    .option-card.selected {
        border-color: #4CAF50;
        background: #e8f5e9;
    }

    .option-radio {
        width: 24px;
        height: 24px;
        border-radius: 50%;
        border: 2px solid #ccc;
        display: flex;
        align-items: center;
        justify-content: center;
        flex-shrink: 0;
    }

    .radio-dot {
        width: 12px;
        height: 12px;
        border-radius: 50%;
        background: transparent;
        transition: all 0.2s;
    }

    .radio-dot.checked {
        background: #4CAF50;
    }

    .option-card.selected .option-radio {
        border-color: #4CAF50;
    }

    .option-info {
        flex: 1;
        display: flex;
        flex-direction: column;
        gap: 0.25rem;
    }

    .option-info strong {
        color: #1a1a2e;
    }

    .option-detail {
        font-size: 0.85rem;
        color: #666;
    }

    .option-price {
        font-weight: 600;
        color: #1a1a2e;
    }

    .free-badge {
        color: #4CAF50;
        font-weight: 700;
    }

    .option-icon {
        font-size: 1.5rem;
        color: #4CAF50;
    }

    .card-form {
        display: grid;
        grid-template-columns: 1fr 1fr;
        gap: 1rem;
        margin-top: 1rem;
        padding: 1rem;
        background: #f5f5f5;
        border-radius: 8px;
    }

    .payment-info {
        margin-top: 1rem;
    }

    .place-order-section {
        padding: 1rem 0;
    }

    .place-order-btn {
        width: 100%;
        padding: 1rem 2rem;
        font-size: 1.1rem;
        font-weight: 600;
        background: #4CAF50;
        color: white !important;
        border: none;
        border-radius: 8px;
        cursor: pointer;
        transition: background 0.2s;
    }

    .place-order-btn:hover:not(:disabled) {
        background: #43a047;
    }

    .place-order-btn:disabled {
        background: #ccc;
        cursor: not-allowed;
    }

    .order-summary {
        background: #ffffff;
        border-radius: 12px;
        padding: 1.5rem;
        box-shadow: 0 2px 8px rgba(0,0,0,0.08);
        position: sticky;
        top: 1rem;
    }

    .order-summary h3 {
        margin: 0 0 1rem 0;
        color: #1a1a2e;
    }

    .summary-items {
        display: flex;
        flex-direction: column;
        gap: 1rem;
        padding-bottom: 1rem;
        border-bottom: 1px solid #e0e0e0;
        max-height: 300px;
        overflow-y: auto;
    }

    .summary-item {
        display: flex;
        align-items: center;
        gap: 1rem;
    }

    .summary-item .item-image {
        position: relative;
        width: 50px;
        height: 50px;
        border-radius: 8px;
        overflow: hidden;
        background: #f0f0f0;
    }

    .summary-item .item-image img {
        width: 100%;
        height: 100%;
        object-fit: cover;
    }

    .item-qty {
        position: absolute;
        top: -6px;
        right: -6px;
        background: #4CAF50;
        color: white;
        width: 20px;
        height: 20px;
        border-radius: 50%;
        display: flex;
        align-items: center;
        justify-content: center;
        font-size: 0.7rem;
        font-weight: 600;
    }

    .summary-item .item-info {
        flex: 1;
    }

    .summary-item .item-name {
        font-size: 0.85rem;
        color: #1a1a2e;
    }

    .summary-item .item-price {
        font-weight: 500;
        color: #1a1a2e;
    }

    .summary-totals {
        padding-top: 1rem;
    }

    .summary-row {
        display: flex;
        justify-content: space-between;
        padding: 0.5rem 0;
        color: #1a1a2e;
    }

    .summary-row.discount {
        color: #4CAF50;
    }

    .summary-row.total {
        font-size: 1.25rem;
        font-weight: 700;
        padding-top: 1rem;
        border-top: 1px solid #e0e0e0;
        margin-top: 0.5rem;
    }

    /* Radzen component overrides - force dark text on light backgrounds */
    .checkout-page .rz-textbox,
    .checkout-page .rz-textarea,
    .checkout-page .rz-dropdown,
    .checkout-page .rz-inputtext,
    .checkout-page input,
    .checkout-page textarea,
    .checkout-page select {
        background: #ffffff !important;
        color: #1a1a2e !important;
        border: 1px solid #ccc !important;
    }

    .checkout-page .rz-textbox::placeholder,
    .checkout-page input::placeholder,
    .checkout-page textarea::placeholder {
        color: #888 !important;
    }

    .checkout-page .rz-dropdown-label,
    .checkout-page .rz-dropdown-item,
    .checkout-page .rz-listbox-item {
        color: #1a1a2e !important;
    }

    .checkout-page .rz-button.rz-button-success {
        background: #4CAF50 !important;
        color: white !important;
    }

    .checkout-page h2,
    .checkout-page h3,
    .checkout-page label,
    .checkout-page span,
    .checkout-page p,
    .checkout-page strong {
        color: #1a1a2e !important;
    }

    .checkout-page .free-badge {
        color: #4CAF50 !important;
    }

    .checkout-page .option-icon,
    .checkout-page .radio-dot.checked {
        color: #4CAF50 !important;
        background: #4CAF50 !important;
    }

    .checkout-page .item-qty {
        color: white !important;
        background: #4CAF50 !important;
    }

    /* Validation styles */
    .validation-summary {
        display: flex;
        align-items: flex-start;
        gap: 1rem;
        padding: 1rem 1.25rem;
        background: #fef2f2;
        border: 1px solid #ef4444;
        border-radius: 8px;
        margin-bottom: 1.5rem;
        color: #b91c1c !important;
    }

    .validation-summary .rz-icon {
        font-size: 1.5rem;
        color: #ef4444 !important;
        flex-shrink: 0;
        margin-top: 2px;
    }

    .validation-summary-content {
        flex: 1;
    }

    .validation-summary-content strong {
        color: #b91c1c !important;
        display: block;
        margin-bottom: 0.5rem;
    }

    .validation-summary ul {
        margin: 0;
        padding-left: 1.25rem;
        color: #b91c1c !important;
    }

    .validation-summary li {
        color: #b91c1c !important;
        margin-bottom: 0.25rem;
    }

    .validation-error {
        color: #ef4444 !important;
        font-size: 0.8rem;
        margin-top: 0.25rem;
        display: block;
    }

    .optional-hint {
        font-weight: 400;
        color: #888 !important;
        font-size: 0.85em;
    }

    .checkout-page .field-error,
    .checkout-page .field-error input,
    .checkout-page .rz-textbox.field-error {
        border-color: #ef4444 !important;
        background: #fef2f2 !important;
    }

    @media (max-width: 1024px) {
        .checkout-layout {
            grid-template-columns: 1fr;
        }

        .order-summary {
            position: static;
            order: -1;
        }

        .form-grid, .card-form {
            grid-template-columns: 1fr;
        }

        .form-field.full-width {
            grid-column: 1;
        }
    }
";
}
