/*
 * Runs the shop listing page, holding the paging, sort and filter values that LoadProductsAsync
 * turns into one product search query. On start it resets those values and then loads top-level
 * categories, featured brands and the first product page in sequence. Each handler (sort, page,
 * apply, clear, load more) changes the relevant fields and calls LoadProductsAsync again, which
 * replaces productsResult. Request failures leave empty lists or an empty result instead of an
 * exception.
 */
using Radzen.Blazor;
using MelnoLia.Commerce.Domain;
using MelnoLia.Commerce.Public.Models;
using MelnoLia.Commerce.Public.Services;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace MelnoLia.Commerce.Public.Pages;

public partial class ShopIndex
{
    private List<Category>? categories;
    private List<Brand>? brands;
    private PagedResult<Product>? productsResult;

    /// <summary>
    /// currentPage is 1-based, and each request asks for pageSize (12) items of that page.
    /// </summary>
    private int currentPage = 1;
    private int pageSize = 12;
    /// <summary>
    /// currentSort is the value sent in the query. selectedSort is a separate field that
    /// ClearFilters resets.
    /// </summary>
    private string currentSort = "name";
    private string searchTerm = "";
    private string? currentCategorySlug;
    private string? currentBrandSlug;
    
    // Filtering
    private string selectedSort = "name";
    private decimal? minPrice;
    private decimal? maxPrice;
    private string? selectedBrand;
    private string? selectedRating;
    private bool isLoading = false;
    private bool isLoadingMore = false;
    private bool hasMoreProducts = true;
    private int totalProducts = 0;

    protected override async Task OnInitializedAsync()
    {
        currentSort = "name";
        minPrice = null;
        maxPrice = null;
        selectedBrand = "";
        selectedRating = "";
        searchTerm = "";
        currentCategorySlug = "";
        currentBrandSlug = "";
        // Categories, brands and products load one after another, not concurrently.
        currentPage = 1;
        await LoadCategoriesAsync();
        await LoadBrandsAsync();
        await LoadProductsAsync();
    }

    private async Task LoadProductsAsync()
    {
        isLoading = true;

        try
        {
            // For example, page 2, sort "price" and search term "red shoes" produce
            // "...Search?page=2&pageSize=12&sort=price&q=red%20shoes"; a filter is added only when
            // it has a value.
            var url = $"api/cfo/commerce/Product/Search?page={currentPage}&pageSize={pageSize}&sort={currentSort}";

            if (!string.IsNullOrEmpty(currentCategorySlug))
            {
                url += $"&categorySlug={currentCategorySlug}";
            }

            if (!string.IsNullOrEmpty(currentBrandSlug))
            {
                url += $"&brandSlug={currentBrandSlug}";
            }

            if (!string.IsNullOrEmpty(searchTerm))
            {
                url += $"&q={Uri.EscapeDataString(searchTerm)}";
            }

            if (minPrice.HasValue)
            {
                url += $"&minPrice={minPrice.Value}";
            }

            if (maxPrice.HasValue)
            {
                url += $"&maxPrice={maxPrice.Value}";
            }

            // A brand or rating of "all", empty or null adds no filter.
            if (!string.IsNullOrEmpty(selectedBrand) && selectedBrand != "all")
            {
                url += $"&brand={selectedBrand}";
            }

            if (!string.IsNullOrEmpty(selectedRating) && selectedRating != "all")
            {
                url += $"&rating={selectedRating}";
            }

            productsResult = await Http.GetFromJsonAsync<PagedResult<Product>>(url);
            // A null result, or one with no items, is swapped for a new empty PagedResult, and
            // TotalCount is then read from that object.
            if (productsResult == null || !productsResult.Items.Any()) productsResult = new PagedResult<Product>();
            totalProducts = productsResult.TotalCount;
        }
        catch
        {
            // On failure the list and its count are both emptied.
            productsResult = new PagedResult<Product>();
            totalProducts = 0;
        }
        finally
        {
            // The finally block clears isLoading on both success and failure.
            isLoading = false;
        }
    }

    private async Task LoadCategoriesAsync()
    {
        try
        {
            categories = await Http.GetFromJsonAsync<List<Category>>("api/cfo/commerce/Category/GetTopLevel");
        }
        catch
        {
            categories = new List<Category>();
        }
    }

    private async Task LoadBrandsAsync()
    {
        try
        {
            var result = await Http.GetFromJsonAsync<List<Brand>>("api/cfo/commerce/Brand/GetFeatured");
            brands = result ?? new List<Brand>();
        }
        catch
        {
            brands = new List<Brand>();
        }
    }

    private async Task OnSortChanged(object value)
    {
        // Values that are not strings are ignored. A new sort restarts at page 1.
        if (value is string sortValue)
        {
            currentSort = sortValue;
            currentPage = 1;
            await LoadProductsAsync();
        }
    }

    private async Task OnPageChanged(int page)
    {
        currentPage = page;
        await LoadProductsAsync();
    }

    private void NavigateToCategory(string? slug)
    {
        // A null slug gives "/shop/category/".
        Navigation.NavigateTo($"/shop/category/{slug}");
        StateHasChanged();
    }

    private async Task ApplyFilters()
    {
        currentPage = 1;
        await LoadProductsAsync();
    }

    /// <summary>
    /// Category and brand slugs are kept, so the search still uses any current category or brand
    /// route filter.
    /// </summary>
    private async Task ClearFilters()
    {
        selectedSort = "name";
        minPrice = null;
        maxPrice = null;
        selectedBrand = null;
        selectedRating = null;
        searchTerm = "";
        currentPage = 1;
        await LoadProductsAsync();
    }

    private async Task LoadMoreProducts()
    {
        // The isLoadingMore guard stops overlapping calls while a request is in flight.
        if (isLoadingMore || !hasMoreProducts) return;

        isLoadingMore = true;
        currentPage++;
        await LoadProductsAsync();
        isLoadingMore = false;
    }
}
