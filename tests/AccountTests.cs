/*
 * Drives the account pages through their forms. Each test first registers a fresh user, checks
 * that registration redirects to the expected place and sets the auth cookie, then logs in with
 * wrong, old or new passwords.
 */
using System.Net;
using Xunit;

public class AccountTests
{
    static async Task<(HttpClient, string)> Registered(string returnUrl = "%2fAbout.aspx", string goesTo = "/About.aspx")
    {
        var browser = Site.Browser();
        // Eight hex digits of a new GUID give each test a user name that differs from earlier
        // ones.
        var name = "user" + Guid.NewGuid().ToString("N")[..8];
        var answer = await Site.Postback(browser, "Account/Register.aspx?ReturnUrl=" + returnUrl,
            ("UserName", name), ("Password", "secret#1"), ("ConfirmPassword", "secret#1"), ("Email", name + "@example.org"),
            ("Question", "Colour?"), ("Answer", "Blue"), ("StepNextButtonButton", "Create User"));
        Assert.Equal(HttpStatusCode.Found, answer.StatusCode);
        Assert.Equal(goesTo, answer.Headers.Location!.OriginalString);
        Assert.Contains(answer.Headers.GetValues("Set-Cookie"), c => c.StartsWith(".MONOAUTH="));
        return (browser, name);
    }

    static Task<HttpResponseMessage> LogIn(string name, string password) =>
        Site.Postback(Site.Browser(), "Account/Login.aspx",
            ("UserName", name), ("Password", password), ("LoginButton", "Log In"));

    /// <summary>
    /// The second case gives an absolute return URL on another host, which is expected to lead to
    /// the site root instead.
    /// </summary>
    [Theory]
    [InlineData("%2fAbout.aspx", "/About.aspx")]
    [InlineData("http%3a%2f%2fexample.org%2f", "/")]
    public async Task RegisterSignsTheNewUserIn(string returnUrl, string goesTo) => await Registered(returnUrl, goesTo);

    [Fact]
    public async Task LogInRefusesAWrongPasswordAndTakesTheRightOne()
    {
        var (_, name) = await Registered();
        var wrong = await LogIn(name, "wrong#12");
        Assert.Contains("Your login attempt was not successful", await wrong.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.Found, (await LogIn(name, "secret#1")).StatusCode);
    }

    [Fact]
    public async Task ChangePasswordLeavesOnlyTheNewOneValid()
    {
        var (browser, name) = await Registered();
        await Site.Postback(browser, "Account/ChangePassword.aspx", ("CurrentPassword", "secret#1"),
            ("NewPassword", "changed#2"), ("ConfirmNewPassword", "changed#2"), ("ChangePasswordPushButton", "Change Password"));
        // A failed login answers 200 with the login page again and a successful one answers 302,
        // so this shows the old password no longer works.
        Assert.Equal(HttpStatusCode.OK, (await LogIn(name, "secret#1")).StatusCode);
        Assert.Equal(HttpStatusCode.Found, (await LogIn(name, "changed#2")).StatusCode);
    }
}
