// Stand-in for the platform's sign-in service: a name and an email, no password, kept in a cookie.
using System.Net;
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace MelnoLia.AMS;

public static class SignInStandIn
{
    public static IEndpointRouteBuilder MapSignInStandIn(this IEndpointRouteBuilder app)
    {
        app.MapGet("/login", (string? returnUrl) => Results.Content($"""
            <!DOCTYPE html><html><head><title>Sign in</title></head><body>
            <h1>Sign in</h1>
            <form method="post" action="/login">
              <input type="hidden" name="returnUrl" value="{WebUtility.HtmlEncode(returnUrl ?? "/")}" />
              <p><label>Name <input name="name" required /></label></p>
              <p><label>Email <input name="email" type="email" required /></label></p>
              <button type="submit">Sign in</button>
            </form></body></html>
            """, "text/html"));

        app.MapPost("/login", async (HttpContext context) =>
        {
            var form = await context.Request.ReadFormAsync();
            var identity = new ClaimsIdentity(new[]
            {
                new Claim(ClaimTypes.Name, form["name"].ToString()),
                new Claim(ClaimTypes.Email, form["email"].ToString())
            }, CookieAuthenticationDefaults.AuthenticationScheme);
            await context.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, new ClaimsPrincipal(identity));
            var returnUrl = form["returnUrl"].ToString();
            // Only a local path is followed, so the form cannot send the visitor to another site.
            return Results.LocalRedirect(returnUrl.StartsWith('/') && !returnUrl.StartsWith("//") ? returnUrl : "/");
        }).DisableAntiforgery();

        return app;
    }
}
