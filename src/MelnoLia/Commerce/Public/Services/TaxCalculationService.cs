using System.Net.Http.Json;
using MelnoLia.Commerce.Domain;

namespace MelnoLia.Commerce.Public.Services;

/// <summary>
/// Tax on line items for a destination, from the rates the back end holds per country and tax category.
/// </summary>
public class TaxCalculationService
{
    private readonly HttpClient _http;

    public TaxCalculationService(HttpClient http)
    {
        _http = http;
    }

    public class TaxLineItem
    {
        public Guid ProductId { get; set; }
        public int Quantity { get; set; }
        public decimal UnitPriceExclTax { get; set; }
        public string? TaxCategoryId { get; set; }
    }

    public class TaxResult
    {
        public decimal TotalTax { get; set; }
    }

    private class TaxRate
    {
        public string? TaxCategoryId { get; set; }
        public decimal Rate { get; set; }
    }

    /// <summary>
    /// A line takes its tax category's rate where the country has one, else the country's general rate;
    /// each line's tax is rounded to the penny. No country, no tax.
    /// </summary>
    public async Task<TaxResult> CalculateTaxAsync(List<TaxLineItem> lines, Address destination)
    {
        if (string.IsNullOrEmpty(destination.CountryId)) return new TaxResult();

        var rates = await _http.GetFromJsonAsync<List<TaxRate>>(
            $"api/cfo/commerce/TaxRate/GetByCountry?countryId={Uri.EscapeDataString(destination.CountryId)}") ?? new();

        var totalTax = lines.Sum(line =>
        {
            var rate = rates.FirstOrDefault(r => line.TaxCategoryId != null && r.TaxCategoryId == line.TaxCategoryId)
                ?? rates.FirstOrDefault(r => r.TaxCategoryId == null);
            return Math.Round(line.Quantity * line.UnitPriceExclTax * (rate?.Rate ?? 0) / 100, 2);
        });
        return new TaxResult { TotalTax = totalTax };
    }
}
