/*
 * Renders the public content page against the in-memory back end and checks which slugs it shows.
 * A published page appears with its template class and heading. An unpublished page, and a
 * reserved slug whose published page sits in the store, both show Page Not Found.
 */
using Bunit;
using MelnoLia.Commerce.Public.Pages;
using Xunit;

namespace MelnoLia.Tests;

public class ContentPageTests : ShopContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    [Fact]
    public void Published_page_shows_with_its_template_and_others_are_not_found()
    {
        var page = Render<ContentPage>(p => p.Add(c => c.Slug, "delivery-info"));
        // The article's exact class string checks the template chosen for this page;
        // WaitForAssertion retries until the asynchronous load has rendered.
        page.WaitForAssertion(() => Assert.Equal("content-page template-sidebar-right", page.Find("article").ClassName), Wait);
        Assert.Equal("Delivery", page.Find(".content-wrapper h1").TextContent);

        var unpublished = Render<ContentPage>(p => p.Add(c => c.Slug, "spring-sale"));
        unpublished.WaitForAssertion(() => Assert.Contains("Page Not Found", unpublished.Markup), Wait);
    }

    [Fact]
    public void Reserved_slug_is_not_found_without_asking_the_back_end()
    {
        Store.ContentPages.Add(new MelnoLia.CommerceBackend.ContentPage { Title = "Cart", Slug = "cart", IsPublished = true });

        var page = Render<ContentPage>(p => p.Add(c => c.Slug, "cart"));

        page.WaitForAssertion(() => Assert.Contains("Page Not Found", page.Markup), Wait);
    }
}
