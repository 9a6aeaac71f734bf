/*
 * Drives the running site over HTTP for the tests and reads its database directly. Site holds one
 * HttpClient with its own cookie jar, so each instance is one browser session. Get and PostBack
 * wrap every response in a Page, whose regex parsers supply the fields, field names and form
 * action that the next PostBack sends. Db opens a new connection per call and binds named
 * parameters, so tests can seed rows before driving pages and check the rows a page wrote.
 */
using System.Net;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace RenneLin.Tests;

// The running site, driven over HTTP as a browser would: cookies kept, redirects followed, forms posted back
// with their hidden fields (__VIEWSTATE, __EVENTVALIDATION, ...) and the values a person typed.
public class Site
{
    /// <summary>
    /// SITE_URL overrides the address, and the relative paths given to Get and PostBack resolve
    /// against it.
    /// </summary>
    public static readonly string BaseUrl = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";
    public static readonly string MailFolder = Path.Combine(Top(), "var", "mail");

    private readonly HttpClient http;
    public CookieContainer Cookies { get; } = new CookieContainer();

    public Site()
    {
        // Redirects are followed automatically, so a Page's Url is where the chain ended, which
        // the sign-in and access tests compare against.
        http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = true }) { BaseAddress = new Uri(BaseUrl) };
    }

    /// <summary>
    /// Exposed so that API calls made straight on the client carry the same session cookies as page
    /// requests.
    /// </summary>
    public HttpClient Http => http;

    public async Task<Page> Get(string path)
    {
        return await Page.From(await http.GetAsync(path));
    }

    // Posts the page's form back: every field as the page holds it, then the given ones (by control ID or
    // name), and the clicked button's name, or __EVENTTARGET/__EVENTARGUMENT for a __doPostBack.
    public async Task<Page> PostBack(Page page, Dictionary<string, string> typed = null, string button = null,
        string eventTarget = null, string eventArgument = "")
    {
        // Fields start from the page as served, so hidden state such as view state goes back
        // unchanged unless it is overwritten below.
        var fields = page.FormFields();
        // Each typed key goes through NameOf, so "LoginId" is posted under its full prefixed name
        // when the page has one.
        foreach (var item in typed ?? new Dictionary<string, string>())
            fields[page.NameOf(item.Key)] = item.Value;
        if (button != null)
        {
            string name = page.NameOf(button);
            // FormFields leaves submit inputs out, so for an input of type submit the value sent
            // is the button string itself.
            fields[name] = page.ValueOf(name) ?? button;
        }
        if (eventTarget != null)
        {
            fields["__EVENTTARGET"] = eventTarget;
            fields["__EVENTARGUMENT"] = eventArgument;
        }
        var content = new FormUrlEncodedContent(fields);
        return await Page.From(await http.PostAsync(page.FormAction(), content));
    }

    public async Task<Page> SignIn(string loginId, string password)
    {
        var login = await Get("/Login");
        return await PostBack(login, new() { ["LoginId"] = loginId, ["LoginPassword"] = password }, "btnLogin");
    }

    public static async Task<Site> SignedIn(string loginId, string password)
    {
        var site = new Site();
        var page = await site.SignIn(loginId, password);
        // A failed sign-in fails the calling test here, not later on some protected page.
        Assert.Contains("/User/Dashboard", page.Url);
        return site;
    }

    public static string Top()
    {
        var dir = AppContext.BaseDirectory;
        // Walks up from the build output to the first folder holding db. GetDirectoryName returns
        // null above the root, which ends the loop and falls back to ".".
        while (dir != null && !Directory.Exists(Path.Combine(dir, "db")))
            dir = Path.GetDirectoryName(dir);
        return dir ?? ".";
    }
}

public class Page
{
    public HttpStatusCode Status { get; private set; }
    public string Url { get; private set; }
    public string Html { get; private set; }
    public byte[] Bytes { get; private set; }
    public string ContentType { get; private set; }
    public string FileName { get; private set; }

    public static async Task<Page> From(HttpResponseMessage response)
    {
        var bytes = await response.Content.ReadAsByteArrayAsync();
        // RequestMessage is the last request sent after any redirects, which gives Url. The body
        // is kept both as raw bytes for downloads and as UTF-8 text. FileName is null when there
        // is no Content-Disposition header.
        return new Page
        {
            Status = response.StatusCode,
            Url = response.RequestMessage.RequestUri.ToString(),
            Bytes = bytes,
            Html = System.Text.Encoding.UTF8.GetString(bytes),
            ContentType = response.Content.Headers.ContentType?.MediaType ?? "",
            FileName = response.Content.Headers.ContentDisposition?.FileName?.Trim('"'),
        };
    }

