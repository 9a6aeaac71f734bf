/*
 * Signs in through the login form and checks where each attempt lands. A right password reaches
 * the dashboard. A wrong or empty one stays on the login page with a script message or validator
 * text. Signing out ends the session, and a user page requested without a session redirects to
 * login. Each test builds its own Site, so no cookies carry over between tests.
 */
using System.Net;

namespace RenneLin.Tests;

public class SignInTests
{
    [Theory]
    [InlineData("member@rennelin.local")]
    [InlineData("9000000002")]
    public async Task MemberSignsInWithEmailOrPhoneAndReachesTheDashboard(string loginId)
    {
        var site = new Site();
        var page = await site.SignIn(loginId, "Member@123");

        Assert.EndsWith("/User/Dashboard.aspx", page.Url);
        // The extensionless route serves the same page to the signed-in session.
        var again = await site.Get("/User/Dashboard");
        Assert.EndsWith("/User/Dashboard", again.Url);
        // Each fresh sign-in, followed by an action the site refuses, still answers the page with its message.
        for (int i = 0; i < 20; i++)
        {
            site = await Site.SignedIn(loginId, "Member@123");
            // A zero amount is typed into the withdraw form and posted through its button, in a
            // new session each pass.
            page = await site.PostBack(await site.Get("/User/WithdrawPayment"), new() { ["Amount"] = "0" }, "btnWithdraw");
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains("showMessage('error', 'Enter an amount greater than zero.", page.Html);
        }
    }

    [Fact]
    public async Task WrongPasswordIsRefused()
    {
        var page = await new Site().SignIn("member@rennelin.local", "Wrong@123");

        Assert.Contains("/Login", page.Url);
        Assert.Contains("showMessage('danger', 'Password Is Incorrect.')", page.Html);
    }

    [Fact]
    public async Task EmptyPasswordIsStoppedByItsValidator()
    {
        var page = await new Site().SignIn("member@rennelin.local", "");

        Assert.Contains("/Login", page.Url);
        // The [\w]* part accepts any control prefix the page puts before LoginPasswordV in the
        // validator's id.
        Assert.Matches("id=\"[\\w]*LoginPasswordV\"[^>]*>Enter your password.", page.Html);
        Assert.DoesNotContain("showMessage('", page.Html);
    }

    [Fact]
    public async Task SigningOutEndsTheSession()
    {
        var site = await Site.SignedIn("member@rennelin.local", "Member@123");

        var page = await site.Get("/Logout");

        Assert.Contains("/Login?reason=logout", page.Url);
        Assert.Contains("showMessage('success', 'Session logout successfully!')", page.Html);
        Assert.Contains("/Login", (await site.Get("/User/Dashboard")).Url);
    }

    [Fact]
    public async Task UserPageWithoutSessionLandsOnLogin()
    {
        var page = await new Site().Get("/User/Income");

        Assert.EndsWith("/Login", page.Url);
        Assert.Contains("btnLogin", page.Html);
    }
}
