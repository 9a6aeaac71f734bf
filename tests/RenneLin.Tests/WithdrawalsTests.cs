/*
 * Exercises the withdrawal feature end to end, from the member's request page to the admin's list,
 * voucher, mail and export. Each test builds a fresh member straight in the database with one
 * income row and approved bank details, so the balance and the row to look for belong to that test
 * alone. Requests are made or settled through the pr_WithdrawPayment procedure or through page
 * postbacks. The results are then checked in the page HTML, the tbl_PaymentRequest row, the
 * voucher JSON, the mail folder or the downloaded workbook.
 */
using System.IO.Compression;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace RenneLin.Tests;

public class WithdrawalsTests
{
    /// <summary>
    /// Tag is the random eight-character suffix that every name, email, bank field and remark of
    /// this member is built from, so assertions can find this member's data among other tests'
    /// data.
    /// </summary>
    private record Member(int Id, string UserId, string Email, string Phone, string Tag);

    // A member of the test's own (password Member@123) with one income row, and bank details from KYC.
    private static Member NewMember(decimal income)
    {
        // Eight hex characters of a new Guid give each run its own UserId and email, so rows left
        // by earlier runs never collide with this member.
        string tag = Guid.NewGuid().ToString("N")[..8];
        // NextInt64 excludes its upper bound, so the phone is "7" followed by exactly nine digits,
        // ten in all.
        string phone = "7" + Random.Shared.NextInt64(100000000, 999999999);
        // The INSERT ... SELECT copies the Password column of account 2, so the new member signs
        // in with that account's password (Member@123, as SignIn assumes). RankId 2 is the rank
        // the voucher test expects to read back as "Silver".
        Db.Run(@"INSERT INTO tbl_UserAccount (UserId, FirstName, LastName, Email, PhoneNo, Password, RefBy, Role,
                 IsAccountActivationProcessDone, Address, RankId)
                 SELECT @u, 'Wd', @t, @e, @p, Password, 1, 'USER', 1, 'Pune', 2 FROM tbl_UserAccount WHERE UserAccountId = 2",
            ("@u", "W" + tag), ("@t", tag), ("@e", tag + "@withdrawals.test"), ("@p", phone));
        int id = Convert.ToInt32(Db.Scalar("SELECT UserAccountId FROM tbl_UserAccount WHERE UserId = @u", ("@u", "W" + tag)));
        // A single 1000 LEVEL income gives an opening balance of 1000 for the first request, as
        // MemberSendsAWithdrawalRequest asserts.
        Db.Run("INSERT INTO tbl_Income (UserAccountId, Amount, IncomeType) VALUES (@id, @a, 'LEVEL')", ("@id", id), ("@a", income));
        // The KYC row supplies the holder, bank, IFSC and account number that the admin list shows
        // and searches on.
        Db.Run(@"INSERT INTO tbl_KYCDetails (UserAccountId, AccountNumber, ENTERBANKNAME, ENTERBANKHOLDERNAME, IFSCCODE, Status)
                 VALUES (@id, @acc, @bank, @holder, @ifsc, 'APPROVED')",
            ("@id", id), ("@acc", "AC" + tag), ("@bank", "Bank " + tag), ("@holder", "Holder " + tag), ("@ifsc", "IF" + tag));
        return new Member(id, "W" + tag, tag + "@withdrawals.test", phone, tag);
    }

    // A request made through the procedure, as the member page makes it; returns its id.
    private static int Request(Member m, decimal amount, string status = "PENDING")
    {
        Db.Run("CALL pr_WithdrawPayment('MakeReq', @id, @a, 'test', NULL, NULL, NULL, NULL, NULL, NULL)", ("@id", m.Id), ("@a", amount));
        // The newest PaymentRequestId of this member is the request just made, because the member
        // is new and the tests run one at a time.
        int id = Convert.ToInt32(Db.Scalar("SELECT MAX(PaymentRequestId) FROM tbl_PaymentRequest WHERE UserAccountId = @id", ("@id", m.Id)));
        // A PENDING request is left as made; any other status is set at once by the procedure's
        // Acknowledge action.
        if (status != "PENDING")
            Db.Run("CALL pr_WithdrawPayment('Acknowledge', NULL, NULL, NULL, @s, 'no', @r, NULL, NULL, NULL)", ("@s", status), ("@r", id));
        return id;
    }

    private static Task<Site> SignIn(Member m) => Site.SignedIn(m.Email, "Member@123");
    private static Task<Site> Admin() => Site.SignedIn("admin@rennelin.local", "Admin@123");

    // The cell texts of the admin list row of this request.
    private static string[] Row(Page page, int requestId)
    {
        // The tempered pattern (?:(?!</tr>).)* keeps the match inside one row, so it finds only
        // the <tr> holding this request's status-<id> element and not an earlier row.
        var tr = Regex.Match(page.Html, @"<tr>((?:(?!</tr>).)*id='status-" + requestId + "'.*?)</tr>", RegexOptions.Singleline);
        // Returns null when the row is absent, which the filter tests assert. Tags are stripped
        // before HtmlDecode, so an encoded remark such as "rent <due 5th>" survives; a remark
        // written raw into the page would be removed as a tag.
        return !tr.Success ? null : Regex.Matches(tr.Groups[1].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline)
            .Select(c => WebUtility.HtmlDecode(Regex.Replace(c.Groups[1].Value, "<[^>]+>", "")).Trim()).ToArray();
    }

    /// <summary>
    /// Scans the new and cur subfolders of the mail folder and returns the raw text of the first
    /// message naming both the recipient and the subject word, or null if there is none.
    /// </summary>
    private static string Mail(string to, string subjectWord)
    {
        foreach (var dir in new[] { "new", "cur" })
            foreach (var file in Directory.GetFiles(Path.Combine(Site.MailFolder, dir)))
            {
                string text = File.ReadAllText(file);
                if (text.Contains(to) && text.Contains(subjectWord))
                    return text;
            }
        return null;
    }

    [Fact]
    public async Task MemberSendsAWithdrawalRequest()
    {
        var m = NewMember(1000);
        var site = await SignIn(m);
        var page = await site.Get("/User/WithdrawPayment");
        // A member with no requests yet sees the empty-list label.
        Assert.Equal("Record Does Not Exists.", page.TextOf("uxDataLabel"));

        page = await site.PostBack(page, new() { ["Amount"] = "400", ["Remark"] = "rent " + m.Tag }, "btnWithdraw");

        Assert.Contains("showMessage('success', 'Payment withdrawal request sent successfully. Awaiting admin approval.')", page.Html);
        Assert.Contains("rent " + m.Tag, page.Html);
        // The row values trace as follows: the opening balance is 1000, the debit 400 and the
        // closing 600; the service charge is 20 and TDS is 20, each 5% of 400; the credited amount
        // is 400 − 20 − 20 = 360.
        Assert.Equal("1000.00|400.00|600.00|20.00|20.00|360.00|PENDING", Db.Scalar(@"SELECT CONCAT_WS('|', OpeningBalance, DebitAmount,
            ClosingBalance, ServiceCharge, TDS, CreditedAmount, Status) FROM tbl_PaymentRequest WHERE UserAccountId = @id AND Remark = @r",
            ("@id", m.Id), ("@r", "rent " + m.Tag)));
    }

    [Fact]
    public async Task HistoryShowsStatusBadgesAndVoucherOnlyForCompleted()
    {
        var m = NewMember(1000);
        int pending = Request(m, 100), done = Request(m, 200, "COMPLETE"), cancelled = Request(m, 300, "CANCEL");
        var page = await (await SignIn(m)).Get("/User/WithdrawPayment");

        Assert.Matches("class=\"status-badge completed\">Complete<", page.Html);
        Assert.Matches("class=\"status-badge cancelled\">Cancel<", page.Html);
        Assert.Matches("class=\"status-badge pending\">Pending<", page.Html);
        Assert.Contains($"printVoucher({done})", page.Html);
        Assert.DoesNotContain($"printVoucher({pending})", page.Html);
        Assert.DoesNotContain($"printVoucher({cancelled})", page.Html);
    }

    [Fact]
    public async Task EmptyAmountIsStoppedByItsValidator()
    {
        var m = NewMember(1000);
        var site = await SignIn(m);
        var page = await site.PostBack(await site.Get("/User/WithdrawPayment"), new() { ["Amount"] = "" }, "btnWithdraw");

        // The required-field validator stops the postback on the server, so no message script is
        // written and no row is stored.
        Assert.Matches("id=\"[\\w]*AmountV\"[^>]*>Enter the amount.", page.Html);
        Assert.DoesNotContain("showMessage('", page.Html);
        // COUNT(*) comes back as a long, hence 0L.
        Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM tbl_PaymentRequest WHERE UserAccountId = @id", ("@id", m.Id)));
    }

    [Fact]
    public async Task VoucherOfACompletedRequestCarriesTdsAndServiceCharge()
    {
        var m = NewMember(5000);
        // This holds the same 5% rule as the first test: a request of 1000 gives 50 TDS and 50
        // service charge, so 900 is credited.
        int id = Request(m, 1000, "COMPLETE");
        var site = await SignIn(m);

        var response = await site.Http.GetAsync($"/api/VoucherDetails/{id}");
        var v = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("Wd " + m.Tag, v.GetProperty("Name").GetString());
        Assert.Equal(m.UserId, v.GetProperty("UserId").GetString());
        Assert.Equal("Silver", v.GetProperty("Rank").GetString());
        Assert.Equal(DateTime.Now.ToString("dd MMM yyyy"), v.GetProperty("Date").GetString());
        Assert.Equal(1000m, v.GetProperty("Amount").GetDecimal());
        Assert.Equal(50m, v.GetProperty("TDSAmount").GetDecimal());
        Assert.Equal(50m, v.GetProperty("ServiceTax").GetDecimal());
        Assert.Equal(900m, v.GetProperty("CreditAmount").GetDecimal());
        // An id with no request behind it answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await site.Http.GetAsync("/api/VoucherDetails/999999999")).StatusCode);
    }

    [Fact]
    public async Task AdminListsRequestsByDatesStatusAndEachCriterion()
    {
        var m = NewMember(1000);
        int id = Request(m, 400);
        Db.Run("UPDATE tbl_PaymentRequest SET Remark = 'rent <due 5th>' WHERE PaymentRequestId = @r", ("@r", id));
        var site = await Admin();
        var page = await site.Get("/User/WithdrawalRequest");
        // Cells 2 to 17 run from UserId to the status, with the remark decoded back to its angle
        // brackets. The empty cell comes before the status.
        Assert.Equal(new[] { m.UserId, "Holder " + m.Tag, m.Phone, "Bank " + m.Tag, "IF" + m.Tag, "AC" + m.Tag,
            "1000.00", "400.00", "600.00", "20.00", "20.00", "360.00", "rent <due 5th>", id.ToString(), "", "Pending" }, Row(page, id)[2..18]);

        // A 2099 date range excludes the request made today, so the list is empty and the error
        // message appears.
        var later = await site.PostBack(page, new() { ["FromDate"] = "2099-01-01", ["ToDate"] = "2099-01-31" }, eventTarget: "ctl00$Body$FromDate");
        Assert.Null(Row(later, id));
        Assert.Contains("showMessage('error', 'Records does not exists.')", later.Html);
        Assert.NotNull(Row(await site.PostBack(page, new() { ["uxstatus"] = "PENDING" }, eventTarget: "ctl00$Body$uxstatus"), id));
        Assert.Null(Row(await site.PostBack(page, new() { ["uxstatus"] = "CANCEL" }, eventTarget: "ctl00$Body$uxstatus"), id));

        // Each search criterion code is paired with the member field it searches. Prefixing "x"
        // makes a value that must not find the row.
        foreach (var (criterion, text) in new[] { ("1", m.UserId), ("2", "Holder " + m.Tag), ("3", "AC" + m.Tag),
            ("4", "Bank " + m.Tag), ("5", "IF" + m.Tag), ("8", m.Phone) })
        {
            // Choosing a criterion is its own postback; the search then posts from the page that
            // choice returned.
            var chosen = await site.PostBack(page, new() { ["uxcriteria"] = criterion }, eventTarget: "ctl00$Body$uxcriteria");
            Assert.NotNull(Row(await site.PostBack(chosen, new() { ["uxSerachCriteriatxt"] = text }, "uSearch"), id));
            var other = await site.PostBack(chosen, new() { ["uxSerachCriteriatxt"] = "x" + text }, "uSearch");
            Assert.Null(Row(other, id));
        }
        // Criterion 6 is driven by the status drop-down instead of the text box.
        var byStatus = await site.PostBack(page, new() { ["uxcriteria"] = "6", ["uxstatus"] = "PENDING" }, eventTarget: "ctl00$Body$uxstatus");
        Assert.NotNull(Row(byStatus, id));
    }

    [Fact]
    public async Task AdminCompletesAndCancelsAndTheMemberIsMailed()
    {
        var m = NewMember(1000);
        int first = Request(m, 300), second = Request(m, 200);
        var site = await Admin();
        var page = await site.Get("/User/WithdrawalRequest");
        Assert.Contains("fetch('/Withdrawalinvoice.ashx?' + query)", page.Html);

        // Approving posts the request id as the event argument; Row(...)[17] is the status cell.
        page = await site.PostBack(page, null, eventTarget: "ApproveRequest", eventArgument: first.ToString());
        Assert.Contains("showMessage('success', 'Payment Withdrawal Request Completed Successfully!')", page.Html);
        Assert.Equal("Complete", Row(page, first)[17]);
        page = await site.PostBack(page, new() { ["Remark"] = "wrong IFSC" }, eventTarget: "CancelRequest", eventArgument: second.ToString());
        Assert.Contains("showMessage('success', 'Payment withdrawal request cancel successfully!')", page.Html);
        // Cancelling the second request resets its row: the request was made with opening 700
        // (1000 − 300 from the first) and debit 200. It now shows opening 700, debit 0, closing
        // 700 and zero charges, which frees its 200.
        Assert.Equal(new[] { "700.00", "0.00", "700.00", "0.00", "0.00", "0.00" }, Row(page, second)[8..14]);
        Assert.Equal("CANCEL|wrong IFSC", Db.Scalar("SELECT CONCAT_WS('|', Status, RejectionRemark) FROM tbl_PaymentRequest WHERE PaymentRequestId = @r AND ResponseDate IS NOT NULL", ("@r", second)));

        // The invoice handler is called with status 1 for the completed request and 0 for the
        // cancelled one.
        foreach (var (id, status) in new[] { (first, 1), (second, 0) })
        {
            var answer = await site.Http.GetAsync($"/Withdrawalinvoice.ashx?id={id}&status={status}");
            Assert.Equal("{\"message\": \"Invoice Send successfully\"}", await answer.Content.ReadAsStringAsync());
        }
        string completed = Mail(m.Email, "successfully processed"), rejected = Mail(m.Email, "could not be processed");
        Assert.NotNull(completed);
        Assert.NotNull(rejected);
        // This captures the base64 body that follows the Invoice.pdf attachment headers and blank
        // line. Decoding it must yield a file starting with the %PDF header.
        var pdf = Regex.Match(completed, "filename=\"?Invoice.pdf\"?.*?\r?\n\r?\n([A-Za-z0-9+/=\r\n]+)", RegexOptions.Singleline);
        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(pdf.Groups[1].Value.Trim())));
        // Only the completion mail carries the invoice attachment.
        Assert.DoesNotContain("Invoice.pdf", rejected);
    }

    [Fact]
    public async Task AdminExportsTheListAsXlsx()
    {
        var m = NewMember(1000);
        Request(m, 250);
        var site = await Admin();
        var page = await site.PostBack(await site.Get("/User/WithdrawalRequest"), eventTarget: "DOWNLOAD");

        Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", page.ContentType);
        using var zip = new ZipArchive(new MemoryStream(page.Bytes));
        // An xlsx file is a zip. Joining every entry under xl/ gathers the sheet and shared-string
        // XML, so a cell's text is found wherever the workbook stores it.
        string cells = string.Concat(zip.Entries.Where(e => e.FullName.StartsWith("xl/")).Select(e => new StreamReader(e.Open()).ReadToEnd()));
        Assert.Contains(m.UserId, cells);
        Assert.Contains("NameAsPerBankPassbook", cells);
    }

    [Fact]
    public async Task RequestBeyondTheBalanceIsRefusedAndACancelledOneFreesItsAmount()
    {
        // The income is 500, so after the pending 400 only 100 is available.
        var m = NewMember(500);
        var site = await SignIn(m);
        int id = Request(m, 400);
        var page = await site.PostBack(await site.Get("/User/WithdrawPayment"), new() { ["Amount"] = "150" }, "btnWithdraw");
        Assert.Contains("showMessage('error', 'Insufficient balance. Available balance is 100.00.", page.Html);
        page = await site.PostBack(page, new() { ["Amount"] = "-5" }, "btnWithdraw");
        Assert.Contains("showMessage('error', 'Enter an amount greater than zero.", page.Html);

        // Cancelling the pending 400 frees it, so the full 500 is then accepted and the member has
        // two rows.
        Db.Run("CALL pr_WithdrawPayment('Acknowledge', NULL, NULL, NULL, 'CANCEL', 'no', @r, NULL, NULL, NULL)", ("@r", id));
        page = await site.PostBack(page, new() { ["Amount"] = "500" }, "btnWithdraw");
        Assert.Contains("showMessage('success'", page.Html);
        Assert.Equal(2L, Db.Scalar("SELECT COUNT(*) FROM tbl_PaymentRequest WHERE UserAccountId = @id", ("@id", m.Id)));
    }

    [Fact]
    public async Task FinishedRequestCannotBeActedOnAgainAndMembersAreKeptOut()
    {
        var m = NewMember(1000);
        int id = Request(m, 300, "COMPLETE");
        var site = await Admin();
        // The completed request is cancelled here through the admin page; the status must stay
        // COMPLETE.
        var page = await site.PostBack(await site.Get("/User/WithdrawalRequest"), new() { ["Remark"] = "late" },
            eventTarget: "CancelRequest", eventArgument: id.ToString());

        Assert.Contains("showMessage('error', 'This request is not pending any more.", page.Html);
        Assert.Equal("COMPLETE", Db.Scalar("SELECT Status FROM tbl_PaymentRequest WHERE PaymentRequestId = @r", ("@r", id)));
        // A member who opens the admin page is redirected to the dashboard.
        Assert.EndsWith("/User/Dashboard", (await (await SignIn(m)).Get("/User/WithdrawalRequest")).Url);
    }
}
