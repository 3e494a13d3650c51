/*
 * Runs a four-step checkout page for signed-in users, moving through shipping address, delivery
 * method, payment and review. On start it loads the cart through CartService, fetches shipping
 * methods and countries over HTTP, and then computes the totals. CalculateTotals runs again
 * whenever the shipping cost changes, so subtotal, tax and total stay consistent.
 * ProceedToNextStep and ProceedToPrevStep move between steps, and CanProceedToNext reports whether
 * the current step's required fields are filled. PlaceOrder posts a single CheckoutRequest built
 * from the collected fields, and load failures fall back to empty lists written to the console
 * rather than stopping the page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using MelnoLia.Commerce.Domain;
using MelnoLia.Commerce.Public.Services;
using Radzen;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Threading.Tasks;

namespace MelnoLia.Commerce.Public.Pages;

[Authorize]
public partial class CheckoutIndex
{
    // Address type for toggles
    private enum AddressType { Shipping, Billing }
    // Step tracking
    private CheckoutStep currentStep = CheckoutStep.Shipping;
    /// <summary>
    /// The declaration order (Shipping, Delivery, Payment, Review) matters beyond the step
    /// switches, because GetStepClass compares steps with &lt; to decide which ones are already
    /// completed.
    /// </summary>
    private enum CheckoutStep { Shipping, Delivery, Payment, Review }
    private bool canProceed = false;

    // Cart and pricing
    private ShoppingCart? cart;
    /// <summary>
    /// These four values are written only by CalculateTotals. They stay 0 while cart is null,
    /// because that method returns before touching them.
    /// </summary>
    private decimal subtotal = 0;
    private decimal shippingCost = 0;
    private decimal tax = 0;
    private decimal total = 0;

    // Data collections
    private IEnumerable<ShippingMethod>? shippingMethods;
    private IEnumerable<Country>? countries;
    private IEnumerable<StateProvince>? shippingStates;
    private IEnumerable<StateProvince>? billingStates;

    // Addresses
    private Address shippingAddress = new();
    private Address billingAddress = new();
    /// <summary>
    /// This starts as true, which makes PlaceOrder send no billing address and makes
    /// OnBillingCountryChanged return without resetting billing states.
    /// </summary>
    private bool billingIsShipping = true;

    // Delivery
    private Guid? selectedShippingMethodId;

    // Payment
    private PaymentMethodType paymentMethod = PaymentMethodType.CreditCard;
    private PaymentCardRequest paymentCard = new();
    private string paypalEmail = "";
    private string paypalOrderId = "";
    private string orderNotes = "";

    /// <summary>
    /// The order matters: totals need the cart loaded first, and LoadDataAsync may set a default
    /// country before tax is computed against shippingAddress.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadCartAsync();
        await LoadDataAsync();
        await CalculateTotals();
    }

    private async Task LoadCartAsync()
    {
        await CartService.InitializeAsync();
        cart = CartService.Cart;
        // A missing or empty cart redirects to the cart page. Nothing returns early, so
        // OnInitializedAsync still goes on to load data and compute totals.
        if (cart == null || !cart.Items.Any())
        {
            Navigation.NavigateTo("/cart");
        }
    }

    private async Task LoadDataAsync()
    {
        // The three loads run concurrently. Each one catches its own errors or does no I/O, so a
        // single failed request leaves the others' results in place.
        await Task.WhenAll(
            LoadShippingMethodsAsync(),
            LoadCountriesAsync(),
            LoadStatesAsync()
        );
    }

    private async Task LoadShippingMethodsAsync()
    {
        try
        {
            var result = await Http.GetFromJsonAsync<List<ShippingMethod>>("api/cfo/commerce/ShippingMethod/GetActive");
            // Only methods with IsEnabled set are kept. A null response becomes an empty list, so
            // later lookups never see a null collection after a successful call.
            shippingMethods = result?.Where(sm => sm.IsEnabled) ?? new List<ShippingMethod>();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error loading shipping methods: {ex.Message}");
            shippingMethods = new List<ShippingMethod>();
        }
    }

    private async Task LoadCountriesAsync()
    {
        try
        {
            var result = await Http.GetFromJsonAsync<List<Country>>("api/cfo/commerce/Country/GetAll");
            countries = result ?? new List<Country>();

            if (countries.Any())
            {
                // The country whose TwoLetterIsoCode is "US" becomes the default for both
                // addresses. If it is absent, no country is preselected and both CountryIds keep
                // their initial values.
                var defaultCountry = countries.FirstOrDefault(c => c.TwoLetterIsoCode == "US");
                if (defaultCountry != null)
                {
                    shippingAddress.CountryId = defaultCountry.Id.ToString();
                    billingAddress.CountryId = defaultCountry.Id.ToString();
                    // Setting the country this way bypasses the UI change handlers, so they are
                    // called explicitly to reset the state lists and StateProvinceId.
                    await OnShippingCountryChanged();
                    await OnBillingCountryChanged();
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error loading countries: {ex.Message}");
            countries = new List<Country>();
        }
    }

    private async Task LoadStatesAsync()
    {
        await Task.CompletedTask;
    }

    private async Task OnShippingCountryChanged()
    {
        shippingStates = new List<StateProvince>();
        shippingAddress.StateProvinceId = string.Empty;
    }

    private async Task OnBillingCountryChanged()
    {
        // While billing mirrors shipping, the billing state list and StateProvinceId are left as
        // they are.
        if (billingIsShipping) return;

        billingStates = new List<StateProvince>();
        billingAddress.StateProvinceId = string.Empty;
    }

    private async Task OnShippingMethodSelected(Guid? shippingMethodId)
    {
        // The selection is stored before any request, so it stands even if the cost lookup fails,
        // and the Delivery step then counts as complete.
        selectedShippingMethodId = shippingMethodId;

        try
        {
            var method = shippingMethods?.FirstOrDefault(sm => sm.Id == shippingMethodId);
            // If the id matches no loaded method, no request is made and shippingCost keeps its
            // previous value.
            if (method != null)
            {
                // Calculate shipping cost based on weight and country
                var response = await Http.PostAsJsonAsync("api/cfo/commerce/ShippingCalculation/Calculate", new
                {
                    ShippingMethodId = shippingMethodId,
                    DestinationCountryId = shippingAddress.CountryId,
                    TotalWeight = cart?.TotalWeight ?? 0
                });

                // The response body is read as a bare decimal cost. That cost feeds straight into
                // total on the next line.
                shippingCost = await response.Content.ReadFromJsonAsync<decimal>();
                await CalculateTotals();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error calculating shipping: {ex.Message}");
            // Any failure, including an unreadable response body, zeroes the shipping cost and
            // recomputes the totals, so total still equals subtotal plus tax.
            shippingCost = 0;
            await CalculateTotals();
        }
    }

    /// <summary>
    /// Choosing credit card again replaces paymentCard with a blank request, which clears any
    /// previously typed card details.
    /// </summary>
    private async Task OnPaymentMethodSelected(PaymentMethodType method)
    {
        paymentMethod = method;

        if (method == PaymentMethodType.CreditCard)
        {
            paymentCard = new PaymentCardRequest();
        }
    }

    private async Task CalculateTotals()
    {
        if (cart == null) return;

        subtotal = cart.Subtotal;

        // Calculate tax using TaxCalculationService
        var taxService = ScopedService.GetRequiredService<TaxCalculationService>();
        // Each cart item becomes one tax line using its tax-exclusive unit price and quantity. A
        // missing Product gives a null TaxCategoryId.
        var lineItems = cart?.Items.Select(item => new TaxCalculationService.TaxLineItem
        {
            ProductId = item.ProductId,
            Quantity = item.Quantity,
            UnitPriceExclTax = item.UnitPrice,
            TaxCategoryId = item.Product?.TaxCategoryId
        }).ToList() ?? new();
        var destination = shippingAddress ?? new Address();
        var taxResult = await taxService.CalculateTaxAsync(lineItems, destination);
        tax = taxResult.TotalTax;

        // For example, a subtotal of 50.00, shipping of 5.00 and tax of 4.50 give a total of
        // 59.50. Tax is computed on the items only, since no shipping line is passed to the tax
        // service.
        total = subtotal + shippingCost + tax;
    }

    /// <summary>
    /// The step decides the rule; the second tuple element is matched with a discard and never
    /// changes the result. State and postal code only fail on null, so an empty string passes.
    /// PayPal needs only an email, COD always passes, Review always passes, and any other payment
    /// type fails.
    /// </summary>
    private bool CanProceedToNext()
    {
        return (currentStep, canProceed) switch
        {
            (CheckoutStep.Shipping, _) =>
                !string.IsNullOrEmpty(shippingAddress.FirstName) &&
                !string.IsNullOrEmpty(shippingAddress.LastName) &&
                !string.IsNullOrEmpty(shippingAddress.Email) &&
                !string.IsNullOrEmpty(shippingAddress.Address1) &&
                !string.IsNullOrEmpty(shippingAddress.City) &&
                shippingAddress.StateProvinceId != null &&
                shippingAddress.ZipPostalCode != null,
            (CheckoutStep.Delivery, _) => selectedShippingMethodId.HasValue,
            (CheckoutStep.Payment, _) => paymentMethod switch
            {
                PaymentMethodType.CreditCard =>
                    !string.IsNullOrEmpty(paymentCard.CardholderName) &&
                    !string.IsNullOrEmpty(paymentCard.CardNumber) &&
                    !string.IsNullOrEmpty(paymentCard.ExpiryDate) &&
                    !string.IsNullOrEmpty(paymentCard.CVV),
                PaymentMethodType.PayPal => !string.IsNullOrEmpty(paypalEmail),
                PaymentMethodType.COD => true,
                _ => false
            },
            (CheckoutStep.Review, _) => true,
            _ => false
        };
    }

    /// <summary>
    /// Review has no successor, so advancing from it leaves the step unchanged. Likewise,
    /// ProceedToPrevStep leaves Shipping unchanged.
    /// </summary>
    private void ProceedToNextStep()
    {
        currentStep = currentStep switch
        {
            CheckoutStep.Shipping => CheckoutStep.Delivery,
            CheckoutStep.Delivery => CheckoutStep.Payment,
            CheckoutStep.Payment => CheckoutStep.Review,
            _ => currentStep
        };
    }

    private void ProceedToPrevStep()
    {
        currentStep = currentStep switch
        {
            CheckoutStep.Delivery => CheckoutStep.Shipping,
            CheckoutStep.Payment => CheckoutStep.Delivery,
            CheckoutStep.Review => CheckoutStep.Payment,
            _ => currentStep
        };
    }

    /// <summary>
    /// Without a cart nothing is sent. Every failure below is written to the console and shown to
    /// the user, who stays on the page.
    /// </summary>
    private async Task PlaceOrder()
    {
        if (cart == null) return;

        try
        {
            // Create checkout request
            var request = new CheckoutRequest
            {
                CartId = cart.Id,
                ShippingAddress = new AddressRequest
                {
                    FirstName = shippingAddress.FirstName ?? "",
                    LastName = shippingAddress.LastName ?? "",
                    Email = shippingAddress.Email ?? "",
                    PhoneNumber = shippingAddress.PhoneNumber,
                    Company = shippingAddress.Company,
                    Address1 = shippingAddress.Address1 ?? "",
                    Address2 = shippingAddress.Address2,
                    City = shippingAddress.City ?? "",
                    StateProvinceId = shippingAddress.StateProvinceId ?? "",
                    ZipPostalCode = shippingAddress.ZipPostalCode ?? "",
                    CountryId = shippingAddress.CountryId ?? ""
                },
                BillingAddress = billingIsShipping ? null : new AddressRequest
                {
                    FirstName = billingAddress.FirstName ?? "",
                    LastName = billingAddress.LastName ?? "",
                    Email = shippingAddress.Email ?? "",
                    PhoneNumber = billingAddress.PhoneNumber,
                    Company = billingAddress.Company,
                    Address1 = billingAddress.Address1 ?? "",
                    Address2 = billingAddress.Address2,
                    City = billingAddress.City ?? "",
                    StateProvinceId = billingAddress.StateProvinceId ?? "",
                    ZipPostalCode = billingAddress.ZipPostalCode ?? "",
                    CountryId = billingAddress.CountryId ?? ""
                },
                ShippingMethodId = selectedShippingMethodId ?? Guid.Empty,
                PaymentMethod = paymentMethod,
                PaymentCard = paymentMethod == PaymentMethodType.CreditCard ? paymentCard : null,
                OrderNotes = orderNotes
            };

            // Throwing on a non-success status or a missing order id sends both cases through the
            // same catch, which logs the error and shows one notification.
            var response = await Http.PostAsJsonAsync("api/cfo/commerce/Checkout/PlaceOrder", request);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<System.Text.Json.JsonElement>();
                // The "orderId" property name is matched exactly. If the body is not a JSON
                // object, or lacks that property, orderId stays null. ToString gives the text of a
                // string value or the raw JSON text of a number.
                var orderId = result.ValueKind == System.Text.Json.JsonValueKind.Object && result.TryGetProperty("orderId", out var orderIdElement)
                    ? orderIdElement.ToString()
                    : null;
                if (orderId != null)
                {
                    // The cart is cleared only after an order id is confirmed, and before
                    // navigating, so the confirmation page opens with an empty cart.
                    await CartService.ClearCartAsync();
                    Navigation.NavigateTo($"/checkout/confirmation/{orderId}");
                }
                else
                {
                    throw new Exception("Order ID not found in response");
                }
            }
            else
            {
                throw new Exception($"Order placement failed: {response.ReasonPhrase}");
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error placing order: {ex.Message}");
            // The notification stays visible for 3000 milliseconds, and the form keeps all entered
            // values for a retry.
            NotificationService.Notify(NotificationSeverity.Error, "Order Failed", "Failed to place order. Please try again.", duration: 3000);
        }
    }

    /// <summary>
    /// Switching on overwrites billingAddress with a fresh copy of the shipping fields. Switching
    /// off keeps that copy as the starting point for editing.
    /// </summary>
    private void ToggleBillingIsShipping()
    {
        billingIsShipping = !billingIsShipping;
        if (billingIsShipping)
        {
            billingAddress = new Address
            {
                FirstName = shippingAddress.FirstName,
                LastName = shippingAddress.LastName,
                Company = shippingAddress.Company,
                Address1 = shippingAddress.Address1,
                Address2 = shippingAddress.Address2,
                City = shippingAddress.City,
                StateProvinceId = shippingAddress.StateProvinceId,
                CountryId = shippingAddress.CountryId,
                ZipPostalCode = shippingAddress.ZipPostalCode,
                PhoneNumber = shippingAddress.PhoneNumber
            };
        }
    }

    /// <summary>
    /// For example, with currentStep at Payment, Shipping and Delivery give "completed", Payment
    /// gives "active" and Review gives "pending".
    /// </summary>
    private string GetStepClass(CheckoutStep step)
    {
        if (step == currentStep) return "active";
        if (step < currentStep) return "completed";
        return "pending";
    }

    private string GetShippingMethodLabel(ShippingMethod method)
    {
        var label = $"{method.Name} - {method.DeliveryTime}";
        // The weight range is appended when either bound is positive. A minimum of 0 and maximum
        // of 20 give " (Weight: 0-20)", while both at 0 give no suffix.
        if (method.MinOrderWeight > 0 || method.MaxOrderWeight > 0)
        {
            label += $" (Weight: {method.MinOrderWeight}-{method.MaxOrderWeight})";
        }
        return label;
    }

    /// <summary>
    /// Unlike ToggleBillingIsShipping, this always sets mirroring on, and it also copies the
    /// shipping state list.
    /// </summary>
    private void SameAsShipping()
    {
        billingIsShipping = true;
        // Copy shipping fields to billing
        billingAddress = new Address
        {
            FirstName = shippingAddress.FirstName,
            LastName = shippingAddress.LastName,
            Company = shippingAddress.Company,
            Address1 = shippingAddress.Address1,
            Address2 = shippingAddress.Address2,
            City = shippingAddress.City,
            StateProvinceId = shippingAddress.StateProvinceId,
            CountryId = shippingAddress.CountryId,
            ZipPostalCode = shippingAddress.ZipPostalCode,
            PhoneNumber = shippingAddress.PhoneNumber
        };
        // A new list is made from shippingStates rather than sharing the same reference. A null
        // shipping list gives an empty one.
        billingStates = shippingStates?.ToList() ?? new List<StateProvince>();
    }
}
