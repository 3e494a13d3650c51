/*
 * Backs a Blazor shop page that lists products one page at a time, filtered by an optional
 * category slug from the route, a search term and a sort choice. Initialization readies the cart
 * and fetches categories, and Blazor then runs OnParametersSetAsync to resolve the slug. Every
 * parameter change, search, sort or pager event sets the page number and calls LoadProductsAsync,
 * which queries the API and refreshes the list and its paging totals. Choosing a category only
 * navigates, so the route parameter is what drives the filter.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using MelnoLia.Commerce.Public.Models;
using MelnoLia.Commerce.Public.Services;

namespace MelnoLia.Commerce.Public.Pages;

public partial class Shop
{
    [Inject] private NotificationService NotificationService { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] private CartService CartService { get; set; }
    [Inject] private ShopApiClient ApiClient { get; set; }

    [Parameter] public string CategorySlug { get; set; }

    private List<Product> products = new();
    private List<Category> categories = new();
    private Category? selectedCategory;
    private string searchTerm;
    private string sortBy = "name";
    private bool loading = true;
    private int currentPage = 1;
    private int pageSize = 12;
    private int totalCount;
    private int totalPages;

    private List<SortOption> sortOptions = new()
    {
        new SortOption("Name: A-Z", "name"),
        new SortOption("Name: Z-A", "name-desc"),
        new SortOption("Price: Low to High", "price"),
        new SortOption("Price: High to Low", "price-desc"),
        new SortOption("Newest First", "date-desc")
    };

    protected override async Task OnInitializedAsync()
    {
        await CartService.InitializeAsync();
        categories = await ApiClient.GetCategoriesAsync();
        await LoadProductsAsync();
    }

    protected override async Task OnParametersSetAsync()
    {
        // The slug is matched against categories loaded in OnInitializedAsync, which Blazor awaits
        // before this runs; an unknown slug yields null, so the list is unfiltered.
        selectedCategory = !string.IsNullOrEmpty(CategorySlug)
            ? categories.FirstOrDefault(c => c.Slug == CategorySlug)
            : null;

        currentPage = 1;
        await LoadProductsAsync();
    }

    private async Task LoadProductsAsync()
    {
        loading = true;
        // Re-renders so the loading state shows before the API call is awaited.
        StateHasChanged();

        var (sortField, sortDesc) = ParseSort(sortBy);

        var result = await ApiClient.GetProductsPagedAsync(
            page: currentPage,
            pageSize: pageSize,
            search: searchTerm,
            categoryId: selectedCategory?.Id,
            sortBy: sortField,
            sortDescending: sortDesc);

        // A null result is shown as an empty listing with zero totals.
        if (result != null)
        {
            products = result.Items;
            totalCount = result.TotalCount;
            totalPages = result.TotalPages;
        }
        else
        {
            products = new List<Product>();
            totalCount = 0;
            totalPages = 0;
        }

        loading = false;
    }

    /// <summary>
    /// Filtering is never set here; the route change reaches OnParametersSetAsync, which resolves
    /// the category and reloads.
    /// </summary>
    private void SelectCategory(Category? category)
    {
        if (category == null)
        {
            Navigation.NavigateTo("/shop");
        }
        else
        {
            Navigation.NavigateTo($"/shop/category/{category.Slug}");
        }
    }

    private void ViewProduct(Product product)
    {
        // Falls back to the product's Id when it has no slug.
        Navigation.NavigateTo($"/shop/product/{product.Slug ?? product.Id.ToString()}");
    }

    private async Task AddToCart(MouseEventArgs args, Product product)
    {
        await CartService.AddItemAsync(product, 1);
        NotificationService.Notify(NotificationSeverity.Success, "Added to Cart", $"{product.Name} added to your cart");
    }

    private async Task OnSearchChanged()
    {
        // A new search restarts at page 1, so the current page cannot lie past the new total.
        currentPage = 1;
        await LoadProductsAsync();
    }

    private async Task OnSortChanged()
    {
        currentPage = 1;
        await LoadProductsAsync();
    }

    private async Task OnPageChanged(PagerEventArgs args)
    {
        // The pager's index is zero-based while the API page is one-based, so index 0 requests
        // page 1.
        currentPage = args.PageIndex + 1;
        await LoadProductsAsync();
    }

    /// <summary>
    /// Turns a UI sort value into an API field and direction, e.g. "price-desc" gives ("price",
    /// true); unknown values give a null field.
    /// </summary>
    private (string? field, bool descending) ParseSort(string sort)
    {
        return sort switch
        {
            "name" => ("name", false),
            "name-desc" => ("name", true),
            "price" => ("price", false),
            "price-desc" => ("price", true),
            "date-desc" => ("createdAt", true),
            _ => (null, false)
        };
    }

    /// <summary>
    /// Value is the key that ParseSort reads; Text is the label shown.
    /// </summary>
    private record SortOption(string Text, string Value);
}