    private static string Attr(string tag, string name)
    {
        // The attribute must follow whitespace and be quoted. Group 2 holds a double-quoted value
        // and group 3 a single-quoted one. An unquoted or absent attribute gives null.
        var m = Regex.Match(tag, "\\s" + name + "\\s*=\\s*(\"([^\"]*)\"|'([^']*)')", RegexOptions.IgnoreCase);
        return m.Success ? WebUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
    }

    // The name of a field given by its name, or by the control ID that ends its name (ctl00$Body$ID).
    public string NameOf(string idOrName)
    {
        foreach (Match m in Regex.Matches(Html, "<(input|select|textarea)\\b[^>]*>", RegexOptions.IgnoreCase))
        {
            string name = Attr(m.Value, "name");
            // The first field in document order wins. When nothing matches, the argument comes
            // back unchanged, which tests use to check that a field exists.
            if (name != null && (name == idOrName || name.EndsWith("$" + idOrName)))
                return name;
        }
        return idOrName;
    }

    public string ValueOf(string name)
    {
        FormFields().TryGetValue(name, out var value);
        return value;
    }

    public Dictionary<string, string> FormFields()
    {
        var fields = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Html, "<input\\b[^>]*>", RegexOptions.IgnoreCase))
        {
            string name = Attr(m.Value, "name"), type = (Attr(m.Value, "type") ?? "text").ToLower();
            if (name == null || type == "submit" || type == "button" || type == "image" || type == "file")
                continue;
            // Unchecked boxes and radios are not sent, as a browser would leave them out.
            if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(m.Value, "\\schecked\\b", RegexOptions.IgnoreCase))
                continue;
            // A checked checkbox with no value sends "on", and other inputs with no value send "".
            // A repeated name keeps the last value seen.
            fields[name] = Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
        }
        foreach (Match m in Regex.Matches(Html, "<select\\b([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {
            string name = Attr(m.Groups[1].Value, "name");
            var options = Regex.Matches(m.Groups[2].Value, "<option\\b[^>]*>", RegexOptions.IgnoreCase);
            if (name == null || options.Count == 0)
                continue;
            // The selected option wins, else the first. An option with no value attribute sends
            // "", not its text.
            var chosen = options.FirstOrDefault(o => Regex.IsMatch(o.Value, "\\sselected\\b", RegexOptions.IgnoreCase)) ?? options[0];
            fields[name] = Attr(chosen.Value, "value") ?? "";
        }
        foreach (Match m in Regex.Matches(Html, "<textarea\\b([^>]*)>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {
            string name = Attr(m.Groups[1].Value, "name");
            // Leading line breaks are trimmed because HTML parsing drops the newline that follows
            // an opening textarea tag.
            if (name != null)
                fields[name] = WebUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
        }
        return fields;
    }

    public string FormAction()
    {
        var form = Regex.Match(Html, "<form\\b[^>]*>", RegexOptions.IgnoreCase);
        string action = Attr(form.Value, "action") ?? "";
        // The action resolves against the page URL. A missing form or action gives "", which
        // resolves to the page URL itself.
        return new Uri(new Uri(Url), action).ToString();
    }

    // The text of the element with this id (or an id ending in _id), tags stripped.
    public string TextOf(string id)
    {
        // Only double-quoted ids match, and case counts. The optional prefix lets TextOf("userid")
        // find id="Body_userid". The backreference requires a closing tag of the same element
        // name.
        var m = Regex.Match(Html, "<(\\w+)\\b[^>]*\\sid=\"([\\w]*_)?" + Regex.Escape(id) + "\"[^>]*>(.*?)</\\1>", RegexOptions.Singleline);
        return m.Success ? WebUtility.HtmlDecode(Regex.Replace(m.Groups[3].Value, "<[^>]+>", "")).Trim() : null;
    }
}

// The site's database, read and written by tests to set up rows and to check what a job wrote.
public static class Db
{
    public static readonly string ConnectionString = Environment.GetEnvironmentVariable("DB_CONNECTION")
        ?? "Server=127.0.0.1;Port=3307;User ID=root;Database=rennelin;AllowUserVariables=true";

    public static object Scalar(string sql, params (string, object)[] args)
    {
        using var con = new MySqlConnection(ConnectionString);
        con.Open();
        using var cmd = Command(con, sql, args);
        var value = cmd.ExecuteScalar();
        // ExecuteScalar gives null when no row matches, so a missing row and a NULL value both
        // come back as null.
        return value == DBNull.Value ? null : value;
    }

    public static int Run(string sql, params (string, object)[] args)
    {
        using var con = new MySqlConnection(ConnectionString);
        con.Open();
        using var cmd = Command(con, sql, args);
        return cmd.ExecuteNonQuery();
    }

    private static MySqlCommand Command(MySqlConnection con, string sql, (string, object)[] args)
    {
        var cmd = new MySqlCommand(sql, con);
        // A null argument binds as SQL NULL, so IFNULL and nullable columns in the callers receive
        // NULL.
        foreach (var (name, value) in args)
            cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return cmd;
    }
}
