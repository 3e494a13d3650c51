/*
 * Shows the page a shopper lands on after checkout for one order, reached by either of two routes
 * that carry the order's GUID. On first initialisation it asks ShopApiClient for the order's
 * payment instructions and keeps isLoading true until that call ends, whether it returns or
 * throws. BuildRenderTree then draws a spinner, or the bank, crypto, card and general blocks that
 * the response carries, or a note when nothing came back. The markup is built by hand, and small
 * static helpers each open a region at one sequence number so their own frames can count from
 * zero. Clicking a copiable bank detail copies it through JS interop and shows a toast for two
 * seconds, and the crypto button leaves the app for the payment URL with a full page load.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using MelnoLia.Commerce.Public.Services;

namespace MelnoLia.Commerce.Public.Pages;

/// <summary>
/// Both templates bind the same OrderId parameter; the :guid constraint means a last segment that
/// is not a GUID matches neither route.
/// </summary>
[Route("/order-confirmation/{OrderId:guid}")]
[Route("/checkout/confirmation/{OrderId:guid}")]
public class OrderConfirmation : ComponentBase
{
    /// <summary>
    /// The framework assigns these injected services before OnInitializedAsync runs; default! only
    /// silences the nullable warning until then.
    /// </summary>
    [Inject] IJSRuntime JSRuntime { get; set; } = default!;
    [Inject] ShopApiClient ShopApi { get; set; } = default!;
    [Inject] NavigationManager Navigation { get; set; } = default!;

    /// <summary>
    /// Filled from the {OrderId} route segment. It is read by the load in OnInitializedAsync and by
    /// the order-number text when no payment data is present.
    /// </summary>
    [Parameter] public Guid OrderId { get; set; }

    /// <summary>
    /// Starts true so the first render, which happens while the API call is still pending, shows
    /// the spinner rather than the failure note.
    /// </summary>
    private bool isLoading = true;
    /// <summary>
    /// Null both before the load finishes and after a failed load; isLoading is what tells the two
    /// states apart in BuildRenderTree.
    /// </summary>
    private PaymentInstructionsDto? paymentInfo;
    /// <summary>
    /// Holds the text just copied, or null. The render reads only whether it is set, and shows the
    /// toast while it is.
    /// </summary>
    private string? copiedMessage;

    /// <summary>
    /// ComponentBase renders once when this task first yields at the awaited API call, and again
    /// when it completes. So the spinner and the loaded page each get a render without any explicit
    /// StateHasChanged here.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadPaymentInstructions();
    }

    private async Task LoadPaymentInstructions()
    {
        // On the first call this is already true; setting it keeps the spinner correct if the load
        // is ever run again.
        isLoading = true;

        try
        {
            // Whatever the client returns, null included, is stored as is; only a thrown exception
            // reaches the catch below.
            paymentInfo = await ShopApi.GetPaymentInstructionsAsync(OrderId);
        }
        catch (Exception ex)
        {
            // A failed load leaves paymentInfo null. The page then drops the payment sections,
            // the order number falls back to the id prefix, and a note says the details could not
            // be loaded.
            Console.WriteLine($"Error loading payment instructions: {ex.Message}");
        }
        finally
        {
            // Cleared in finally so the spinner stops after success and failure alike; from then
            // on the page renders from paymentInfo alone.
            isLoading = false;
        }
    }

    /// <summary>
    /// Turns the API's status word into label text. Example: "PAID" lowers to "paid" and shows
    /// "Paid"; "pending" shows "Awaiting Payment", so the word "Pending" appears only through the
    /// fallback arm.
    /// </summary>
    private string GetPaymentStatusDisplay(string? status)
    {
        // Matching is case-insensitive, and a null or unrecognised status reads as "Pending", as
        // in the status class and the card section below.
        return status?.ToLowerInvariant() switch
        {
            "paid" => "Paid",
            "pending" => "Awaiting Payment",
            "processing" => "Processing",
            "failed" => "Payment Failed",
            "refunded" => "Refunded",
            _ => "Pending"
        };
    }

    /// <summary>
    /// Called from a copiable bank row's click handler with that row's value. The browser Clipboard
    /// API is called by its global path, and copiedMessage is set only after that call resolves, so
    /// the toast appears only when the write succeeded.
    /// </summary>
    private async Task CopyToClipboard(string text)
    {
        try
        {
            await JSRuntime.InvokeVoidAsync("navigator.clipboard.writeText", text);
            copiedMessage = text;
            // Without this call the toast would never show. The click callback's automatic renders
            // come when the handler first yields, before copiedMessage is set, and when it
            // finishes, after it has been cleared again.
            StateHasChanged();

            // The wait is awaited, not blocking, so the page stays usable while the toast is up;
            // the second StateHasChanged then removes it.
            await Task.Delay(2000);
            copiedMessage = null;
            StateHasChanged();
        }
        catch
        {
            // Failed to copy - clipboard may not be available
        }
    }

    /// <summary>
    /// forceLoad: true makes the browser load the URL in full, bypassing the app's router, so the
    /// app is left entirely for the payment page.
    /// </summary>
    private void OpenCryptoPayment(string url)
    {
        Navigation.NavigateTo(url, forceLoad: true);
    }

    /// <summary>
    /// Each call site passes a fixed sequence number so the diff can match frames between renders,
    /// and these must stay literal constants rather than computed values. Helpers take a single
    /// number for their whole output and open a region, inside which their own numbering restarts
    /// at zero.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // PageTitle sets the document title; its text is supplied as a fragment written through
        // its own nested builder.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Order Confirmed")));
        builder.CloseComponent();

        // The outer div centres the card, and everything but the title and the stylesheet is built
        // inside the card div.
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "confirmation-page");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "confirmation-card");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "success-icon");
        // AddIcon uses sequence 9 for its whole region, whatever frames it adds inside.
        AddIcon(builder, 9, "check_circle", "font-size: 5rem; color: #27ae60");
        builder.CloseElement();

        builder.AddMarkupContent(10, "<h1>Thank You!</h1>");
        builder.AddMarkupContent(11, "<p class=\"subtitle\">Your order has been placed successfully.</p>");

        // Order summary
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "order-info");
        // When payment data is missing, the first eight characters of the GUID's default
        // hyphenated text are used instead, upper-cased. Example: an id beginning 3f2a9c1e- shows
        // 3F2A9C1E. That format always has eight hex digits before the first hyphen, so Substring
        // cannot run short.
        AddInfoRow(builder, 14, "Order Number", "value order-number",
            paymentInfo?.OrderNumber ?? OrderId.ToString().Substring(0, 8).ToUpper());
        // N2 adds group separators and two decimals in the current culture, after a literal pound
        // sign; 1234.5 shows as £1,234.50 under a culture using commas. Without data, the text
        // separates a load still running from one that ended empty.
        AddInfoRow(builder, 15, "Total", "value",
            paymentInfo != null ? $"£{paymentInfo.Total:N2}" : isLoading ? "Loading..." : "Unavailable");
        // The CSS class uses the lower-cased status, so "pending" and "paid" in any letter case
        // pick up the coloured .status-pending and .status-paid styles. Any other value gets a
        // class with no style.
        AddInfoRow(builder, 16, "Payment Status", "value status-" + (paymentInfo?.PaymentStatus?.ToLowerInvariant() ?? "pending"),
            GetPaymentStatusDisplay(paymentInfo?.PaymentStatus));
        builder.CloseElement();

        // While loading, only the spinner shows. After loading, a null paymentInfo (a failed or
        // not-found request) shows a note in place of the payment sections. The bank, crypto and
        // card blocks are independent, so more than one can appear together.
        if (isLoading)
        {
            // ShowValue false hides the percentage text, so the circular bar acts as a plain busy
            // indicator beside the label.
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "loading-spinner");
            builder.OpenComponent<RadzenProgressBarCircular>(19);
            builder.AddComponentParameter(20, "ShowValue", false);
            builder.AddComponentParameter(21, "Size", ProgressBarCircularSize.Small);
            builder.CloseComponent();
            builder.AddMarkupContent(22, "<span>Loading payment details...</span>");
            builder.CloseElement();
        }
        else if (paymentInfo != null)
        {
            // Each method block is rendered only when the response carries its details object, and
            // each is closed before the next one starts.
            var bank = paymentInfo.BankDetails;
            if (bank != null)
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "payment-instructions bank-transfer");
                AddHeading(builder, 25, "account_balance", "Bank Transfer Details");
                builder.AddMarkupContent(26, "<p class=\"instruction-text\">Please transfer the order total to the following account:</p>");

                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "bank-details");
                // Account name, number and sort code are shown whenever the bank block appears,
                // even if empty; IBAN and SWIFT rows are added only when they have text.
                AddDetailRow(builder, 29, "Account Name", bank.AccountName);
                AddDetailRow(builder, 30, "Account Number", bank.AccountNumber);
                AddDetailRow(builder, 31, "Sort Code", bank.SortCode);
                if (!string.IsNullOrEmpty(bank.IBAN))
                {
                    AddDetailRow(builder, 32, "IBAN", bank.IBAN);
                }
                if (!string.IsNullOrEmpty(bank.SWIFT))
                {
                    // SWIFT/BIC is the only row passed copiable: false, so it gets neither a click
                    // handler nor a copy icon.
                    AddDetailRow(builder, 33, "SWIFT/BIC", bank.SWIFT, copiable: false);
                }
                // The reference row stays copiable and also gets the reference row class and a
                // bold value.
                AddDetailRow(builder, 34, "Payment Reference", bank.Reference, isReference: true);
                builder.CloseElement();

                if (!string.IsNullOrEmpty(bank.Instructions))
                {
                    // The bank block's own instructions appear as a highlighted note inside that
                    // block, after the detail rows.
                    AddImportantNote(builder, 35, bank.Instructions);
                }
                builder.CloseElement();
            }

            var crypto = paymentInfo.CryptoDetails;
            if (crypto != null)
            {
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "payment-instructions crypto-payment");
                AddHeading(builder, 38, "currency_bitcoin", "Cryptocurrency Payment");
                builder.AddMarkupContent(39, "<p class=\"instruction-text\">Pay with Bitcoin, Ethereum, or Litecoin:</p>");

                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "crypto-details");

                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "accepted-currencies");
                // One badge per accepted currency, in the order given; an empty list leaves the
                // badge container empty. Badges share sequences 44 to 46 on every pass of the
                // loop.
                foreach (string currency in crypto.AcceptedCurrencies)
                {
                    builder.OpenElement(44, "span");
                    builder.AddAttribute(45, "class", "currency-badge");
                    builder.AddContent(46, currency);
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenComponent<RadzenButton>(47);
                builder.AddComponentParameter(48, "Text", "Pay with Crypto");
                builder.AddComponentParameter(49, "Icon", "open_in_new");
                builder.AddComponentParameter(50, "ButtonStyle", ButtonStyle.Warning);
                builder.AddComponentParameter(51, "Size", ButtonSize.Large);
                builder.AddComponentParameter(52, "Style", "width: 100%; margin-top: 1rem");
                // The lambda captures the local crypto, so a click opens the PaymentUrl from the
                // render that built the button.
                builder.AddComponentParameter(53, "Click",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenCryptoPayment(crypto.PaymentUrl)));
                builder.CloseComponent();

                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "expires-note");
                AddIcon(builder, 56, "schedule");
                builder.AddContent(57, " Payment link expires in ");
                // ExpiresIn is written as given after the fixed text; no formatting is applied to
                // it here.
                builder.AddContent(58, crypto.ExpiresIn);
                builder.CloseElement();

                builder.CloseElement();

                if (!string.IsNullOrEmpty(crypto.Instructions))
                {
                    AddImportantNote(builder, 59, crypto.Instructions);
                }
                builder.CloseElement();
            }

            var card = paymentInfo.CardDetails;
            if (card != null)
            {
                // This matches case-insensitively, like GetPaymentStatusDisplay. It only chooses
                // the icon and the paid/pending CSS class; the text shown comes from card.Status.
                bool isPaid = string.Equals(paymentInfo.PaymentStatus, "paid", StringComparison.OrdinalIgnoreCase);

                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "payment-instructions card-payment");
                AddHeading(builder, 62, "credit_card", "Card Payment");

                builder.OpenElement(63, "div");
                // There are only two card states: any status other than paid, such as failed or
                // refunded, gets the pending class and the pending icon.
                builder.AddAttribute(64, "class", "card-status " + (isPaid ? "paid" : "pending"));
                AddIcon(builder, 65, isPaid ? "check_circle" : "pending");
                builder.AddContent(66, " ");
                builder.AddContent(67, card.Status);
                builder.CloseElement();

                if (!string.IsNullOrEmpty(card.Instructions))
                {
                    builder.OpenElement(68, "p");
                    builder.AddAttribute(69, "class", "instruction-text");
                    builder.AddContent(70, card.Instructions);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // General instructions do not depend on which method blocks appeared; they come after
            // them, under their own heading.
            if (!string.IsNullOrEmpty(paymentInfo.GeneralInstructions))
            {
                builder.OpenElement(71, "div");
                builder.AddAttribute(72, "class", "payment-instructions general");
                AddHeading(builder, 73, "info", "Payment Instructions");
                builder.OpenElement(74, "p");
                builder.AddAttribute(75, "class", "instruction-text");
                builder.AddContent(76, paymentInfo.GeneralInstructions);
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        else
        {
            AddImportantNote(builder, 107, "Your payment details could not be loaded. Please refresh the page or check My Orders.");
        }

        // Next steps
        builder.OpenElement(77, "div");
        builder.AddAttribute(78, "class", "next-steps");
        builder.AddMarkupContent(79, "<h3>What's Next?</h3>");
        builder.OpenElement(80, "ul");
        // Only one payment method decides the first steps, checked in order. Example: a response
        // with both bank and crypto details lists only the bank transfer steps. With neither,
        // including after a failed load, the email step is shown instead.
        if (paymentInfo?.BankDetails != null)
        {
            AddStep(builder, 81, "payment", "Complete your bank transfer using the details above");
            AddStep(builder, 82, "hourglass_empty", "We'll process your order once payment is received");
        }
        else if (paymentInfo?.CryptoDetails != null)
        {
            AddStep(builder, 83, "currency_bitcoin", "Complete your crypto payment using the link above");
            AddStep(builder, 84, "hourglass_empty", "Your order will be processed after blockchain confirmation");
        }
        else
        {
            AddStep(builder, 85, "email", "You'll receive an email confirmation with your order details");
        }
        // These two shipping steps follow in every case, after whichever first steps were chosen.
        AddStep(builder, 86, "inventory", "We'll start preparing your order for shipment");
        AddStep(builder, 87, "local_shipping", "You'll receive tracking information once shipped");
        builder.CloseElement();
        builder.CloseElement();

        // Actions
        builder.OpenElement(88, "div");
        builder.AddAttribute(89, "class", "actions");

        builder.OpenComponent<RadzenButton>(90);
        builder.AddComponentParameter(91, "Text", "View My Orders");
        builder.AddComponentParameter(92, "Icon", "receipt_long");
        builder.AddComponentParameter(93, "ButtonStyle", ButtonStyle.Primary);
        builder.AddComponentParameter(94, "Size", ButtonSize.Large);
        // Both action buttons navigate within the app without forceLoad, unlike the crypto button,
        // which leaves it.
        builder.AddComponentParameter(95, "Click",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigation.NavigateTo("/account/orders")));
        builder.CloseComponent();

        builder.OpenComponent<RadzenButton>(96);
        builder.AddComponentParameter(97, "Text", "Continue Shopping");
        builder.AddComponentParameter(98, "Icon", "storefront");
        builder.AddComponentParameter(99, "ButtonStyle", ButtonStyle.Light);
        builder.AddComponentParameter(100, "Size", ButtonSize.Large);
        builder.AddComponentParameter(101, "Click",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigation.NavigateTo("/shop")));
        builder.CloseComponent();

        builder.CloseElement();

        // Shown only while CopyToClipboard has copiedMessage set; its fixed position keeps it at
        // the bottom of the viewport however far the page is scrolled.
        if (copiedMessage != null)
        {
            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "class", "copy-toast");
            AddIcon(builder, 104, "check");
            builder.AddContent(105, " Copied to clipboard");
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        // The stylesheet goes out as a raw style element with the page on every render; its
        // selectors are plain global class names, not isolated CSS.
        builder.AddMarkupContent(106, PageStyles);
    }

    /// <summary>
    /// Wraps a RadzenIcon in a region opened at the caller's sequence, so inside it numbering
    /// restarts at 0 and the helper can be used from many places, other helpers included. Style is
    /// passed only when given, leaving the component's default otherwise.
    /// </summary>
    private static void AddIcon(RenderTreeBuilder builder, int sequence, string icon, string? style = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<RadzenIcon>(0);
        builder.AddComponentParameter(1, "Icon", icon);
        if (style != null)
        {
            builder.AddComponentParameter(2, "Style", style);
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The heading text gets a leading space so it sits apart from the icon before it in the h3.
    /// </summary>
    private static void AddHeading(RenderTreeBuilder builder, int sequence, string icon, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "h3");
        AddIcon(builder, 1, icon);
        builder.AddContent(2, " " + text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// valueClass is applied whole, so callers pass every class the value span needs, such as
    /// "value order-number" or a status class.
    /// </summary>
    private static void AddInfoRow(RenderTreeBuilder builder, int sequence, string label, string valueClass, string value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "info-row");
        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", "label");
        builder.AddContent(4, label);
        builder.CloseElement();
        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", valueClass);
        builder.AddContent(7, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Not static, because the copy handler calls CopyToClipboard on this component; with this as
    /// the callback's receiver, the component re-renders after a click.
    /// </summary>
    private void AddDetailRow(RenderTreeBuilder builder, int sequence, string label, string? value, bool copiable = true, bool isReference = false)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", isReference ? "detail-row reference" : "detail-row");
        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", "label");
        builder.AddContent(4, label);
        builder.CloseElement();

        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", copiable ? "value copiable" : "value");
        if (copiable)
        {
            // Each row's handler captures its own value, so a click copies exactly the text shown
            // in that row.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyToClipboard(value!)));
        }
        // The two branches use different sequence numbers, 9 and 10, so the diff treats the bold
        // and plain forms as different frames when isReference changes.
        if (isReference)
        {
            builder.OpenElement(8, "strong");
            builder.AddContent(9, value);
            builder.CloseElement();
        }
        else
        {
            builder.AddContent(10, value);
        }
        if (copiable)
        {
            // The copy icon sits inside the same clickable span, after the value, so clicking the
            // icon copies as well.
            AddIcon(builder, 11, "content_copy", "font-size: 0.9rem; margin-left: 0.5rem; opacity: 0.6");
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Text is added as plain content, not markup, so any tags in instructions from the API are
    /// shown as text rather than parsed.
    /// </summary>
    private static void AddImportantNote(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "important-note");
        AddIcon(builder, 2, "info");
        builder.AddContent(3, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds one list item of the next-steps list: an icon, then the text in its own span.
    /// </summary>
    private static void AddStep(RenderTreeBuilder builder, int sequence, string icon, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "li");
        AddIcon(builder, 1, icon);
        builder.OpenElement(2, "span");
        builder.AddContent(3, text);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The first rule forces dark text with !important on every descendant of the page. Any element
    /// that needs another colour, such as the green heading, the currency badges or the toast, must
    /// use !important too in order to win. Below 480px the actions stack and bank rows put the
    /// label above the value.
    /// </summary>
    private const string PageStyles = """
        <style>
            .confirmation-page,
            .confirmation-page * {
                color: #1a1a2e !important;
            }

            .confirmation-page {
                min-height: 80vh;
                display: flex;
                align-items: center;
                justify-content: center;
                padding: 2rem;
            }

            .confirmation-card {
                background: #ffffff;
                border-radius: 16px;
                padding: 3rem;
                max-width: 650px;
                width: 100%;
                text-align: center;
                box-shadow: 0 8px 32px rgba(0,0,0,0.1);
                position: relative;
            }

            .success-icon {
                animation: scaleIn 0.5s ease-out;
            }

            @keyframes scaleIn {
                0% { transform: scale(0); opacity: 0; }
                50% { transform: scale(1.2); }
                100% { transform: scale(1); opacity: 1; }
            }

            .confirmation-card h1 {
                font-family: 'Playfair Display', serif;
                font-size: 2.5rem;
                margin: 1rem 0 0.5rem;
                color: #27ae60 !important;
            }

            .subtitle {
                color: #666 !important;
                font-size: 1.1rem;
                margin-bottom: 2rem;
            }

            .order-info {
                background: #f8f9fa;
                border-radius: 12px;
                padding: 1.5rem;
                margin-bottom: 2rem;
            }

            .info-row {
                display: flex;
                justify-content: space-between;
                padding: 0.5rem 0;
            }

            .info-row .label {
                color: #666 !important;
            }

            .info-row .value {
                font-weight: 600;
                color: #1a1a2e !important;
            }

            .order-number {
                font-family: monospace;
                font-size: 1.1rem;
                background: #e8f5e9;
                padding: 0.25rem 0.75rem;
                border-radius: 6px;
            }

            .status-pending {
                color: #f59e0b !important;
            }

            .status-paid {
                color: #27ae60 !important;
            }

            .loading-spinner {
                display: flex;
                align-items: center;
                justify-content: center;
                gap: 1rem;
                padding: 2rem;
                color: #666 !important;
            }

            /* Payment Instructions Styles */
            .payment-instructions {
                background: linear-gradient(135deg, #f8f9fa 0%, #e9ecef 100%);
                border-radius: 12px;
                padding: 1.5rem;
                margin-bottom: 2rem;
                text-align: left;
                border: 2px solid #dee2e6;
            }

            .payment-instructions.bank-transfer {
                border-color: #4a90a4;
                background: linear-gradient(135deg, #e3f2fd 0%, #bbdefb 100%);
            }

            .payment-instructions.crypto-payment {
                border-color: #f7931a;
                background: linear-gradient(135deg, #fff8e1 0%, #ffecb3 100%);
            }

            .payment-instructions.card-payment {
                border-color: #7c3aed;
                background: linear-gradient(135deg, #ede9fe 0%, #ddd6fe 100%);
            }

            .payment-instructions h3 {
                display: flex;
                align-items: center;
                gap: 0.5rem;
                margin: 0 0 1rem 0;
                font-size: 1.2rem;
                color: #1a1a2e !important;
            }

            .payment-instructions h3 .rz-icon {
                font-size: 1.5rem;
            }

            .instruction-text {
                color: #555 !important;
                margin-bottom: 1rem;
            }

            .bank-details {
                background: rgba(255, 255, 255, 0.8);
                border-radius: 8px;
                padding: 1rem;
            }

            .bank-details .detail-row {
                display: flex;
                justify-content: space-between;
                align-items: center;
                padding: 0.75rem 0;
                border-bottom: 1px solid #e0e0e0;
            }

            .bank-details .detail-row:last-child {
                border-bottom: none;
            }

            .bank-details .detail-row .label {
                color: #666 !important;
                font-size: 0.9rem;
            }

            .bank-details .detail-row .value {
                font-weight: 600;
                font-family: monospace;
                font-size: 1rem;
            }

            .bank-details .detail-row.reference {
                background: #e3f2fd;
                margin: 0.5rem -1rem -1rem -1rem;
                padding: 1rem;
                border-radius: 0 0 8px 8px;
                border-bottom: none;
            }

            .copiable {
                cursor: pointer;
                display: flex;
                align-items: center;
                transition: background 0.2s;
                padding: 0.25rem 0.5rem;
                border-radius: 4px;
            }

            .copiable:hover {
                background: rgba(0, 0, 0, 0.05);
            }

            .important-note {
                display: flex;
                align-items: flex-start;
                gap: 0.5rem;
                margin-top: 1rem;
                padding: 1rem;
                background: rgba(255, 193, 7, 0.15);
                border-radius: 8px;
                color: #856404 !important;
                font-size: 0.9rem;
            }

            .important-note .rz-icon {
                flex-shrink: 0;
                color: #f59e0b !important;
            }

            /* Crypto Payment Styles */
            .crypto-details {
                text-align: center;
            }

            .accepted-currencies {
                display: flex;
                justify-content: center;
                gap: 0.5rem;
                flex-wrap: wrap;
            }

            .currency-badge {
                background: linear-gradient(135deg, #f7931a 0%, #e2761b 100%);
                color: #fff !important;
                padding: 0.5rem 1rem;
                border-radius: 20px;
                font-weight: 600;
                font-size: 0.9rem;
            }

            .expires-note {
                display: flex;
                align-items: center;
                justify-content: center;
                gap: 0.5rem;
                margin-top: 1rem;
                color: #666 !important;
                font-size: 0.9rem;
            }

            /* Card Payment Styles */
            .card-status {
                display: flex;
                align-items: center;
                justify-content: center;
                gap: 0.5rem;
                padding: 1rem;
                border-radius: 8px;
                font-weight: 600;
            }

            .card-status.paid {
                background: #e8f5e9;
                color: #27ae60 !important;
            }

            .card-status.pending {
                background: #fff3e0;
                color: #f59e0b !important;
            }

            /* Next Steps */
            .next-steps {
                text-align: left;
                margin-bottom: 2rem;
            }

            .next-steps h3 {
                margin-bottom: 1rem;
                font-size: 1.1rem;
                color: #1a1a2e !important;
            }

            .next-steps ul {
                list-style: none;
                padding: 0;
                margin: 0;
            }

            .next-steps li {
                display: flex;
                align-items: center;
                gap: 1rem;
                padding: 0.75rem 0;
                border-bottom: 1px solid #e0e0e0;
                color: #1a1a2e !important;
            }

            .next-steps li:last-child {
                border-bottom: none;
            }

            .next-steps li .rz-icon {
                color: #4CAF50 !important;
            }

            .actions {
                display: flex;
                gap: 1rem;
                justify-content: center;
                flex-wrap: wrap;
            }

            .copy-toast {
                position: fixed;
                bottom: 2rem;
                left: 50%;
                transform: translateX(-50%);
                background: #27ae60;
                color: #fff !important;
                padding: 0.75rem 1.5rem;
                border-radius: 8px;
                display: flex;
                align-items: center;
                gap: 0.5rem;
                animation: slideUp 0.3s ease-out;
                box-shadow: 0 4px 12px rgba(0, 0, 0, 0.2);
                z-index: 1000;
            }

            .copy-toast .rz-icon {
                color: #fff !important;
            }

            @keyframes slideUp {
                from {
                    opacity: 0;
                    transform: translateX(-50%) translateY(1rem);
                }
                to {
                    opacity: 1;
                    transform: translateX(-50%) translateY(0);
                }
            }

            @media (max-width: 480px) {
                .confirmation-card {
                    padding: 2rem;
                }
                .actions {
                    flex-direction: column;
                }
                .actions .rz-button {
                    width: 100%;
                }
                .bank-details .detail-row {
                    flex-direction: column;
                    align-items: flex-start;
                    gap: 0.25rem;
                }
            }
        </style>
        """;
}
