/*
 * Seeds members, incomes, withdrawals and purchases straight into the database, then checks the
 * figures that the report pages render for a member or an admin. Date-range and criterion changes
 * are sent as postbacks, and Excel exports are unzipped and read back cell by cell through Sheet.
 * Graph pulls the chart data out of the page script. Member builds referral chains through RefBy,
 * so the network, team and up-line reports can be checked against known levels.
 */
using System.Globalization;
using System.IO.Compression;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace RenneLin.Tests;

public class ReportsTests
{
    private const string Admin = "admin@rennelin.local", AdminPassword = "Admin@123";

    [Fact]
    public async Task MemberDashboardSumsIncomeReloadsByDatesAndDownloads()
    {
        var m = Member();
        Income(m.Id, 150.50m, DateTime.Now);
        Income(m.Id, 40m, DateTime.Now.AddDays(-10), "ROYALTY");
        Income(m.Id, 200m, new DateTime(2020, 3, 10), "AWARDREWARD");
        Withdrawal(m.Id, 30m, "COMPLETE");
        string product = NewProduct();
        Buy(m.Id, product, 500m, DateTime.Now);
        var site = await Site.SignedIn(m.Email, "Member@123");

        var page = await site.Get("/User/Dashboard");

        string[] cards = { "uxtodayearning", "uxlast7day", "uxlast30day", "uxAllTimeAmt", "uxawardsrewardsAmt", "uxRoyaltyTxt", "uxTotalWithdrawal", "uxAvailableBalance" };
        // 150.50 is today's only income, so it fills both the today and 7-day cards; adding the 40
        // from ten days ago gives 190.50 for 30 days; adding the 200 award gives 390.50 in all;
        // the available balance is 390.50 minus the 30 completed withdrawal, 360.50.
        Assert.Equal(new[] { "150.50", "150.50", "190.50", "390.50", "200.00", "40.00", "30.00", "360.50" }, cards.Select(page.TextOf));
        var (labels, data) = Graph(page);
        Assert.Contains(DateTime.Now.ToString("MMM yyyy", CultureInfo.InvariantCulture), labels);
        // The graph totals 150.50 + 40 = 190.50, so the 200 award is not part of its data.
        Assert.Equal(190.50m, data.Sum());

        page = await site.PostBack(page, new() { ["FromDate"] = "2020-01-01", ["ToDate"] = "2020-12-31" }, eventTarget: page.NameOf("FromDate"));

        // With the range set to the award's year, only the 200 award falls inside; today's
        // withdrawal drops out of the withdrawal card, but the available balance stays at 360.50,
        // so that card ignores the range.
        Assert.Equal(new[] { "0.00", "0.00", "0.00", "200.00", "200.00", "0.00", "0.00", "360.50" }, cards.Select(page.TextOf));
        Assert.Equal(new[] { "Mar 2020" }, Graph(page).Labels);
        Assert.Equal(new[] { 200m }, Graph(page).Data);

        // Posting back with DOWNLOAD as the event target returns the file instead of a page.
        var file = await site.PostBack(page, eventTarget: "DOWNLOAD");

        Assert.Equal("DashBoard Overview Report.xlsx", file.FileName);
        var rows = Sheet(file.Bytes);
        Assert.Equal(new[] { "Label", "Count" }, rows[0]);
        Assert.Equal(200m, decimal.Parse(rows.Single(r => r[0] == "Total Earning")[1], CultureInfo.InvariantCulture));
        // The product purchased today is counted once in both the total and today's rows.
        Assert.Contains(new[] { $"Total {product}", "1" }, rows);
        Assert.Contains(new[] { $"Today's {product}", "1" }, rows);
    }

