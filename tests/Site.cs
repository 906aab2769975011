using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;

// The site started by ../start.sh, used as a browser uses it.
static class Site
{
    public static HttpClient Browser() =>
        new(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:8080/") };

    // Posts the page's form back with its hidden fields, each field given by the end of its name.
    public static async Task<HttpResponseMessage> Postback(HttpClient browser, string page, params (string, string)[] fields)
    {
        var html = await browser.GetStringAsync(page);
        var form = Regex.Matches(html, "type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
            .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        foreach (var (end, value) in fields)
            form[Regex.Match(html, "name=\"([^\"]*\\$" + end + ")\"").Groups[1].Value] = value;
        return await browser.PostAsync(page, new FormUrlEncodedContent(form));
    }

    // Calls a page method of Loyality.aspx as its script does: its answer's "d", or its error's Message.
    public static async Task<JsonElement> Call(string method, object args)
    {
        var answer = await Browser().PostAsJsonAsync("Loyality.aspx/" + method, args, JsonSerializerOptions.Default);
        var json = await answer.Content.ReadFromJsonAsync<JsonElement>();
        if (!answer.IsSuccessStatusCode) throw new InvalidOperationException(json.GetProperty("Message").GetString());
        return json.GetProperty("d");
    }
}
