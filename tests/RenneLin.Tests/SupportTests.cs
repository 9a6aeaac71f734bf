/*
 * Tests the support-ticket pages, the admin site-content page, testimonial and course-image
 * uploads, and a few plain API actions against the running site. Each test seeds its own rows
 * through Db with a random tag and signs in as a member or admin through Site. It then drives
 * pages by postbacks or calls APIs on the signed-in client. Assertions check both the rendered
 * HTML and the rows written, so page and database must agree.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace RenneLin.Tests;

public class SupportTests
{
    /// <summary>
    /// Base64 image body sent by the testimonial and upload tests. The upload test compares the
    /// served file with its decoded bytes.
    /// </summary>
    private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

    /// <summary>
    /// Eight hex characters from a new GUID keep the names, ids and emails of separate tests and
    /// runs apart.
    /// </summary>
    private static string Tag() => Guid.NewGuid().ToString("N")[..8];

    // A member of the test's own (password Member@123, copied from the seed member).
    private static (string UserId, string Email, string Name) NewMember()
    {
        string tag = Tag(), userId = "ST" + tag, email = tag + "@support.test";
        // INSERT … SELECT takes the Password column from the row with UserAccountId 2, and without
        // that row nothing is inserted and the later sign-in fails. The last name is the tag, so
        // the returned name is first name, a space, then the tag.
        Db.Run("INSERT INTO tbl_UserAccount (UserId, FirstName, LastName, Email, PhoneNo, Password, RefBy, Role) " +
               "SELECT @u, 'Sam', @t, @e, '8000000000', Password, 1, 'USER' FROM tbl_UserAccount WHERE UserAccountId = 2",
            ("@u", userId), ("@t", tag), ("@e", email));
        return (userId, email, "Sam " + tag);
    }

    /// <summary>
    /// A null raised time binds as NULL, so IFNULL stamps the ticket with the database's current
    /// time.
    /// </summary>
    private static void AddTicket(string userId, string issue, string raised = null) =>
        Db.Run("INSERT INTO tbl_SupportTicket (FullName, UserID, Email, PhoneNo, Issue, RaisedDate) " +
               "VALUES ('Sam', @u, 'sam@support.test', '8000000000', @i, IFNULL(@d, NOW()))", ("@u", userId), ("@i", issue), ("@d", raised));

    // The name of the button with this id in the grid row that shows the text.
    private static string RowButton(Page page, string rowText, string id)
    {
        // First throws when no row contains the text. A row without the button yields an empty
        // name.
        var row = Regex.Matches(page.Html, "<tr\\b.*?</tr>", RegexOptions.Singleline).First(r => r.Value.Contains(rowText));
        return Regex.Match(row.Value, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
    }

    [Fact]
    public async Task MemberLooksUpOwnIdRaisesATicketAndSeesItListed()
    {
        var (userId, email, name) = NewMember();
        string tag = Tag(), course = "Combo " + tag;
        Db.Run("INSERT INTO tbl_Products (ProductName, Price, IsComboCourse) VALUES (@n, 900, 1)", ("@n", course));
        // The new course's id is read back by its unique name so the ticket form can select it.
        var courseId = Db.Scalar("SELECT ProductID FROM tbl_Products WHERE ProductName = @n", ("@n", course)).ToString();
        var site = await Site.SignedIn(email, "Member@123");

        var page = await site.Get("/User/SupportUser");
        // Setting __EVENTTARGET to the field's own name replays the change postback that looks the
        // ID up. TextOf then reads the name shown for it.
        page = await site.PostBack(page, new() { ["uxUserID"] = userId }, eventTarget: page.NameOf("uxUserID"));
        Assert.Equal(name, page.TextOf("userid"));

        // Posted from the page that already holds the looked-up ID, so that state goes back with
        // the form.
        page = await site.PostBack(page, new()
        {
            ["uxFullName"] = name, ["txtEmail"] = email, ["txtPhone"] = "8000000000",
            ["uxCourse"] = courseId, ["txtIssue"] = "Video will not play " + tag,
        }, "btnSubmit");

        Assert.Contains("showMessage('success', 'Your ticket has been raised.", page.Html);
        Assert.Equal("PENDING", Db.Scalar("SELECT Status FROM tbl_SupportTicket WHERE UserID = @u AND CourseId = @c", ("@u", userId), ("@c", courseId)));
        // The issue cell must come before its PENDING status cell in the listing.
        Assert.Matches("<td>Video will not play " + tag + "</td>[\\s\\S]*?<td>PENDING</td>", page.Html);
        Assert.Contains(course, page.Html);
        Assert.Equal("", page.ValueOf(page.NameOf("uxUserID")));
    }

    [Fact]
    public async Task UnknownUserIdShowsItsErrorAndEmptiesTheField()
    {
        var site = await Site.SignedIn("member@rennelin.local", "Member@123");
        var page = await site.Get("/User/SupportUser");

        // The ID is built from NO and a fresh tag so that no member should have it.
        page = await site.PostBack(page, new() { ["uxUserID"] = "NO" + Tag() }, eventTarget: page.NameOf("uxUserID"));

        Assert.Contains("showMessage('error', 'Oops! Invalid referral ID. Please ensure it is entered correctly.')", page.Html);
        Assert.Equal("", page.ValueOf(page.NameOf("uxUserID")));
        Assert.Null(page.TextOf("userid"));
    }

    [Fact]
    public async Task MemberTicketListPagesByTen()
    {
        var (userId, email, _) = NewMember();
        // Twelve tickets for a fresh member. Ten fit on the first page, with Issue 12 shown there
        // and Issue 02 and 01 left for page 2.
        for (int i = 1; i <= 12; i++)
            AddTicket(userId, $"Issue {i:00}");
        var site = await Site.SignedIn(email, "Member@123");

        var page = await site.Get("/User/SupportUser");
        Assert.Contains("<td>Issue 12</td>", page.Html);
        Assert.DoesNotContain("<td>Issue 02</td>", page.Html);

        // The pager link may write its quotes raw or as &#39;. Group 1 is the grid's unique name,
        // taken from the Page$2 link.
        string grid = Regex.Match(page.Html, @"__doPostBack\((?:'|&#39;)([^'&]+)(?:'|&#39;),(?:'|&#39;)Page\$2").Groups[1].Value;
        page = await site.PostBack(page, eventTarget: grid, eventArgument: "Page$2");

        Assert.Contains("<td>Issue 02</td>", page.Html);
        Assert.Contains("<td>Issue 01</td>", page.Html);
        Assert.DoesNotContain("<td>Issue 12</td>", page.Html);
    }

    [Fact]
    public async Task AdminListsTicketsByDatesAndCriteriaAndMarksThemSolvedOrNot()
    {
        string userId = "SA" + Tag();
        AddTicket(userId, "Old issue " + userId, "2020-01-15 10:00:00");
        AddTicket(userId, "Login fails " + userId);
        AddTicket(userId, "Payment stuck " + userId);
        // This ticket's issue text contains the user id but its UserID differs, so it shows
        // whether the search matches the user column rather than the text.
        AddTicket("OTHER" + Tag(), "Someone else " + userId);
        var site = await Site.SignedIn("admin@rennelin.local", "Admin@123");

        var page = await site.Get("/User/SupportAdmin");
        page = await site.PostBack(page, new() { ["uxcriteria"] = "1" }, eventTarget: page.NameOf("uxcriteria"));
        // Criterion 1 is chosen through its change postback before the search text is posted with
        // uSearch. The ticket with the old fixed timestamp stays out under the page's starting
        // date range.
        page = await site.PostBack(page, new() { ["uxSerachCriteriatxt"] = userId }, "uSearch");
        Assert.Contains("Login fails " + userId, page.Html);
        Assert.Contains("Payment stuck " + userId, page.Html);
        Assert.DoesNotContain("Someone else " + userId, page.Html);
        Assert.DoesNotContain("Old issue " + userId, page.Html);

        // Moving FromDate back through its change postback widens the range enough to bring the
        // old ticket in.
        page = await site.PostBack(page, new() { ["FromDate"] = "2020-01-01" }, eventTarget: page.NameOf("FromDate"));
        Assert.Contains("Old issue " + userId, page.Html);

        // RowButton returns the full control name, which NameOf passes through unchanged, so the
        // post names that row's approve button.
        page = await site.PostBack(page, button: RowButton(page, "Login fails", "btnApprove"));
        Assert.Contains("showMessage('success', 'Ticket Resolved successfully !')", page.Html);
        Assert.Equal("SOLVED", Db.Scalar("SELECT Status FROM tbl_SupportTicket WHERE Issue = @i", ("@i", "Login fails " + userId)));
        // Either order of the name and disabled attributes matches within that row's markup.
        Assert.Matches("<input[^>]*name=\"[^\"]*\\$btnApprove\"[^>]*disabled|<input[^>]*disabled[^>]*name=\"[^\"]*\\$btnApprove\"",
            Regex.Matches(page.Html, "<tr\\b.*?</tr>", RegexOptions.Singleline).First(r => r.Value.Contains("Login fails")).Value);

        // Reject does not change the ticket yet. It opens the remark modal and puts the ticket id
        // into uxhidden, which the next postback sends back.
        page = await site.PostBack(page, button: RowButton(page, "Payment stuck", "btnReject"));
        Assert.Contains("openModal();", page.Html);
        var ticketId = Db.Scalar("SELECT TicketId FROM tbl_SupportTicket WHERE Issue = @i", ("@i", "Payment stuck " + userId)).ToString();
        Assert.Equal(ticketId, page.ValueOf(page.NameOf("uxhidden")));

        // REJECT as the event target completes the rejection with the remark, for the ticket whose
        // id uxhidden carried over from the previous page.
        page = await site.PostBack(page, new() { ["Remark"] = "Refund pending at bank" }, eventTarget: "REJECT");
        Assert.Contains("showMessage('success', 'Ticket  rejected successfully !')", page.Html);
        Assert.Equal("NOTSOLVED", Db.Scalar("SELECT Status FROM tbl_SupportTicket WHERE TicketId = @t", ("@t", ticketId)));
        Assert.Equal("Refund pending at bank", Db.Scalar("SELECT Remark FROM tbl_SupportTicket WHERE TicketId = @t", ("@t", ticketId)));
        Assert.Contains("Refund pending at bank", page.Html);
    }

    [Fact]
    public async Task SiteContentIsForAdminsOnly()
    {
        var admin = await Site.SignedIn("admin@rennelin.local", "Admin@123");
        var page = await admin.Get("/User/SiteContent");
        // NameOf returns the id unchanged when no field's name ends in it, so a different result
        // shows each contact field is on the page.
        foreach (var id in new[] { "PhoneNo", "WhatsappNo", "Email", "FacebookURL", "InstagramURL", "YoutubeURL", "Address" })
            Assert.NotEqual(id, page.NameOf(id));
        Assert.Contains("fetch(api", page.Html);

        var member = await Site.SignedIn("member@rennelin.local", "Member@123");
        Assert.Contains("/User/Dashboard", (await member.Get("/User/SiteContent")).Url);
    }

    [Fact]
    public async Task TestimonialCardsAreAddedChangedAndDeletedWithTheirImages()
    {
        var http = (await Site.SignedIn("admin@rennelin.local", "Admin@123")).Http;
        string name = "Asha " + Tag();
        // Cast to nullable so FirstOrDefault gives null when no card has the name. The default of
        // the JsonElement struct is not null.
        async Task<JsonElement?> Card() =>
            (await http.GetFromJsonAsync<JsonElement[]>("/api/Site_Testimonials")).Cast<JsonElement?>()
                .FirstOrDefault(c => c.Value.GetProperty("CustomerName").GetString() == name);

        // Only an admin adds, changes or deletes a card.
        var member = (await Site.SignedIn("member@rennelin.local", "Member@123")).Http;
        // A client with no session is refused, and the check after it shows that no card was
        // stored.
        var refused = await new Site().Http.PostAsJsonAsync("/api/Site_Testimonials", new { CustomerName = name, SequenceNo = 3, Base64Card = Png });
        Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
        Assert.Null(await Card());

        var added = await http.PostAsJsonAsync("/api/Site_Testimonials", new { CustomerName = name, YoutubeURL = "https://youtu.be/a", SequenceNo = 3, Base64Card = Png });
        Assert.Equal("Testimonial card added successfully !", (await added.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("message").GetString());
        var card = (await Card()).Value;
        string id = card.GetProperty("TestimonialCardId").GetString(), firstPath = card.GetProperty("CardPath").GetString();
        Assert.StartsWith("/_ServerImages/Testimonial/", firstPath);
        // TestimonialCardId and SequenceNo come back as JSON strings, hence GetString and the "3"
        // comparison.
        Assert.Equal("3", card.GetProperty("SequenceNo").GetString());
        Assert.Equal(HttpStatusCode.OK, (await http.GetAsync(firstPath)).StatusCode);
        // The member session is refused both changing and deleting the card, and the CardPath
        // checked next is unchanged.
        Assert.Equal(HttpStatusCode.Unauthorized, (await member.PutAsJsonAsync("/api/Site_Testimonials", new { Id = int.Parse(id), CustomerName = "x", Base64Card = Png })).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await member.DeleteAsync("/api/Site_Testimonials/" + id)).StatusCode);
        Assert.Equal(firstPath, (await Card()).Value.GetProperty("CardPath").GetString());

        // A PUT with a new image stores it under a new path and removes the old file, which then
        // answers 404.
        var changed = await http.PutAsJsonAsync("/api/Site_Testimonials", new { Id = int.Parse(id), CustomerName = name, YoutubeURL = "https://youtu.be/b", SequenceNo = 4, Base64Card = Png });
        Assert.Equal(HttpStatusCode.OK, changed.StatusCode);
        card = (await Card()).Value;
        string secondPath = card.GetProperty("CardPath").GetString();
        Assert.Equal("https://youtu.be/b", card.GetProperty("YoutubeURL").GetString());
        Assert.NotEqual(firstPath, secondPath);
        Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync(firstPath)).StatusCode);

        Assert.Equal(HttpStatusCode.OK, (await http.DeleteAsync("/api/Site_Testimonials/" + id)).StatusCode);
        Assert.Null(await Card());
        Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync(secondPath)).StatusCode);
    }

    [Fact]
    public async Task CourseImageIsUploadedAndAWrongFileTypeRefused()
    {
        var http = (await Site.SignedIn("admin@rennelin.local", "Admin@123")).Http;
        string fileName = "course-" + Tag() + ".png";
        async Task<JsonElement> Upload(string file) {
            // Multipart body: the image bytes as part "file" under the given file name, plus
            // CourseName, whose value names the saved file.
            var form = new MultipartFormDataContent { { new ByteArrayContent(Convert.FromBase64String(Png)), "file", file }, { new StringContent(fileName), "CourseName" } };
            return await (await http.PostAsync("/UploadImage.ashx", form)).Content.ReadFromJsonAsync<JsonElement>();
        }

        // Only the uploaded file name differs from the accepted call below, so the .txt name alone
        // causes the refusal.
        var wrong = await Upload("notes.txt");
        Assert.Equal("error", wrong.GetProperty("status").GetString());
        Assert.Equal("Invalid file type.", wrong.GetProperty("message").GetString());

        var saved = await Upload("card.png");
        Assert.Equal("success", saved.GetProperty("status").GetString());
        var image = await http.GetAsync("/Static/Site/Images/Courses/" + fileName);
        Assert.Equal(Convert.FromBase64String(Png), await image.Content.ReadAsByteArrayAsync());
        // The saved file is removed from the source tree under Top so runs leave no image behind.
        File.Delete(Path.Combine(Site.Top(), "src", "RenneLin", "Static", "Site", "Images", "Courses", fileName));
    }

    [Fact]
    public async Task MonthEndActivityOpens()
    {
        var page = await (await Site.SignedIn("admin@rennelin.local", "Admin@123")).Get("/User/MonthEndActivity");
        Assert.Equal(HttpStatusCode.OK, page.Status);
        Assert.Contains("<h2>Month end activity</h2>", page.Html);
    }

    [Fact]
    public async Task TemplateActionsOfLoginAndVoucherDetailsAnswerAsWritten()
    {
        // A client with no session. Each API answers its fixed values for list, create, change and
        // delete.
        var http = new Site().Http;
        foreach (var api in new[] { "/api/Login", "/api/VoucherDetails" })
        {
            Assert.Equal(new[] { "value1", "value2" }, await http.GetFromJsonAsync<string[]>(api));
            Assert.Equal(HttpStatusCode.NoContent, (await http.PostAsJsonAsync(api, "x")).StatusCode);
            Assert.Equal(HttpStatusCode.NoContent, (await http.PutAsJsonAsync(api + "/5", "x")).StatusCode);
            Assert.Equal(HttpStatusCode.NoContent, (await http.DeleteAsync(api + "/5")).StatusCode);
        }
        Assert.Equal("value", await http.GetFromJsonAsync<string>("/api/Login/5"));
    }
}
