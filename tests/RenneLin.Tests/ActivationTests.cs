/*
 * End-to-end tests of account activation and order approval. Each test inserts its own member rows
 * with SQL, drives the web forms through signed-in Site sessions, then checks the rendered HTML,
 * database rows and delivered mail. A random tag per member keeps UserId, email and UTR values
 * from colliding between tests and runs. RequestActivation and AdminListFor replay postbacks in
 * the order the pages need them: the plan button before the UTR submit, and the criterion change
 * before the search. MailTo polls the mail sink's new folder, and Attachment pulls a base64 part
 * back out of a raw message.
 */
using System.Net.Http.Json;
using System.Text.RegularExpressions;

namespace RenneLin.Tests;

public class ActivationTests
{
    /// <summary>
    /// Password is what the tests type at sign-in, while Encrypted is what NewMember writes into
    /// the Password column, so the two must stay a matching pair or every sign-in of a new member
    /// fails.
    /// </summary>
    private const string Password = "Member@123", Encrypted = "im10fGZ3n5f7ZQTLdWbMDC==";

    // A new member (password Member@123) under refBy; returns its UserAccountId and email.
    private static (int Id, string Email) NewMember(int? refBy = 2)
    {
        // Ten hex characters of a fresh GUID make both the UserId (prefixed with T) and the email
        // local part unique for each call.
        string tag = Guid.NewGuid().ToString("N")[..10];
        // PhoneNo is a random ten-digit number in [7000000000, 7999999999), and refBy defaults to
        // 2. StateId, CityId and Pincode are fixed.
        Db.Run("INSERT INTO tbl_UserAccount (UserId, FirstName, LastName, Email, PhoneNo, Password, RefBy, StateId, CityId, Pincode) " +
               "VALUES (@u, 'Test', @u, @e, @p, @pw, @r, 1, 2, '411001')",
            ("@u", "T" + tag), ("@e", tag + "@test.local"), ("@p", Random.Shared.NextInt64(7000000000, 7999999999).ToString()), ("@pw", Encrypted), ("@r", refBy));
        // The new row's id is read back by the unique UserId, and the email is rebuilt from the
        // same tag.
        return (Convert.ToInt32(Db.Scalar("SELECT UserAccountId FROM tbl_UserAccount WHERE UserId = @u", ("@u", "T" + tag))), tag + "@test.local");
    }

    /// <summary>
    /// A null scalar becomes 0m. COUNT queries also go through here, so a count compares as a
    /// decimal.
    /// </summary>
    private static decimal Sum(string sql, params (string, object)[] args) => Convert.ToDecimal(Db.Scalar(sql, args) ?? 0m);

    // The member picks a plan and sends the request with a UTR number.
    private static async Task<Page> RequestActivation(Site member, string plan, string utr)
    {
        // The first postback presses the plan button (ProPlan or BasicPlan). Its response carries
        // the UTR form, so the second postback must build on that returned page.
        var page = await member.PostBack(await member.Get("/User/AccountActivation"), button: plan);
        return await member.PostBack(page, new() { ["UTRNumber"] = utr }, "Activate");
    }

    // The admin's list narrowed to one member by the Email criterion.
    private static async Task<Page> AdminListFor(Site admin, string email)
    {
        var page = await admin.Get("/User/AccountActivationRequest");
        // Changing the uxcriteria drop-down is its own postback, targeted at that control, so that
        // the search box posted next filters by Email.
        page = await admin.PostBack(page, new() { ["uxcriteria"] = "Email" }, eventTarget: page.NameOf("uxcriteria"));
        // uxSerachCriteria and uSearch are the page's control names as they stand.
        return await admin.PostBack(page, new() { ["uxSerachCriteria"] = email }, "uSearch");
    }