    [Fact]
    public async Task AdminDashboardShowsRevenueUsersAndProductCounters()
    {
        string product = NewProduct();
        var buyer = Member();
        Buy(buyer.Id, product, 500m, DateTime.Now);
        Buy(buyer.Id, product, 321.25m, new DateTime(1999, 4, 17, 10, 0, 0));
        var site = await Site.SignedIn(Admin, AdminPassword);
        // Other tests can add users while this page loads, so the shown total only has to fall
        // between the counts read before and after.
        long before = Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM tbl_UserAccount WHERE Role = 'USER'"));

        var page = await site.Get("/User/Dashboard");

        long after = Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM tbl_UserAccount WHERE Role = 'USER'"));
        Assert.Equal("Today's Revenue", page.TextOf("TodaysEarningLbl"));
        Assert.Equal("Total Turnover", page.TextOf("TotalEarningLbl"));
        Assert.InRange(decimal.Parse(page.TextOf("uxTotalUser"), CultureInfo.InvariantCulture), before, after);
        // "(Kit)" comes from the Description that NewProduct gives every product; there are two
        // purchases in all and one of them today.
        Assert.Contains($"Total {product} (Kit) (2)", page.Html);
        Assert.Contains($"Today's {product} (Kit) (1)", page.Html);

        page = await site.PostBack(page, new() { ["FromDate"] = "1999-04-17", ["ToDate"] = "1999-04-17" }, eventTarget: page.NameOf("ToDate"));

        // Other rows on that day can exist, so the expected turnover is summed from the table
        // rather than taken as 321.25.
        var turnover = Convert.ToDecimal(Db.Scalar("SELECT SUM(Amount) FROM tbl_PurchasedCourses WHERE DATE(PurchasedDate) = '1999-04-17'"));
        Assert.Equal(turnover.ToString("0.00", CultureInfo.InvariantCulture), page.TextOf("uxAllTimeAmt"));
        Assert.Contains($"Total {product} (Kit) (2)", page.Html);
    }

    [Fact]
    public async Task IncomeShowsTotalsListAndEachTypesAmountAndLastDate()
    {
        var m = Member();
        var from = Member(m.Id);
        Income(m.Id, 100m, new DateTime(2024, 1, 5), "LEVEL", from.Id, 1);
        Income(m.Id, 50m, new DateTime(2024, 2, 10), "LEVEL", from.Id, 2);
        Income(m.Id, 25m, DateTime.Now, "ROYALTY");
        Withdrawal(m.Id, 20m, "PENDING");
        Withdrawal(m.Id, 30m, "COMPLETE");
        Withdrawal(m.Id, 1000m, "CANCEL");
        var site = await Site.SignedIn(m.Email, "Member@123");

        var page = await site.Get("/User/Income");

        // Earnings are 100 + 50 + 25 = 175; the balance subtracts the pending 20 and the completed
        // 30 but not the cancelled 1000, giving 125; only the completed 30 counts as withdrawn;
        // this month holds the 25 dated now.
        Assert.Equal(("175.00", "125.00", "25.00", "30.00"),
            (page.TextOf("uxTotalEarnings"), page.TextOf("uxAvailableBalance"), page.TextOf("uxThisMonth"), page.TextOf("uxTotalWithdrawn")));
        // Both LEVEL incomes add to 150, and the later of their two dates is shown.
        Assert.Equal(("150.00", "2024-02-10"), (page.TextOf("uxLevelAmt"), page.TextOf("uxLeveldate")));
        Assert.Equal(("25.00", DateTime.Now.ToString("yyyy-MM-dd")), (page.TextOf("uxRoyaltyTxt"), page.TextOf("uxRoyaltydate")));
        // A type with no income shows 0.00 and an empty date.
        Assert.Equal(("0.00", ""), (page.TextOf("uxCarAmtTxt"), page.TextOf("uxCardate")));
        Assert.Matches($"2024-01-05</td>\\s*<td>LEVEL</td>\\s*<td>Level 1</td>\\s*<td>{from.UserId}", page.Html);

        var empty = await (await Site.SignedIn(from.Email, "Member@123")).Get("/User/Income");
        // The source member has no income rows, so the empty-state text and a zero total appear.
        Assert.Contains("No income found.", empty.Html);
        Assert.Equal("0.00", empty.TextOf("uxTotalEarnings"));
    }

