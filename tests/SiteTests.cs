/*
 * Fetches the home and About pages and checks that each carries its own heading plus the shared
 * menu with its Home, About and Log In links.
 */
using Xunit;

public class SiteTests
{
    [Theory]
    [InlineData("", "<h2>Loyality</h2>")]
    [InlineData("About.aspx", "<h2>About</h2>")]
    public async Task PagesComeThroughTheMasterPage(string page, string content)
    {
        var html = await Site.Browser().GetStringAsync(page);
        Assert.Contains(content, html);
        Assert.Contains(">Home</a>", html);
        Assert.Contains(">About</a>", html);
        Assert.Contains("href=\"Account/Login.aspx\">Log In</a>", html);
    }
}
