/*
 * Fetches a content page by its URL slug from the named "CommerceApi" HTTP client and renders it
 * as a loading view, a not-found view or an article. Each lifecycle pass calls LoadPageAsync,
 * which sets the shared _page and _isLoading fields, and BuildRenderTree chooses its view from
 * those two fields alone. OnInitializedAsync runs first and creates the client, so later loads
 * from OnParametersSetAsync always have one. A fixed style block is emitted after whichever view
 * is shown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;

namespace MelnoLia.Commerce.Public.Pages;

/// <summary>
/// Matches any single-segment path, and the segment is bound to Slug.
/// </summary>
[Route("/{slug}")]
public class ContentPage : ComponentBase
{
    /// <summary>
    /// The markup constants are emitted as raw HTML, so their class names must match the selectors
    /// in StyleMarkup.
    /// </summary>
    private const string LoadingMarkup =
        "<div class=\"content-loading\"><div class=\"spinner\"></div>\r\n        <p>Loading page...</p></div>";

    private const string NotFoundMarkup =
        "<div class=\"content-not-found\"><h1>Page Not Found</h1>\r\n        <p>The page you're looking for doesn't exist or has been moved.</p>\r\n        <a href=\"/\" class=\"btn-primary\">Return Home</a></div>";

    /// <summary>
    /// Emitted on every render so the loading, not-found and article classes are always styled.
    /// </summary>
    private const string StyleMarkup =
        "<style>\r\n    .content-loading {\r\n        display: flex;\r\n        flex-direction: column;\r\n        align-items: center;\r\n        justify-content: center;\r\n        min-height: 400px;\r\n        gap: 1rem;\r\n    }\r\n    .spinner {\r\n        width: 40px;\r\n        height: 40px;\r\n        border: 3px solid var(--ss-border, #e5e7eb);\r\n        border-top-color: var(--ss-accent, #4F46E5);\r\n        border-radius: 50%;\r\n        animation: spin 1s linear infinite;\r\n    }\r\n    @keyframes spin { to { transform: rotate(360deg); } }\r\n\r\n    .content-not-found {\r\n        text-align: center;\r\n        padding: 4rem 2rem;\r\n        max-width: 600px;\r\n        margin: 0 auto;\r\n    }\r\n    .content-not-found h1 {\r\n        font-size: 2rem;\r\n        margin-bottom: 1rem;\r\n        color: var(--ss-text, #111827);\r\n    }\r\n    .content-not-found p {\r\n        color: var(--ss-text-secondary, #6b7280);\r\n        margin-bottom: 2rem;\r\n    }\r\n    .btn-primary {\r\n        display: inline-block;\r\n        padding: 0.75rem 1.5rem;\r\n        background: var(--ss-accent, #4F46E5);\r\n        color: white;\r\n        text-decoration: none;\r\n        border-radius: 6px;\r\n        font-weight: 500;\r\n    }\r\n\r\n    .content-page {\r\n        max-width: 900px;\r\n        margin: 0 auto;\r\n        padding: 2rem;\r\n    }\r\n    .content-page.template-landing {\r\n        max-width: 1200px;\r\n        text-align: center;\r\n    }\r\n    .content-page.template-sidebar-right,\r\n    .content-page.template-sidebar-left {\r\n        max-width: 1100px;\r\n    }\r\n\r\n    .content-wrapper {\r\n        line-height: 1.7;\r\n        color: var(--ss-text, #111827);\r\n    }\r\n    .content-wrapper h1 {\r\n        font-size: 2.25rem;\r\n        font-weight: 700;\r\n        margin-bottom: 1.5rem;\r\n        color: var(--ss-text, #111827);\r\n    }\r\n    .content-wrapper h2 {\r\n        font-size: 1.5rem;\r\n        font-weight: 600;\r\n        margin: 2rem 0 1rem;\r\n        color: var(--ss-text, #111827);\r\n    }\r\n    .content-wrapper p {\r\n        margin-bottom: 1rem;\r\n    }\r\n    .content-wrapper a {\r\n        color: var(--ss-accent, #4F46E5);\r\n        text-decoration: underline;\r\n    }\r\n    .content-wrapper .legal {\r\n        font-size: 0.9375rem;\r\n    }\r\n    .content-wrapper .legal h2 {\r\n        font-size: 1.25rem;\r\n    }\r\n\r\n    /* Hero section for landing template */\r\n    .hero-section {\r\n        padding: 4rem 2rem;\r\n        background: linear-gradient(135deg, var(--ss-accent, #4F46E5) 0%, #7c3aed 100%);\r\n        color: white;\r\n        border-radius: 12px;\r\n        margin-bottom: 2rem;\r\n    }\r\n    .hero-section h1 {\r\n        font-size: 3rem;\r\n        color: white;\r\n        margin-bottom: 1rem;\r\n    }\r\n    .hero-section p {\r\n        font-size: 1.25rem;\r\n        opacity: 0.9;\r\n        margin-bottom: 2rem;\r\n    }\r\n    .hero-section .btn-primary {\r\n        background: white;\r\n        color: var(--ss-accent, #4F46E5);\r\n        font-size: 1.125rem;\r\n        padding: 1rem 2rem;\r\n    }\r\n</style>";

    [Parameter]
    public string? Slug { get; set; }

    [Inject]
    private NavigationManager Navigation { get; set; } = default!;

    [Inject]
    private IHttpClientFactory HttpClientFactory { get; set; } = default!;

    /// <summary>
    /// Assigned in OnInitializedAsync; LoadPageAsync depends on it being set first.
    /// </summary>
    private HttpClient _httpClient = default!;
    /// <summary>
    /// Null both before a load finishes and after a load that failed or was refused, so the loading
    /// flag is what tells these cases apart.
    /// </summary>
    private ContentPageDto? _page;
    /// <summary>
    /// Starts true so the first render shows the spinner before any request completes.
    /// </summary>
    private bool _isLoading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The title reads "Loading... - MelnoLia" whenever _page is null and, for example, "About
        // - MelnoLia" once a page titled "About" has loaded.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(2, _page?.Title ?? "Loading...");
            titleBuilder.AddContent(3, " - MelnoLia");
        }));
        builder.CloseComponent();

        // Loading takes priority over the other views, so a stale _page is hidden while a new
        // fetch is pending.
        if (_isLoading)
        {
            builder.AddMarkupContent(4, LoadingMarkup);
        }
        else if (_page == null)
        {
            builder.AddMarkupContent(5, NotFoundMarkup);
        }
        else
        {
            builder.OpenElement(6, "article");
            // The template name is lower-cased with spaces turned into hyphens, so "Sidebar Right"
            // gives "template-sidebar-right" and the default "Default" gives "template-default".
            builder.AddAttribute(7, "class", "content-page template-" + _page.Template.ToLower().Replace(" ", "-"));

            // The meta tag is written only when a description exists, avoiding an empty content
            // attribute.
            if (!string.IsNullOrEmpty(_page.MetaDescription))
            {
                builder.OpenElement(8, "meta");
                builder.AddAttribute(9, "name", "description");
                builder.AddAttribute(10, "content", _page.MetaDescription);
                builder.CloseElement();
            }

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "content-wrapper");
            // Content is passed through MarkupString, so its HTML is rendered as elements rather
            // than escaped text; a null body renders nothing.
            builder.AddContent(13, new MarkupString(_page.Content ?? ""));
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.AddMarkupContent(14, StyleMarkup);
    }

    protected override async Task OnInitializedAsync()
    {
        _httpClient = HttpClientFactory.CreateClient("CommerceApi");
        await LoadPageAsync();
    }

    protected override async Task OnParametersSetAsync()
    {
        await LoadPageAsync();
    }

    private async Task LoadPageAsync()
    {
        // With an empty slug the state is left unchanged, so a first load keeps the spinner.
        if (string.IsNullOrEmpty(Slug))
            return;

        // Check if this is a known non-content route
        var reservedRoutes = new[] { "shop", "cart", "checkout", "account", "admin", "login", "register" };
        // Matching is by whole slug, case-insensitive, so "Shop" shows the not-found message
        // without sending a request, while "shop-news" or "cartoon" is fetched as usual.
        if (reservedRoutes.Contains(Slug, StringComparer.OrdinalIgnoreCase))
        {
            // Clearing both fields here sends reserved slugs straight to the not-found view.
            _page = null;
            _isLoading = false;
            return;
        }

        // Setting the flag before the request brings the spinner back when the slug changes on an
        // already loaded page.
        _isLoading = true;
        // The captured slug builds the request URL and is later compared with the current Slug.
        var slug = Slug;
        ContentPageDto? page = null;
        try
        {
            // Try to fetch content page by slug
            page = await _httpClient.GetFromJsonAsync<ContentPageDto>(
                $"api/contentpages/slug/{slug}");
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            // A 404 from the API leaves the page null, which renders the not-found view.
            page = null;
        }
        catch
        {
            // Any other failure, such as a network error or a body that is not valid JSON, is also
            // treated as a missing page.
            page = null;
        }
        finally
        {
            // The loading flag is cleared whatever the outcome, so a failed request ends in the
            // not-found view rather than a spinner that never stops. A response for a slug the
            // page has since left is dropped, so it cannot show under the newer slug.
            if (slug == Slug)
            {
                _page = page;
                _isLoading = false;
            }
        }
    }

    /// <summary>
    /// Shape of the JSON body returned by the slug endpoint; only Title, Template, Content and
    /// MetaDescription affect rendering here.
    /// </summary>
    private class ContentPageDto
    {
        public Guid Id { get; set; }
        public string Title { get; set; } = "";
        public string Slug { get; set; } = "";
        public string Template { get; set; } = "Default";
        public string? Content { get; set; }
        public string? MetaDescription { get; set; }
        public bool IsPublished { get; set; }
    }
}