    [Fact]
    public async Task NetworkShowsTotalsAndTreeRootedAtMember()
    {
        var m = Member();
        var a = Member(m.Id);
        var b = Member(m.Id);
        var c = Member(a.Id, first: "D'Souza");
        var other = Member();
        Db.Run("UPDATE tbl_UserAccount SET IsAccountActivationProcessDone = 1 WHERE UserAccountId = @a", ("@a", a.Id));
        var site = await Site.SignedIn(m.Email, "Member@123");

        var page = await site.Get("/User/Network");

        // The member has a and b directly and c under a, so 3 in the network and 2 direct; only a
        // is marked as having finished activation, so 1 is active.
        Assert.Equal(("3", "1", "2", "100.00%"), (page.TextOf("uxTotalNetworklbl"), page.TextOf("uxActiveMemberslbl"),
            page.TextOf("uxDirectMemberslbl"), page.TextOf("uxGrowthRatelbl")));
        Assert.Matches($"<ul><li class='tree-node'><div class='card' data-value='{m.Id}'", page.Html);
        // a's card shows Level 1 and its nested list starts with c, so the tree follows RefBy.
        Assert.Matches($"data-value='{a.Id}'[^<]*><img[^>]*><div class='card-text'><h4>{a.Name}</h4><p>Level 1</p></div></div><ul><li class='tree-node'><div class='card' data-value='{c.Id}'", page.Html);
        Assert.Contains($"<h4>{b.Name}</h4>", page.Html);
        // c's first name has an apostrophe, which must be written as &#39; inside the
        // single-quoted data-name attribute.
        Assert.Contains($"data-name='{c.Name.Replace("'", "&#39;")}'", page.Html);
        Assert.DoesNotContain(other.Name, page.Html);
    }

    [Fact]
    public async Task MemberAccountSummaryIsOwnStatementWithRunningBalance()
    {
        var m = Member();
        Income(m.Id, 100m, new DateTime(2024, 1, 1));
        Withdrawal(m.Id, 30m, "PENDING", new DateTime(2024, 1, 2));
        Income(m.Id, 50m, new DateTime(2024, 1, 3));
        var site = await Site.SignedIn(m.Email, "Member@123");

        var page = await site.Get("/User/UserSummery");

        var balances = Regex.Matches(page.Html, "<td>([\\d.]+)</td>\\s*</tr>").Select(x => x.Groups[1].Value);
        // The last cell of each row is the running balance: 100, then 100 − 30 = 70 for the
        // pending withdrawal, then 70 + 50 = 120.
        Assert.Equal(new[] { "100.00", "70.00", "120.00" }, balances);
    }

    [Fact]
    public async Task AdminAccountSummaryFiltersByCriterionStatusAndDatesAndExports()
    {
        string tag = Tag();
        var active = Member(first: "Sum" + tag);
        // All three share the tagged first name so that one name search finds them; one is
        // inactive and one registered earlier than the later date filter.
        var inactive = Member(first: "Sum" + tag, active: 0);
        var old = Member(first: "Sum" + tag, registered: new DateTime(2019, 5, 5));
        var stranger = Member();
        var site = await Site.SignedIn(Admin, AdminPassword);
        var page = await site.Get("/User/UserSummery");
        Assert.Contains(stranger.UserId, page.Html);

        // Choosing the criterion is its own postback, made before the search text is sent.
        page = await site.PostBack(page, new() { ["uxcriteria"] = "Name" }, eventTarget: page.NameOf("uxcriteria"));
        page = await site.PostBack(page, new() { ["uxSerachCriteria"] = "Sum" + tag }, "uSearch");

        Assert.All(new[] { active, inactive, old }, a => Assert.Contains(a.UserId, page.Html));
        Assert.DoesNotContain(stranger.UserId, page.Html);

        // Status 1 drops the inactive member, and the FromDate drops the one registered before it.
        page = await site.PostBack(page, new() { ["Status"] = "1", ["FromDate"] = "2020-01-01" }, eventTarget: page.NameOf("Status"));

        Assert.Contains(active.UserId, page.Html);
        Assert.DoesNotContain(inactive.UserId, page.Html);
        Assert.DoesNotContain(old.UserId, page.Html);

        var file = await site.PostBack(page, button: "Download");

        Assert.Equal("Account Activation Request.xlsx", file.FileName);
        var rows = Sheet(file.Bytes);
        // The sheet holds a header row plus the single member that is left after filtering.
        Assert.Equal(2, rows.Count);
        Assert.Equal(active.UserId, rows[1][0]);
    }

    [Fact]
    public async Task AdminSeesMemberUpLineTeamAndIncomeHistory()
    {
        var m = Member();
        var a = Member(m.Id);
        var c = Member(a.Id);
        Income(m.Id, 12.34m, new DateTime(2023, 7, 1), "LEVEL", c.Id, 2);
        var site = await Site.SignedIn(Admin, AdminPassword);

        // id picks the member; source picks which of the three details tables the page renders.
        var team = await site.Get($"/User/ShowDetails?source=TotalTeam&id={m.Id}");
        var upLine = await site.Get($"/User/ShowDetails?source=TotalUpLine&id={c.Id}");
        var history = await site.Get($"/User/ShowDetails?source=IncomeHistory&id={m.Id}");

        Assert.Contains("Total Team", team.Html);
        Assert.Matches($"<td>1</td><td>{a.UserId}</td>[\\s\\S]*<td>2</td><td>{c.UserId}</td>", team.Html);
        // From c the up-line runs a at level 1, m at level 2, then account 1 at level 3, which
        // Member uses as the default sponsor and which the test expects to show UserId RL1001.
        Assert.Matches($"<td>1</td><td>{a.UserId}</td>[\\s\\S]*<td>2</td><td>{m.UserId}</td>[\\s\\S]*<td>3</td><td>RL1001</td>", upLine.Html);
        Assert.Matches($"<td>2023-07-01</td><td>LEVEL</td><td>Level 2</td><td>{c.UserId}</td><td>{c.Name}</td><td>12.34</td>", history.Html);
    }

    [Fact]
    public async Task LevelDistributionListsByDatesAndCourseAndExports()
    {
        var m1 = Member();
        var m2 = Member();
        string combo = NewProduct(combo: 1);
        Buy(m2.Id, combo, 500m, DateTime.Now);
        // m1 earns from m2 and m2 earns from m1 on the same day, while the ROYALTY row must stay
        // out of this LEVEL-only list.
        Income(m1.Id, 61.50m, new DateTime(2018, 6, 15), "LEVEL", m2.Id, 1);
        Income(m2.Id, 7.25m, new DateTime(2018, 6, 15), "LEVEL", m1.Id, 3);
        Income(m2.Id, 99m, new DateTime(2018, 6, 15), "ROYALTY");
        Db.Run("UPDATE tbl_UserAccount SET StateId = 2 WHERE UserAccountId = @u", ("@u", m1.Id));
        var site = await Site.SignedIn(Admin, AdminPassword);
        var page = await site.Get("/User/LevelDistributionDetails");

        page = await site.PostBack(page, new() { ["FromDate"] = "2018-06-15", ["ToDate"] = "2018-06-15" }, eventTarget: page.NameOf("FromDate"));

        // The course column shows the combo product, which only m2, the source of m1's income,
        // bought.
        Assert.Matches($"<td>{m1.UserId}</td>.*<td>Level 1</td><td>{m2.UserId}</td>.*<td>{combo}</td><td>61.50</td>", page.Html);
        Assert.Matches($"<td>{m2.UserId}</td>.*<td>7.25</td>", page.Html);
        Assert.DoesNotContain("<td>99.00</td>", page.Html);

        var byState = await site.PostBack(page, new() { ["uxcriteria"] = "State" }, eventTarget: page.NameOf("uxcriteria"));
        // Only m1 is moved to state 2, so only its 61.50 row remains.
        byState = await site.PostBack(byState, new() { ["drpState"] = "2" }, eventTarget: byState.NameOf("drpState"));
        Assert.Contains("<td>61.50</td>", byState.Html);
        Assert.DoesNotContain("<td>7.25</td>", byState.Html);

        page = await site.PostBack(page, new() { ["uxcriteria"] = "Course" }, eventTarget: page.NameOf("uxcriteria"));
        string value = Regex.Match(page.Html, $"<option value=\"(\\d+)\">{combo}</option>").Groups[1].Value;
        // The dropdown option value is read from the page because the product's id is not known to
        // the test.
        page = await site.PostBack(page, new() { ["drpCourses"] = value }, eventTarget: page.NameOf("drpCourses"));

        // Filtering by the combo keeps the income whose source member bought it and drops the 7.25
        // sourced from m1.
        Assert.Contains("<td>61.50</td>", page.Html);
        Assert.DoesNotContain("<td>7.25</td>", page.Html);

        var file = await site.PostBack(page, eventTarget: "DOWNLOAD");

        Assert.Equal("Leve Distribution Details.xlsx", file.FileName);
        var rows = Sheet(file.Bytes);
        // The export stores numbers without trailing zeros, so 61.50 appears as "61.5".
        Assert.Contains(rows, r => r.Contains(m1.UserId) && r.Contains("61.5"));
        Assert.Contains(rows, r => r.Contains(m2.UserId) && r.Contains("7.25"));
    }

    [Fact]
    public async Task TdsReportListsPaidWithdrawalsOnly()
    {
        var m = Member();
        Db.Run(@"INSERT INTO tbl_PaymentRequest (UserAccountId, Amount, Status, ResponseDate, TDS, ServiceCharge, CreditedAmount)
                 VALUES (@u, 1000, 'COMPLETE', NOW(), 50, 20, 930), (@u, 500, 'PENDING', NULL, 77.77, 0, 0)", ("@u", m.Id));
        var site = await Site.SignedIn(Admin, AdminPassword);

        var page = await site.Get("/User/TDSDetails");

        // Amount, TDS, service charge and credited amount of the completed request appear in that
        // order.
        Assert.Matches($"<td>{m.UserId}</td>.*<td>1000.00</td><td>50.00</td><td>20.00</td><td>930.00</td>", page.Html);
        // The pending request's TDS value must not appear anywhere.
        Assert.DoesNotContain("77.77", page.Html);
    }

    [Theory]
    [InlineData("/User/ShowDetails?source=TotalTeam&id=1")]
    [InlineData("/User/LevelDistributionDetails")]
    [InlineData("/User/TDSDetails")]
    public async Task AdminReportsSendMembersToTheDashboard(string path)
    {
        var site = await Site.SignedIn("member@rennelin.local", "Member@123");

        var page = await site.Get(path);

        // A signed-in member who opens an admin report ends on the dashboard.
        Assert.EndsWith("/User/Dashboard", page.Url);
    }

    private record Account(int Id, string UserId, string Name, string Email);

    private static string Tag() => Guid.NewGuid().ToString("N")[..8];

    private static string NewProduct(int combo = 0)
    {
        string name = "Rep" + Tag();
        // Products have a fixed price of 500 and Description "Kit"; combo sets IsComboCourse.
        Db.Run("INSERT INTO tbl_Products (ProductName, Description, Price, IsComboCourse) VALUES (@n, 'Kit', 500, @c)", ("@n", name), ("@c", combo));
        return name;
    }

    private static void Buy(int user, string product, decimal amount, DateTime at) =>
        Db.Run("INSERT INTO tbl_PurchasedCourses (UserAccountId, ProductID, Amount, PurchasedDate) SELECT @u, ProductID, @a, @d FROM tbl_Products WHERE ProductName = @n",
            ("@u", user), ("@n", product), ("@a", amount), ("@d", at));

    /// <summary>
    /// Without refBy the new account hangs under account 1; the default first name "Rep" plus the
    /// tag becomes the Name the pages show.
    /// </summary>
    private static Account Member(int? refBy = 1, string first = "Rep", int active = 1, DateTime? registered = null)
    {
        string tag = Tag(), userId = "RT" + tag;
        Db.Run(@"INSERT INTO tbl_UserAccount (UserId, FirstName, LastName, Email, PhoneNo, Password, RefBy, Role, IsActive, RegistrationDate)
                 VALUES (@u, @f, @l, @e, @p, 'im26pGL0f7j9QFHJeUgYVA==', @r, 'USER', @a, IFNULL(@d, NOW()))",
            ("@u", userId), ("@f", first), ("@l", tag), ("@e", userId + "@rt.test"),
            ("@p", Random.Shared.NextInt64(7000000000, 7999999999).ToString()), ("@r", refBy), ("@a", active), ("@d", registered));
        int id = Convert.ToInt32(Db.Scalar("SELECT UserAccountId FROM tbl_UserAccount WHERE UserId = @u", ("@u", userId)));
        return new Account(id, userId, first + " " + tag, userId + "@rt.test");
    }

    private static void Income(int user, decimal amount, DateTime date, string type = "LEVEL", int? from = null, int? level = null) =>
        Db.Run("INSERT INTO tbl_Income (UserAccountId, FromUserAccountId, IncomeType, LevelNo, Amount, IncomeDate) VALUES (@u, @f, @t, @l, @a, @d)",
            ("@u", user), ("@f", from), ("@t", type), ("@l", level), ("@a", amount), ("@d", date));

    private static void Withdrawal(int user, decimal amount, string status, DateTime? date = null) =>
        Db.Run("INSERT INTO tbl_PaymentRequest (UserAccountId, Amount, Status, RequestDate, ResponseDate) VALUES (@u, @a, @s, @d, IF(@s = 'PENDING', NULL, @d))",
            ("@u", user), ("@a", amount), ("@s", status), ("@d", date ?? DateTime.Now));

    // The labels and amounts that the page hands to initializeIncomeGraph.
    private static (string[] Labels, decimal[] Data) Graph(Page page)
    {
        // The lazy brackets take the first two array arguments of the call, which are then read as
        // JSON.
        var m = Regex.Match(page.Html, "initializeIncomeGraph\\((\\[.*?\\]), (\\[.*?\\])\\)");
        return (JsonSerializer.Deserialize<string[]>(m.Groups[1].Value), JsonSerializer.Deserialize<decimal[]>(m.Groups[2].Value));
    }

    // The cells of the first sheet of an .xlsx, row by row (empty cells left out).
    private static List<string[]> Sheet(byte[] xlsx)
    {
        using var zip = new ZipArchive(new MemoryStream(xlsx));
        XNamespace ns = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        // Text cells in shared form are stored as indexes into sharedStrings.xml; an item split
        // into several runs is joined back into one string.
        var shared = zip.GetEntry("xl/sharedStrings.xml") is { } s
            ? XDocument.Load(s.Open()).Descendants(ns + "si").Select(si => string.Concat(si.Descendants(ns + "t").Select(t => t.Value))).ToList()
            : new List<string>();
        var sheet = XDocument.Load(zip.GetEntry("xl/worksheets/sheet1.xml").Open());
        // Shared-string cells are looked up by index, inline strings give their text, and other
        // cells give their raw value, or "" when none is present.
        return sheet.Descendants(ns + "row").Select(r => r.Elements(ns + "c").Select(c => (string)c.Attribute("t") switch
        {
            "s" => shared[(int)c.Element(ns + "v")],
            "inlineStr" => c.Value,
            _ => (string)c.Element(ns + "v") ?? "",
        }).ToArray()).ToList();
    }
}