    // The message the mail sink kept for this address, waited for a few seconds.
    private static async Task<string> MailTo(string email, string subject)
    {
        // The folder is scanned up to 40 times with 250 ms between passes, about ten seconds in
        // all. The delay runs in the loop's step, after each full pass.
        for (int i = 0; i < 40; i++, await Task.Delay(250))
            foreach (var file in Directory.GetFiles(Path.Combine(Site.MailFolder, "new")))
            {
                string text = File.ReadAllText(file);
                // A file matches when it contains both the address and the subject text. The first
                // match found is returned.
                if (text.Contains(email) && text.Contains(subject)) return text;
            }
        // Raised only after every pass found nothing, failing the test with the subject and
        // address.
        throw new Xunit.Sdk.XunitException($"No mail '{subject}' to {email}");
    }

    private static byte[] Attachment(string mail, string name)
    {
        // The pattern finds the header line naming the file, skips any further header lines up to
        // the blank line, then captures the base64 body that follows, line breaks included.
        var m = Regex.Match(mail, "name=\"?" + Regex.Escape(name) + "\"?[^\\n]*\\r?\\n(?:[^\\r\\n]+\\r?\\n)*\\r?\\n([A-Za-z0-9+/=\\r\\n]+)");
        Assert.True(m.Success, "no attachment " + name);
        // Whitespace inside the captured block is stripped before decoding.
        return Convert.FromBase64String(Regex.Replace(m.Groups[1].Value, "\\s", ""));
    }

    [Fact]
    public async Task MemberRequestsActivationAndSeesItsStatus()
    {
        var (id, email) = NewMember();
        var member = await Site.SignedIn(email, Password);

        // Deriving the UTR from the member id keeps it unique across runs.
        var page = await RequestActivation(member, "ProPlan", "UTR" + id);

        Assert.Contains("alert('Account Activation Request Send Successfully!')", page.Html);
        Assert.Equal("PENDING", (await member.Get("/User/AccountActivation")).TextOf("Status"));
        // Choosing ProPlan stores CourseId 2 in the pre-approval row, together with the UTR sent.
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT CourseId FROM tbl_UserAccountPreApprove WHERE UserAccountId = @i AND UTRNumber = @t", ("@i", id), ("@t", "UTR" + id))));
        // A second request while one is pending is refused.
        page = await RequestActivation(member, "BasicPlan", "UTRX" + id);
        // The refusal comes even with a different plan and UTR, so the check depends on the
        // member's existing request.
        Assert.Contains("alert('Your activation request is already pending or approved.", page.Html);
    }

    [Fact]
    public async Task MemberAsksForCourseUpgradeWithScreenshotAndThenSeesItsStatus()
    {
        var (id, email) = NewMember();
        // The member already holds course 1 (700) and product 9 (150). Course 1 therefore shows as
        // active, and the other courses can be upgraded to.
        Db.Run("INSERT INTO tbl_PurchasedCourses (UserAccountId, CourseId, Amount) VALUES (@i, 1, 700)", ("@i", id));
        Db.Run("INSERT INTO tbl_PurchasedCourses (UserAccountId, ProductID, Amount) VALUES (@i, 9, 150)", ("@i", id));
        var member = await Site.SignedIn(email, Password);
        // The Dashboard's cards list every course, held or not, each by its id.
        var dashboard = await member.Get("/User/Dashboard");
        Assert.Contains("href='/User/upgradePlan?id=1'>Basic Plan</a>", dashboard.Html);
        // No upgrade link may carry an empty quoted id.
        Assert.DoesNotContain("upgradePlan?id='", dashboard.Html);
        // The Pro Plan link is found by its text, and the page it leads to is loaded.
        var page = await member.Get(Regex.Match(dashboard.Html, "href='(/User/upgradePlan\\?id=\\d+)'>Pro Plan</a>").Groups[1].Value);
        Assert.Contains("value=\"Pro Plan\"", page.Html);
        // The upgrade page shows the plan's name and a price of 1200.00.
        Assert.Contains("value=\"1200.00\"", page.Html);

        // The form is rebuilt as multipart by hand so that a file can go with it. It carries all
        // of the page's fields, the UTR, and the submit button's name and value as a browser would
        // send them.
        var fields = page.FormFields();
        fields[page.NameOf("UTRNumber")] = "UP" + id;
        fields[page.NameOf("Activate")] = "Send request";
        var form = new MultipartFormDataContent();
        foreach (var f in fields) form.Add(new StringContent(f.Value), f.Key);
        // Seven bytes that begin with the PNG signature. The stored PaymentSS length is later
        // checked against these seven bytes.
        form.Add(new ByteArrayContent(new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 }), page.NameOf("PaymentSS"), "pay.png");
        // Posted to the form's own action URL, and the response is parsed as a page.
        page = await Page.From(await member.Http.PostAsync(page.FormAction(), form));

