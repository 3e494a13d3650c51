/*
 * Storefront checkout models. CheckoutState gathers what the checkout pages collect.
 * CheckoutRequest is the flat body ShopApiClient.CheckoutAsync posts to Checkout/Create, with the
 * lines and prices the client holds, and CheckoutResult is its answer. None of these types carries
 * a tax amount.
 */
namespace MelnoLia.Commerce.Public.Models;

/// <summary>
/// Shares its name with MelnoLia.Commerce.Domain.ShippingMethod. This one is the priced answer
/// GetShippingMethodsAsync reads, and IsFree holds only for an exact price of zero.
/// </summary>
public class ShippingMethod
{
    public Guid Id { get; set; }
    public string Name { get; set; } = "";
    public string? EstimatedDelivery { get; set; }
    public decimal FinalPrice { get; set; }
    public bool IsFree => FinalPrice == 0;
}

public class PaymentMethodInfo
{
    public string Name { get; set; } = "";
    public string DisplayName { get; set; } = "";
    public string? Description { get; set; }
}

public class CheckoutState
{
    public CustomerInfo Customer { get; set; } = new();
    public ShippingAddress ShippingAddress { get; set; } = new();
    public ShippingAddress BillingAddress { get; set; } = new();
    public PaymentInfo Payment { get; set; } = new();
    public Cart Cart { get; set; } = new();
    public ShippingMethod? SelectedShippingMethod { get; set; }
    public string OrderNotes { get; set; } = "";

    /// <summary>
    /// With no method chosen, shipping counts as zero. OrderTotal adds shipping to the cart's
    /// discounted total: 45.00 plus 4.95 gives 49.95.
    /// </summary>
    public decimal ShippingCost => SelectedShippingMethod?.FinalPrice ?? 0;
    public decimal OrderTotal => Cart.Total + ShippingCost;
}

public class CustomerInfo
{
    public string Email { get; set; } = "";
    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";
    public string Phone { get; set; } = "";
}

public class ShippingAddress
{
    public string AddressLine1 { get; set; } = "";
    public string AddressLine2 { get; set; } = "";
    public string City { get; set; } = "";
    public string? State { get; set; }
    public string PostalCode { get; set; } = "";
    public string Country { get; set; } = "";
}

public class PaymentInfo
{
    public string Method { get; set; } = "";
    public string CardNumber { get; set; } = "";
    public string CardExpiry { get; set; } = "";
    public string CardCvc { get; set; } = "";
}

public class CheckoutRequest
{
    public string Email { get; set; } = "";
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Phone { get; set; }
    public Guid? ShippingMethodId { get; set; }
    public decimal ShippingCost { get; set; }
    public string? Notes { get; set; }
    public string PaymentMethod { get; set; } = "";
    public string? DiscountCode { get; set; }
    /// <summary>
    /// Both addresses start as empty objects, so unless a caller sets them to null they serialize
    /// as objects with empty fields.
    /// </summary>
    public CheckoutAddressRequest ShippingAddress { get; set; } = new();
    public CheckoutAddressRequest BillingAddress { get; set; } = new();
    public List<CheckoutItemRequest> Items { get; set; } = new();
}

public class CheckoutAddressRequest
{
    public string AddressLine1 { get; set; } = "";
    public string? AddressLine2 { get; set; }
    public string City { get; set; } = "";
    public string? State { get; set; }
    public string? PostalCode { get; set; }
    public string Country { get; set; } = "";
}

public class CheckoutItemRequest
{
    public Guid ProductId { get; set; }
    public string ProductName { get; set; } = "";
    public string? ProductSku { get; set; }
    public int Quantity { get; set; }
    public decimal UnitPrice { get; set; }
}

public class CheckoutResult
{
    /// <summary>
    /// Defaults to false, so a result whose JSON lacks success reads as a failure. CheckoutAsync's
    /// fallback result relies on this.
    /// </summary>
    public bool Success { get; set; }
    public Guid? OrderId { get; set; }
    public string? OrderNumber { get; set; }
    public string? ErrorMessage { get; set; }
}
