/*
 * Plain data types for the domain side of checkout: shipping methods with a weight window,
 * countries, addresses, and the CheckoutRequest that names a cart, addresses, a shipping method
 * and a payment choice. ShippingMethod and CheckoutRequest share their names with types in
 * MelnoLia.Commerce.Public.Models, so code that imports both namespaces must qualify them.
 */
namespace MelnoLia.Commerce.Domain;

public class Brand
{
    public string Name { get; set; } = "";
    public string Slug { get; set; } = "";
}

public class ShippingMethod
{
    public Guid Id { get; set; }
    public string Name { get; set; } = "";
    public string? DeliveryTime { get; set; }
    public bool IsEnabled { get; set; }
    public decimal MinOrderWeight { get; set; }
    public decimal MaxOrderWeight { get; set; }
}

public class Country
{
    public Guid Id { get; set; }
    public string Name { get; set; } = "";
    public string TwoLetterIsoCode { get; set; } = "";
}

/// <summary>A state or province; the countries served list none yet.</summary>
public class StateProvince
{
}

public class Address
{
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Email { get; set; }
    public string? PhoneNumber { get; set; }
    public string? Company { get; set; }
    public string? Address1 { get; set; }
    public string? Address2 { get; set; }
    public string? City { get; set; }
    /// <summary>
    /// Both ids are strings, while Country.Id is a Guid, so the Guid's text form goes here.
    /// TaxCalculationService reads CountryId and charges no tax when it is null or empty.
    /// </summary>
    public string? StateProvinceId { get; set; }
    public string? ZipPostalCode { get; set; }
    public string? CountryId { get; set; }
}

/// <summary>
/// Members take 0, 1 and 2 in declaration order. System.Text.Json writes enums as numbers by
/// default, so reordering them changes what is sent.
/// </summary>
public enum PaymentMethodType
{
    CreditCard,
    PayPal,
    COD
}

public class PaymentCardRequest
{
    public string? CardholderName { get; set; }
    public string? CardNumber { get; set; }
    public string? ExpiryDate { get; set; }
    public string? CVV { get; set; }
}

public class AddressRequest
{
    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";
    public string Email { get; set; } = "";
    public string? PhoneNumber { get; set; }
    public string? Company { get; set; }
    public string Address1 { get; set; } = "";
    public string? Address2 { get; set; }
    public string City { get; set; } = "";
    public string StateProvinceId { get; set; } = "";
    public string ZipPostalCode { get; set; } = "";
    public string CountryId { get; set; } = "";
}

public class CheckoutRequest
{
    public Guid CartId { get; set; }
    public AddressRequest ShippingAddress { get; set; } = new();
    public AddressRequest? BillingAddress { get; set; }
    public Guid ShippingMethodId { get; set; }
    public PaymentMethodType PaymentMethod { get; set; }
    public PaymentCardRequest? PaymentCard { get; set; }
    public string? OrderNotes { get; set; }
}
