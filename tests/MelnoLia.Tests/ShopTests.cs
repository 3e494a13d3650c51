/*
 * Renders the shop, product detail and shop index pages against the seeded catalogue in the
 * in-memory back end and drives them as a shopper would, with clicks, input changes and pager or
 * sort choices. Each step waits up to five seconds for the asynchronous reload. It then checks
 * product names, counts, the cart held by CartService, notifications or the navigation URI. Names
 * gathers the trimmed text of matched elements in document order, so equality on its list checks
 * the page's ordering.
 */
using Bunit;
using MelnoLia.Commerce.Public.Pages;
using MelnoLia.Commerce.Public.Website.Pages;
using Xunit;

namespace MelnoLia.Tests;

public class ShopTests : ShopContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    private static List<string> Names<T>(IRenderedComponent<T> cut, string selector) where T : Microsoft.AspNetCore.Components.IComponent =>
        cut.FindAll(selector).Select(e => e.TextContent.Trim()).ToList();

    [Fact]
    public void Category_page_shows_its_products_and_adds_one_to_the_cart()
    {
        var cut = Render<Shop>(p => p.Add(s => s.CategorySlug, "lighting"));
        // The lighting category holds four products, and the first card is Aurora Table Lamp, as
        // the cart check below confirms.
        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll(".product-card").Count), Wait);

        Assert.Equal("Lighting", cut.Find(".shop-title").TextContent);
        Assert.Equal("Lamps and lights for every room", cut.Find(".shop-description").TextContent);
        Assert.True(cut.Find(".product-card:nth-child(4) button").HasAttribute("disabled")); // Glow Night Light, none in stock

        // Find takes the first match, so this adds the first card's product, one cart line, and
        // raises an Added to Cart notification.
        cut.Find(".product-card button").Click();
        cut.WaitForAssertion(() => Assert.Single(CartService.Cart.Items), Wait);
        Assert.Equal("Aurora Table Lamp", CartService.Cart.Items[0].ProductName);
        Assert.Contains(Notifications.Messages, m => m.Summary == "Added to Cart");

        // Clicking the card itself rather than its button navigates to the product page by slug.
        cut.Find(".product-card").Click();
        cut.WaitForAssertion(() => Assert.EndsWith("/shop/product/aurora-table-lamp", Nav.Uri), Wait);
    }

    [Fact]
    public void Search_sort_and_pager_change_the_list()
    {
        var cut = Render<Shop>();
        // With no category the first page holds twelve products and page two the remaining two,
        // fourteen in all, matching the shop index count.
        cut.WaitForAssertion(() => Assert.Equal(12, cut.FindAll(".product-card").Count), Wait);

        cut.FindAll(".rz-pager-page").Single(e => e.TextContent.Trim() == "2").Click();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Walnut Side Table", "Wool Throw" }, Names(cut, ".product-name")), Wait);

        // Choosing Price: High to Low puts Birch Bookshelf at the top.
        cut.FindAll(".rz-dropdown-item").Single(e => e.TextContent.Trim() == "Price: High to Low").Click();
        cut.WaitForAssertion(() => Assert.Equal("Birch Bookshelf", Names(cut, ".product-name")[0]), Wait);

        // A change event on the sidebar search input narrows the list to the two products matching
        // lamp, Ember Floor Lamp first.
        cut.Find(".shop-sidebar input").Change("lamp");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Ember Floor Lamp", "Aurora Table Lamp" }, Names(cut, ".product-name")), Wait);
    }

    [Fact]
    public void Product_page_shows_the_product_and_adds_the_chosen_quantity()
    {
        var cut = Render<ProductDetail>(p => p.Add(s => s.Slug, "aurora-table-lamp"));
        cut.WaitForAssertion(() => cut.Find(".product-name"), Wait);

        var text = cut.Find(".product-detail-page").TextContent;
        // Every listed string must appear in the page text; the £65.00 and £49.00 prices give You
        // save £16.00.
        foreach (var expected in new[] { "Nordlys", "SKU: LGT-001", "In Stock (24 available)", "£49.00", "£65.00", "You save £16.00",
                     "Brass and linen", "bestseller", "Based on 3 review(s)", "Seller Response:" })
            Assert.Contains(expected, text);
        Assert.Equal("4.3", cut.Find(".rating-value").TextContent);

        // Clicking the second thumbnail swaps the main image's source to that product's second
        // picture.
        cut.FindAll(".thumbnail")[1].Click();
        cut.WaitForAssertion(() => Assert.EndsWith("/img/aurora-table-lamp-2.svg", cut.Find(".main-image img").GetAttribute("src")), Wait);

        // The quantity typed into the selector is used by the section's last button, so the cart
        // gets one line of quantity 3.
        cut.Find(".quantity-selector input").Change("3");
        cut.FindAll(".add-to-cart-section button").Last().Click();
        cut.WaitForAssertion(() => Assert.Equal(3, CartService.Cart.Items.Single().Quantity), Wait);
    }

    [Fact]
    public void Product_page_finds_a_product_by_id_and_says_when_there_is_none()
    {
        var id = ProductBySlug("jute-rug").Id;
        // The slug parameter also accepts the product's id as text, while a slug matching nothing
        // shows Product Not Found.
        var byId = Render<ProductDetail>(p => p.Add(s => s.Slug, id.ToString()));
        byId.WaitForAssertion(() => Assert.Equal("Jute Rug", byId.Find(".product-name").TextContent), Wait);

        var unknown = Render<ProductDetail>(p => p.Add(s => s.Slug, "no-such-thing"));
        unknown.WaitForAssertion(() => Assert.Contains("Product Not Found", unknown.Markup), Wait);
    }

    [Fact]
    public void Shop_index_filters_sorts_pages_and_clears()
    {
        var cut = Render<ShopIndex>();
        cut.WaitForAssertion(() => Assert.Equal("14 products", cut.Find(".count").TextContent), Wait);

        // Setting the second filter input to 50 and applying it narrows 14 products to 8; Clear
        // Filters restores 14 and empties that input.
        cut.FindAll(".filters input")[1].Change("50");
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Apply").Click();
        cut.WaitForAssertion(() => Assert.Equal("8 products", cut.Find(".count").TextContent), Wait);

        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Clear Filters").Click();
        cut.WaitForAssertion(() => Assert.Equal("14 products", cut.Find(".count").TextContent), Wait);
        Assert.Equal("", cut.FindAll(".filters input")[1].GetAttribute("value") ?? "");

        // Next moves to page two, which lists 2 of the 14, so the index shows twelve per page.
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Next").Click();
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".products li").Count), Wait);

        // Picking price-desc puts Birch Bookshelf first and returns the list to page 1 of 2.
        cut.FindAll(".rz-dropdown-item").Single(e => e.TextContent.Trim() == "price-desc").Click();
        cut.WaitForAssertion(() => Assert.StartsWith("Birch Bookshelf", cut.Find(".products li").TextContent), Wait);
        Assert.Contains("Page 1 of 2", cut.Markup);

        // The first category button navigates to the lighting category's URL.
        cut.FindAll(".categories button")[0].Click();
        cut.WaitForAssertion(() => Assert.EndsWith("/shop/category/lighting", Nav.Uri), Wait);
    }
}
