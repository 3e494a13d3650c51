/*
 * Shapes of the back end's order answers as ShopApiClient reads them: payment instructions with
 * one nullable block per payment kind, order summaries for the order list, and OrderDetailDto,
 * which extends a summary with dates and a cost breakdown.
 */
namespace MelnoLia.Commerce.Public.Services;

public class PaymentInstructionsDto
{
    public string OrderNumber { get; set; } = "";
    public decimal Total { get; set; }
    /// <summary>
    /// This default, like Status on OrderSummaryDto, applies only when the JSON omits the field. A
    /// value sent by the back end replaces it.
    /// </summary>
    public string PaymentStatus { get; set; } = "pending";
    public BankTransferDetailsDto? BankDetails { get; set; }
    public CryptoPaymentDetailsDto? CryptoDetails { get; set; }
    public CardPaymentDetailsDto? CardDetails { get; set; }
    public string? GeneralInstructions { get; set; }
}

public class BankTransferDetailsDto
{
    public string AccountName { get; set; } = "";
    public string AccountNumber { get; set; } = "";
    public string SortCode { get; set; } = "";
    public string? IBAN { get; set; }
    public string? SWIFT { get; set; }
    public string Reference { get; set; } = "";
    public string? Instructions { get; set; }
}

public class CryptoPaymentDetailsDto
{
    public List<string> AcceptedCurrencies { get; set; } = new();
    public string PaymentUrl { get; set; } = "";
    public string ExpiresIn { get; set; } = "";
    public string? Instructions { get; set; }
}

public class CardPaymentDetailsDto
{
    public string Status { get; set; } = "";
    public string? Instructions { get; set; }
}

public class OrderSummaryDto
{
    public Guid Id { get; set; }
    public string OrderNumber { get; set; } = "";
    public DateTime CreatedAt { get; set; }
    public string Status { get; set; } = "pending";
    public List<OrderItemDto> Items { get; set; } = new();
    public decimal Total { get; set; }
    public string? TrackingNumber { get; set; }
}

public class OrderDetailDto : OrderSummaryDto
{
    public DateTime? ShippedAt { get; set; }
    public DateTime? DeliveredAt { get; set; }
    public decimal Subtotal { get; set; }
    public decimal DiscountAmount { get; set; }
    public decimal ShippingCost { get; set; }
    public decimal TaxAmount { get; set; }
}

public class OrderItemDto
{
    public string ProductName { get; set; } = "";
    public int Quantity { get; set; }
    public decimal UnitPrice { get; set; }
    /// <summary>
    /// The line total arrives from the back end. Nothing here checks it against Quantity times
    /// UnitPrice.
    /// </summary>
    public decimal Total { get; set; }
}
