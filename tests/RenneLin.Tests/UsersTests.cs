/*
 * Tests the admin member list, search and edit pages, and the member profile, password and
 * notification APIs, against the running site and its database. NewMember and NewProduct insert
 * rows directly, and admin or member sessions come from Site. Raise replays a control's
 * __doPostBack by reading its unique name from the page with Target. In the filter test each
 * filter starts from the same unfiltered page, so one filter's state does not carry into the next
 * check.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace RenneLin.Tests;

public class UsersTests
{
    private const string MemberPassword = "im10fGZ3n5f7ZQTLdWbMDC=="; // Member@123, as the site stores it

    /// <summary>
    /// Id is UserAccountId as read back from the database. The other fields are the inserted values
    /// that tests search for and assert on.
    /// </summary>
    private record Member(int Id, string UserId, string Email, string Phone, string FirstName);

    // A member of the test's own, with password Member@123.
    private static Member NewMember(int refBy = 1, int state = 1, int city = 1, string pincode = "400001",
        int? productId = null, int isActive = 1)
    {
        string tag = Guid.NewGuid().ToString("N")[..8];
        // A 10-digit phone: "8" followed by a number from 100000000 to 999999998, since the upper
        // bound is exclusive. For example, 123456789 gives 8123456789.
        string phone = "8" + Random.Shared.NextInt64(100000000, 999999999);
        // Inserted already activated and at rank 1. A null productId binds as SQL NULL through Db.
        Db.Run(@"INSERT INTO tbl_UserAccount (UserId, FirstName, LastName, Email, PhoneNo, Password, RefBy, Role,
                 IsAccountActivationProcessDone, StateId, CityId, Pincode, Address, RankId, ProductId, IsActive)
                 VALUES (@u, @f, 'Tester', @e, @p, @pw, @r, 'USER', 1, @s, @c, @pin, 'Street 1', 1, @prod, @a)",
            ("@u", "T" + tag), ("@f", "First" + tag), ("@e", tag + "@users.test"), ("@p", phone), ("@pw", MemberPassword),
            ("@r", refBy), ("@s", state), ("@c", city), ("@pin", pincode), ("@prod", productId), ("@a", isActive));
        // The generated key is read back by the unique UserId.
        int id = Convert.ToInt32(Db.Scalar("SELECT UserAccountId FROM tbl_UserAccount WHERE UserId = @u", ("@u", "T" + tag)));
        return new Member(id, "T" + tag, tag + "@users.test", phone, "First" + tag);
    }

    /// <summary>
    /// One command runs the insert and then SELECT LAST_INSERT_ID(), whose value Scalar returns as
    /// the new ProductID.
    /// </summary>
    private static int NewProduct() => Convert.ToInt32(Db.Scalar(@"INSERT INTO tbl_Products (ProductName, Price, Description)
        VALUES ('Users course', 500, 'test'); SELECT LAST_INSERT_ID();"));

    private static Task<Site> Admin() => Site.SignedIn("admin@rennelin.local", "Admin@123");

    /// <summary>
    /// Each listed member row carries a status switch that calls ChangeStatus with the member's id,
    /// so its presence marks the member as listed.
    /// </summary>
    private static bool Listed(Page page, Member m) => page.Html.Contains($"ChangeStatus({m.Id})");

    // The unique name (ctl00$Body$X) that a control's __doPostBack uses.
    private static string Target(Page page, string id) =>
        Regex.Match(page.Html, @"__doPostBack\(\\?(?:'|&#39;)([\w$]*\$" + id + ")").Groups[1].Value;

    /// <summary>
    /// Replays the control's auto-postback with the typed values, as changing it in a browser
    /// would.
    /// </summary>
    private static async Task<Page> Raise(Site site, Page page, string id, Dictionary<string, string> typed = null) =>
        await site.PostBack(page, typed, eventTarget: Target(page, id));

    private static string FieldValue(Page page, string id) => page.ValueOf(page.NameOf(id));

    [Fact]
    public async Task AdminListsMembersByEveryFilter()
    {
        int product = NewProduct();
        var referrer = NewMember();
        string pin = Random.Shared.Next(100000, 999999).ToString();
        var m = NewMember(referrer.Id, state: 2, city: 3, pincode: pin, productId: product);
        var other = NewMember(state: 3, city: 5, isActive: 0);
        var site = await Admin();
        var page = await site.Get("/User/UsersDetails");
        Assert.True(Listed(page, m) && Listed(page, other));
        Assert.Contains($"href='/User/ShowDetails?source=TotalUpLine&id={m.Id}'", page.Html);
        Assert.Contains($"href='/User/ShowDetails?source=TotalTeam&id={m.Id}'", page.Html);
        Assert.Contains($"href='/User/ShowDetails?source=IncomeHistory&id={m.Id}'", page.Html);
        // The up-line page for m lists the referrer it was inserted under.
        Assert.Contains($"<td>{referrer.UserId}</td>", (await site.Get($"/User/ShowDetails?source=TotalUpLine&id={m.Id}")).Html);

        // m must appear in every filtered list, and otherShown says whether other should too.
        async Task Check(Page p, bool otherShown)
        {
            Assert.True(Listed(p, m), "member missing");
            Assert.Equal(otherShown, Listed(p, other));
        }
        await Check(await Raise(site, page, "ToDate", new() { ["ToDate"] = DateTime.Now.ToString("yyyy-MM-dd") }), true);
        // Both members were inserted during this run, so a To date of the day before leaves m out.
        var none = await Raise(site, page, "ToDate", new() { ["ToDate"] = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") });
        Assert.False(Listed(none, m));
        // drpStatus 1 keeps the active m and drops the inactive other, and 0 does the reverse.
        await Check(await Raise(site, page, "drpStatus", new() { ["drpStatus"] = "1" }), false);
        var inactive = await Raise(site, page, "drpStatus", new() { ["drpStatus"] = "0" });
        Assert.True(Listed(inactive, other) && !Listed(inactive, m));

        // Each criterion value is paired with the list it reveals and chosen by a fresh postback
        // on the unfiltered page. other has a different referrer, state and city and no product,
        // so it must drop out each time.
        foreach (var (criteria, list, value) in new[] { ("2", "drpRefBy", referrer.Id.ToString()), ("6", "drpState", "2"),
                     ("5", "drpCity", "3"), ("7", "uxCourse", product.ToString()) })
        {
            var view = await Raise(site, page, "uxcriteria", new() { ["uxcriteria"] = criteria });
            await Check(await Raise(site, view, list, new() { [list] = value }), false);
        }
        // Text criteria are searched with uSearch. The pincode is random rather than the default
        // that other was given.
        foreach (var (criteria, text) in new[] { ("1", m.UserId), ("3", m.Phone), ("4", pin), ("8", m.Email), ("9", m.FirstName) })
        {
            var view = await Raise(site, page, "uxcriteria", new() { ["uxcriteria"] = criteria });
            await Check(await site.PostBack(view, new() { ["uxSerachCriteriatxt"] = text }, "uSearch"), false);
        }
    }

    [Fact]
    public async Task StatusSwitchFlipsTheMembersActiveFlag()
    {
        var m = NewMember();
        var site = await Admin();
        var page = await site.Get("/User/UsersDetails");
        // An active member's switch is rendered with checked right after its handler.
        Assert.Matches($"onchange='ChangeStatus\\({m.Id}\\)' checked", page.Html);
        Assert.Contains("'/api/UserDetails/' + id", page.Html);

        // A PUT with no body toggles IsActive: 1 to 0 here, then back to 1 below.
        var answer = await site.Http.PutAsync($"/api/UserDetails/{m.Id}", null);
        Assert.Equal("User Account's status updated successfully.", (await Json(answer)).GetProperty("message").GetString());
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT IsActive FROM tbl_UserAccount WHERE UserAccountId = @i", ("@i", m.Id))));
        // The inactive switch closes its tag after a space, with no checked.
        Assert.Matches($"onchange='ChangeStatus\\({m.Id}\\)' >", (await site.Get("/User/UsersDetails")).Html);
        await site.Http.PutAsync($"/api/UserDetails/{m.Id}", null);
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT IsActive FROM tbl_UserAccount WHERE UserAccountId = @i", ("@i", m.Id))));
    }

    [Fact]
    public async Task DownloadExportsTheFilteredListAsExcel()
    {
        var m = NewMember();
        var site = await Admin();
        // By email, and by phone number as the list shows it.
        foreach (var (criterion, text) in new[] { ("8", m.Email), ("3", m.Phone) })
        {
            var view = await Raise(site, await site.Get("/User/UsersDetails"), "uxcriteria", new() { ["uxcriteria"] = criterion });
            // DOWNLOAD as the event target answers with the filtered list as a file rather than a
            // page, so FileName and Bytes carry the result.
            var file = await site.PostBack(view, new() { ["uxSerachCriteriatxt"] = text }, eventTarget: "DOWNLOAD");

            Assert.StartsWith("Registered User Details Report", file.FileName);
            using var zip = new ZipArchive(new MemoryStream(file.Bytes));
            // An .xlsx file is a zip whose cell text sits in xl/sharedStrings.xml, so the checks
            // read that entry.
            string strings = new StreamReader(zip.GetEntry("xl/sharedStrings.xml").Open()).ReadToEnd();
            Assert.Contains(m.Email, strings);
            // The seed member's address is absent, so the export holds the filtered rows, not the
            // whole list.
            Assert.DoesNotContain("member@rennelin.local", strings);
        }
    }

    [Fact]
    public async Task NonAdminIsSentToTheDashboard()
    {
        var m = NewMember();
        var site = await Site.SignedIn(m.Email, "Member@123");
        // A second client on the member's cookies, with redirects off so the Location header of
        // each redirect can be read.
        var http = new HttpClient(new HttpClientHandler { CookieContainer = site.Cookies, AllowAutoRedirect = false });
        foreach (var page in new[] { "/User/UsersDetails", "/User/UserSearch" })
            Assert.Equal("/User/Dashboard", (await http.GetAsync(Site.BaseUrl + page)).Headers.Location?.OriginalString);

        // A search posted back to the page is turned away too.
        var form = await (await Admin()).Get("/User/UserSearch");
        var fields = form.FormFields();
        fields[form.NameOf("uxSearchtxt")] = m.Email;
        fields["__EVENTTARGET"] = Target(form, "btnSearch");
        var post = await http.PostAsync(Site.BaseUrl + "/User/UserSearch", new FormUrlEncodedContent(fields));
        Assert.Equal("/User/Dashboard", post.Headers.Location?.OriginalString);
    }

    [Fact]
    public async Task AdminFindsAndUpdatesAMember()
    {
        var m = NewMember(state: 2, city: 4);
        var site = await Admin();
        var page = await site.Get("/User/UserSearch");
        page = await Raise(site, page, "btnSearch", new() { ["uxSearchtxt"] = m.Email });
        Assert.Equal(m.FirstName, FieldValue(page, "txtFirstName"));
        // The edit form shows the stored password as plain text in its field.
        Assert.Equal("Member@123", FieldValue(page, "txtPassword"));
        Assert.Equal("RL1001", FieldValue(page, "txtRefBy"));
        Assert.Equal("4", FieldValue(page, "uxCity"));

        // Both posts below start from the same loaded page, so the refused short password leaves
        // no state in the second one. "ab c" has 4 characters.
        var shortPassword = await site.PostBack(page, new() { ["txtPassword"] = "ab c" }, "btnSubmit");
        Assert.Equal("Password should be at least 6 characters long.", shortPassword.TextOf("txtPasswordlbl"));

        var done = await site.PostBack(page, new() { ["txtFirstName"] = "Renamed", ["txtPincode"] = "560001" }, "btnSubmit");
        Assert.Contains("showMessage('success', 'User Details Updated Successfully.')", done.Html);
        Assert.Equal("Renamed", Db.Scalar("SELECT FirstName FROM tbl_UserAccount WHERE UserAccountId = @i", ("@i", m.Id)));
        Assert.Equal("560001", Db.Scalar("SELECT Pincode FROM tbl_UserAccount WHERE UserAccountId = @i", ("@i", m.Id)));
    }

    [Fact]
    public async Task AdminAddsAMemberWhoCanSignIn()
    {
        var referrer = NewMember();
        int product = NewProduct();
        string tag = Guid.NewGuid().ToString("N")[..8], email = tag + "@added.test";
        var site = await Admin();
        var page = await site.Get("/User/UserSearch");
        // Switching mode to uxUserAdd through its postback turns the page into the add form.
        page = await Raise(site, page, "uxUserAdd", new() { ["mode"] = "uxUserAdd" });
        // The state is raised before the city is posted, so the page is rebuilt with state 2
        // first.
        page = await Raise(site, page, "uxstate", new() { ["uxstate"] = "2" });
        // The bad referral is raised on a copy of the page, and the valid one is then raised from
        // the page before it.
        var bad = await Raise(site, page, "txtRefBy", new() { ["txtRefBy"] = "NO" + tag });
        Assert.Contains("showMessage('error', 'Oops! Invalid referral ID. Please ensure it is entered correctly.')", bad.Html);
        page = await Raise(site, page, "txtRefBy", new() { ["txtRefBy"] = referrer.UserId });
        // The label shows the referrer's full name: the inserted first name and the last name
        // Tester.
        Assert.Equal(referrer.FirstName + " Tester", page.TextOf("txtRefBylbl"));

        var fields = new Dictionary<string, string> { ["txtFirstName"] = "New" + tag, ["txtLastName"] = "Member", ["txtEmail"] = email,
            ["txtPhone"] = "7" + Random.Shared.NextInt64(100000000, 999999999), ["uxCity"] = "3", ["txtPincode"] = "560002",
            ["uxCourse"] = product.ToString(), ["txtPassword"] = "Secret@1" };
        var done = await site.PostBack(page, fields, "btnSubmit");
        Assert.Contains("showMessage('success', 'User Added Successfully.')", done.Html);
        // RefBy and ProductId come back joined as one string. For example, referrer 57 and product
        // 12 give "57/12".
        Assert.Equal($"{referrer.Id}/{product}", Db.Scalar("SELECT CONCAT(RefBy, '/', ProductId) FROM tbl_UserAccount WHERE Email = @e", ("@e", email)));
        await Site.SignedIn(email, "Secret@1");

        // The same fields posted again from the pre-submit page clash with the account just added.
        var again = await site.PostBack(page, fields, "btnSubmit");
        Assert.Contains("showMessage('error', 'This email or phone number is already registered.", again.Html);
    }

    [Fact]
    public async Task MemberSeesProfileChangesImageAndPassword()
    {
        var m = NewMember();
        var site = await Site.SignedIn(m.Email, "Member@123");
        var page = await site.Get("/User/UserAccount");
        Assert.Contains($"var userAccountId = {m.Id};", page.Html);

        var profile = await Json(await site.Http.GetAsync($"/api/UserDetails/{m.Id}"));
        Assert.Equal(m.UserId, profile.GetProperty("UserId").GetString());
        Assert.Equal(m.Email, profile.GetProperty("Email").GetString());

        string first = await Upload(site, m.Id, new byte[] { 1, 2, 3 });
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(first));
        // Each upload replaces the stored image, and the first file is gone once the second is
        // saved.
        string second = await Upload(site, m.Id, new byte[] { 4, 5 });
        Assert.False(File.Exists(first));
        Assert.Equal(new byte[] { 4, 5 }, File.ReadAllBytes(second));
        File.Delete(second);

        var wrong = await site.Http.PutAsJsonAsync("/api/ResetPassword",
            new { CurrentPassword = "Wrong@123", Password = "Changed@1", UserAccountid = m.Id.ToString() });
        // A wrong current password is answered with 400 and leaves the password unchanged, so the
        // right one works next.
        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
        Assert.Equal("Current password is incorrect.", (await Json(wrong)).GetProperty("Message").GetString());
        var right = await site.Http.PutAsJsonAsync("/api/ResetPassword",
            new { CurrentPassword = "Member@123", Password = "Changed@1", UserAccountid = m.Id.ToString() });
        Assert.Equal("Password Changed Succesfully", (await Json(right)).GetProperty("message").GetString());
        await Site.SignedIn(m.Email, "Changed@1");
    }

    [Fact]
    public async Task ImageForAnUnknownMemberIsRefused()
    {
        // Id 0 matches no UserAccountId, so the image is refused with 400.
        var answer = await new Site().Http.PostAsJsonAsync("/api/UserDetails", new { Id = 0, Base64ProfileImg = "AQID" });
        Assert.Equal(HttpStatusCode.BadRequest, answer.StatusCode);
        Assert.Equal("Something went wrong, please try again.", (await Json(answer)).GetProperty("message").GetString());
    }

    [Fact]
    public async Task NotificationIsMarkedReadThenRemoved()
    {
        var m = NewMember();
        int id = Convert.ToInt32(Db.Scalar(@"INSERT INTO tbl_Notification (UserAccountId, Message) VALUES (@u, 'Hello');
            SELECT LAST_INSERT_ID();", ("@u", m.Id)));
        var http = new Site().Http;

        var seen = await http.PutAsync($"/api/Notification/{id}", null);
        Assert.Equal("Notification mark as read.", (await Json(seen)).GetProperty("message").GetString());
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT IsSeen FROM tbl_Notification WHERE NotificationId = @i", ("@i", id))));

        var removed = await http.DeleteAsync($"/api/Notification/{id}");
        Assert.Equal("Notification deleted successfully.", (await Json(removed)).GetProperty("message").GetString());
        Assert.Null(Db.Scalar("SELECT NotificationId FROM tbl_Notification WHERE NotificationId = @i", ("@i", id)));
    }

    private static async Task<string> Upload(Site site, int id, byte[] image)
    {
        var answer = await site.Http.PostAsJsonAsync("/api/UserDetails", new { Id = id, Base64ProfileImg = Convert.ToBase64String(image) });
        Assert.Equal("User profile image updated successfully.", (await Json(answer)).GetProperty("message").GetString());
        // ProfileImg holds an app-relative path. After the leading ~ and / are trimmed, ~/a/b.png
        // becomes Top/src/RenneLin/a/b.png.
        string path = (string)Db.Scalar("SELECT ProfileImg FROM tbl_UserAccount WHERE UserAccountId = @i", ("@i", id));
        return Path.Combine(Site.Top(), "src", "RenneLin", path.TrimStart('~', '/'));
    }

    /// <summary>
    /// Parses the body whatever the status code, so error answers can be read too.
    /// </summary>
    private static async Task<JsonElement> Json(HttpResponseMessage answer) =>
        JsonDocument.Parse(await answer.Content.ReadAsStringAsync()).RootElement;
}
