/*
 * Shows the signed-in user's orders one page at a time and can open one order's details over the
 * list. On initialization it loads the current page first and then, if the route supplied Id,
 * fetches that order's details. Pager changes set the page number and reload the list. The status
 * helpers match status text case-insensitively to a CSS class, an icon, a display label and a
 * progress check.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Radzen;
using MelnoLia.Commerce.Public.Services;

namespace MelnoLia.Commerce.Public.Pages;

[Authorize]
public partial class OrderHistory : ComponentBase
{
    [Inject]
    private NotificationService NotificationService { get; set; } = null!;
    [Inject]
    private NavigationManager Navigation { get; set; } = null!;
    [Inject]
    private ShopApiClient ApiClient { get; set; } = null!;

    /// <summary>
    /// Set by /account/orders/{id}: that order's details open over the list.
    /// </summary>
    [Parameter]
    public Guid? Id { get; set; }

    private List<OrderSummaryDto> _orders = new();
    private OrderDetailDto? _selectedOrder;
    private bool _loading = true;
    private int _page = 1;
    private int _pageSize = 10;
    private int _totalCount;
    private int _totalPages;

    protected override async Task OnInitializedAsync()
    {
        await LoadOrdersAsync();
        if (Id.HasValue) await ViewOrder(Id.Value);
    }

    /// <summary>
    /// Sets the loading flag and re-renders before awaiting the call so the loading state shows
    /// meanwhile. A null result leaves the previous list and counts in place, and an exception only
    /// raises a notification. The finally block clears the flag in every case.
    /// </summary>
    private async Task LoadOrdersAsync()
    {
        _loading = true;
        StateHasChanged();

        try
        {
            var result = await ApiClient.GetMyOrdersAsync(_page, _pageSize);
            if (result != null)
            {
                _orders = result.Items;
                _totalCount = result.TotalCount;
                _totalPages = result.TotalPages;
            }
        }
        catch (Exception)
        {
            NotificationService.Notify(NotificationSeverity.Error, "Error", "Failed to load orders");
        }
        finally
        {
            _loading = false;
        }
    }

    private async Task OnPageChanged(PagerEventArgs args)
    {
        // The pager's index is zero-based but the API takes a one-based page, so index 0 requests
        // page 1.
        _page = args.PageIndex + 1;
        await LoadOrdersAsync();
    }

    private async Task ViewOrder(Guid orderId)
    {
        try
        {
            // If this call throws, _selectedOrder keeps whatever order it held before.
            _selectedOrder = await ApiClient.GetOrderDetailAsync(orderId);
        }
        catch (Exception)
        {
            NotificationService.Notify(NotificationSeverity.Error, "Error", "Failed to load order details");
        }
    }

    private string GetStatusClass(string status) => status.ToLower() switch
    {
        "pending" => "pending",
        "processing" => "processing",
        "shipped" => "shipped",
        "delivered" => "delivered",
        "cancelled" => "cancelled",
        _ => ""
    };

    private string GetStatusIcon(string status) => status.ToLower() switch
    {
        "pending" => "schedule",
        "processing" => "inventory_2",
        "shipped" => "local_shipping",
        "delivered" => "check_circle",
        "cancelled" => "cancel",
        _ => "help"
    };

    private string FormatStatus(string status) => status.ToLower() switch
    {
        "pending" => "Pending",
        "processing" => "Processing",
        "shipped" => "Shipped",
        "delivered" => "Delivered",
        "cancelled" => "Cancelled",
        _ => status
    };

    /// <summary>
    /// Compares positions in the fixed sequence pending, processing, shipped, delivered. For
    /// current "Shipped" (index 2) and check "processing" (index 1), 2 &gt;= 1 gives true. Statuses
    /// outside the sequence, such as "cancelled", get index -1. A current status of that kind
    /// reaches no listed step, while any current status reaches an unlisted check status.
    /// </summary>
    private bool IsStatusReached(string currentStatus, string checkStatus)
    {
        var statusOrder = new[] { "pending", "processing", "shipped", "delivered" };
        var currentIndex = Array.IndexOf(statusOrder, currentStatus.ToLower());
        var checkIndex = Array.IndexOf(statusOrder, checkStatus.ToLower());
        return currentIndex >= checkIndex;
    }
}