        Assert.Contains("showMessage('success', 'Plan upgradation request sent successfully", page.Html);
        Assert.Equal(7L, Convert.ToInt64(Db.Scalar("SELECT LENGTH(PaymentSS) FROM tbl_UserAccountPreApprove WHERE UserAccountId = @i AND CourseId = 2", ("@i", id))));
        page = await member.Get("/User/upgradePlan?id=2");
        // While the upgrade request is pending, the page shows Processing and offers no send
        // button.
        Assert.Equal("Processing", page.TextOf("Status"));
        Assert.DoesNotContain("Send request", page.Html);
        // A course already bought shows as active.
        page = await member.Get("/User/upgradePlan?id=1");
        // An owned course reads Activate, with the activated remark.
        Assert.Equal("Activate", page.TextOf("Status"));
        Assert.Equal("This course is activated.", page.TextOf("Remarks"));
    }

    [Fact]
    public async Task AdminApprovesActivationWhichCreditsLevelIncomeAndMailsTheInvoice()
    {
        // A chain of six members above the buyer: only the five levels of the rate table earn.
        int? up = null;
        var chain = new List<int>();
        // Each new member is referred by the one made before and is inserted at the front of the
        // list. chain[0] is the newest and becomes the buyer's direct referrer, while chain[5],
        // the first made, has no referrer.
        for (int i = 0; i < 6; i++) { up = NewMember(up).Id; chain.Insert(0, up.Value); }
        var (buyer, email) = NewMember(chain[0]);
        // The buyer asks for BasicPlan, with a UTR built from the buyer's id.
        Assert.Contains("Send Successfully", (await RequestActivation(await Site.SignedIn(email, Password), "BasicPlan", "AP" + buyer)).Html);
        var admin = await Site.SignedIn("admin@rennelin.local", "Admin@123");
        var list = await AdminListFor(admin, email);
        // The narrowed list must show this request's UTR before it is approved.
        Assert.Contains("AP" + buyer, list.Html);

        // Approve is pressed on the stored list page, which is reused later to post a second time.
        var page = await admin.PostBack(list, button: "btnApprove");

        Assert.Contains("showMessage('success', 'Account activation request approved successfully !')", page.Html);
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT IsAccountActivationProcessDone FROM tbl_UserAccount WHERE UserAccountId = @i", ("@i", buyer))));
        // Approving BasicPlan records CourseId 1 at 700 among the buyer's purchases.
        Assert.Equal(700m, Sum("SELECT SUM(Amount) FROM tbl_PurchasedCourses WHERE UserAccountId = @i AND CourseId = 1", ("@i", buyer)));
        // Expected income per level above the buyer is 10%, 5%, 3%, 2% and 1% of 700, which gives
        // 70, 35, 21, 14 and 7, and 0 at the sixth level.
        var rates = new[] { 70m, 35m, 21m, 14m, 7m, 0m };
        // chain[level] sits level+1 steps above the buyer and is matched against LevelNo level+1.
        for (int level = 0; level < 6; level++)
            Assert.Equal(rates[level], Sum("SELECT SUM(Amount) FROM tbl_Income WHERE UserAccountId = @u AND FromUserAccountId = @b AND IncomeType = 'LEVEL' AND LevelNo = @l",
                ("@u", chain[level]), ("@b", buyer), ("@l", level + 1)));
        // Waits for the buyer's welcome mail, which must carry the invoice.
        var mail = await MailTo(email, "Welcome to Bright Path Trust");
        // The decoded attachment must begin with the PDF header bytes.
        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(Attachment(mail, "Invoice.pdf"), 0, 4));
        Assert.Equal("APPROVED", (await (await Site.SignedIn(email, Password)).Get("/User/AccountActivation")).TextOf("Status"));

        // The same stale page approved again (a second admin's tab) is refused and credits nothing more.
        page = await admin.PostBack(list, button: "btnApprove");
        // Posting the same stale page again gets an error instead of a second approval.
        Assert.Contains("showMessage('error', 'This request is no longer pending.", page.Html);
        // 70+35+21+14+7 = 147 is the total credited by the first approval, left unchanged by the
        // second.
        Assert.Equal(147m, Sum("SELECT SUM(Amount) FROM tbl_Income WHERE FromUserAccountId = @b", ("@b", buyer)));
    }

    [Fact]
    public async Task AdminRejectsWithRemarkAndTheMemberMayAskAgain()
    {
        var (id, email) = NewMember();
        var member = await Site.SignedIn(email, Password);
        await RequestActivation(member, "BasicPlan", "RJ" + id);
        var admin = await Site.SignedIn("admin@rennelin.local", "Admin@123");

        // Reject is pressed on the list narrowed to this member.
        var page = await admin.PostBack(await AdminListFor(admin, email), button: "btnReject");
        // Reject first opens the remark modal, whose id ends in RemarkView and which has the
        // active class. The rejection happens only when Button1 is posted with the remark.
        Assert.Matches("id=\"\\w*RemarkView\" class=\"modal active\"", page.Html);
        page = await admin.PostBack(page, new() { ["Remark"] = "UTR not found" }, "Button1");

        Assert.Contains("showMessage('success', 'Account activation request rejected successfully !')", page.Html);
        // After rejection the account stays unactivated and no income row names this member as its
        // source.
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT IsAccountActivationProcessDone FROM tbl_UserAccount WHERE UserAccountId = @i", ("@i", id))));
        Assert.Equal(0m, Sum("SELECT COUNT(*) FROM tbl_Income WHERE FromUserAccountId = @i", ("@i", id)));
        // Waits for the not-approved mail to the member.
        await MailTo(email, "has not been approved");
        page = await member.Get("/User/AccountActivation");
        Assert.Equal("REJECTED", page.TextOf("Status"));
        // The admin's remark is shown to the member as the status message.
        Assert.Equal("UTR not found", page.TextOf("StatusMessage"));
        // After a rejection, a fresh request is accepted.
        Assert.Contains("Send Successfully", (await RequestActivation(member, "BasicPlan", "RJ2" + id)).Html);
    }

    [Fact]
    public async Task AdminExportsRequestsAndMembersCannotOpenAdminPages()
    {
        var (_, email) = NewMember();
        await RequestActivation(await Site.SignedIn(email, Password), "BasicPlan", "EX1");
        var admin = await Site.SignedIn("admin@rennelin.local", "Admin@123");

        // The Download button answers with a file instead of a page.
        var file = await admin.PostBack(await admin.Get("/User/AccountActivationRequest"), button: "Download");

        Assert.EndsWith(".xlsx", file.FileName);
        // An .xlsx file is a zip archive, so its first two bytes are PK.
        Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(file.Bytes, 0, 2));
        var member = await Site.SignedIn(email, Password);
        // A member who opens an admin page ends up on the dashboard.
        Assert.EndsWith("/User/Dashboard", (await member.Get("/User/AccountActivationRequest")).Url);
        Assert.EndsWith("/User/Dashboard", (await member.Get("/User/PendingOrder")).Url);
    }

    [Fact]
    public async Task AdminApprovesAPendingOrderThroughTheApiAndExportsTheList()
    {
        var (buyer, email) = NewMember();
        string utr = "ORD" + buyer;
        // The order is inserted directly. Its details row is 3 units of product 9 at 150, and the
        // order amount of 450 is checked after approval.
        Db.Run("INSERT INTO tbl_PreAppTransaction (UserAccountId, Amount, UTRNumber, Remarks) VALUES (@u, 450, @t, 'PRODUCT-PURCHASE')", ("@u", buyer), ("@t", utr));
        int order = Convert.ToInt32(Db.Scalar("SELECT PreAppTransactionId FROM tbl_PreAppTransaction WHERE UTRNumber = @t", ("@t", utr)));
        Db.Run("INSERT INTO tbl_PreAppTransactionDetails (PreAppTransactionId, ProductId, Quantity, Price) VALUES (@o, 9, 3, 150)", ("@o", order));
        // The angle brackets in the address check that the pending-order table HTML-encodes it.
        Db.Run("UPDATE tbl_UserAccount SET Address = 'Plot 5 <near temple>' WHERE UserAccountId = @u", ("@u", buyer));
        // Members ask for activation until a request's id reaches the order's: no request may carry the order's id.
        do { var (_, other) = NewMember(); await RequestActivation(await Site.SignedIn(other, Password), "BasicPlan", "OT" + order); }
        while (Convert.ToInt32(Db.Scalar("SELECT MAX(UserAccountPreApproveId) FROM tbl_UserAccountPreApprove")) < order);
        var admin = await Site.SignedIn("admin@rennelin.local", "Admin@123");

        // The pending-order page is kept and reused later for the export postback.
        var page = await admin.Get("/User/PendingOrder");
        Assert.Contains(utr, page.Html);
        Assert.Contains("<td class='nowrap'>Plot 5 &lt;near temple&gt;</td>", page.Html);
        Assert.Contains("function showOrderDetailsPopup(id)", page.Html);
        Assert.Contains("id=\"orderDetailsModal\"", page.Html);
        // The payment screenshot link uses the order's id.
        Assert.Contains($"href='/User/GetImage?source=PaymentImage&id={order}'", page.Html);
        // The page's approve button calls ProcessAccActivationRequest with the order id.
        Assert.Contains($"ProcessAccActivationRequest(\"APPROVED\", null, {order})", page.Html);

        // Approval is sent straight to the API as JSON, with Status APPROVED and a null Remark.
        var put = await admin.Http.PutAsJsonAsync($"/api/AccountActivation/{order}", new { Status = "APPROVED", Remark = (string)null });
        Assert.True(put.IsSuccessStatusCode);
        Assert.Equal("APPROVED", Db.Scalar("SELECT Status FROM tbl_PreAppTransaction WHERE PreAppTransactionId = @o", ("@o", order)));
        // The approved order adds 450 to the buyer's purchases of product 9.
        Assert.Equal(450m, Sum("SELECT SUM(Amount) FROM tbl_PurchasedCourses WHERE UserAccountId = @u AND ProductID = 9", ("@u", buyer)));
        var mail = await MailTo(email, "Welcome to Sunrise Learning Trust");
        // This welcome mail carries no invoice attachment.
        Assert.DoesNotContain("Invoice.pdf", mail);
        // A decided order stays as it is.
        await admin.Http.PutAsJsonAsync($"/api/AccountActivation/{order}", new { Status = "REJECTED", Remark = "late" });
        // A later REJECTED call leaves the status as APPROVED.
        Assert.Equal("APPROVED", Db.Scalar("SELECT Status FROM tbl_PreAppTransaction WHERE PreAppTransactionId = @o", ("@o", order)));

        // DOWNLOAD is posted as the event target on the pending-order page loaded earlier. The
        // export comes back with an Excel content type but an HTML body, so the UTR can be found
        // in its text.
        var file = await admin.PostBack(page, eventTarget: "DOWNLOAD");
        Assert.Equal("application/vnd.ms-excel", file.ContentType);
        Assert.Contains(utr, file.Html);
    }
}
