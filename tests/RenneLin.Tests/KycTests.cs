/*
 * Tests of the KYC document flow from both sides. Members submit five document images and their
 * details on KycDetails, admins approve, reject, filter and export on KYCRequest, and GetImage and
 * the KycDetails API serve the stored images back. Each test makes its own member, copying the
 * Password column from the seeded member with id 2 so that the shared member password signs in.
 * Img builds small byte strings from a tag and a document index, so every stored document can be
 * compared byte for byte with what the site returns.
 */
using System.Net;
using System.Text;

namespace RenneLin.Tests;

public class KycTests
{
    /// <summary>
    /// Names of the image fields in document order. Fields[i], Docs[i] and Img index i all refer to
    /// the same document, so the three orders must agree. SelecedPanBack is the page's name as it
    /// stands.
    /// </summary>
    private static readonly string[] Fields = { "SelectedAadharFront", "SelectedAadharBack", "SelectedPanFront", "SelecedPanBack", "SelectedPassbook" };
    /// <summary>
    /// The doc values that GetImage and the API accept, in the same order as Fields.
    /// </summary>
    private static readonly string[] Docs = { "aadharfront", "aadharback", "panfront", "panback", "bankpassbook" };

    /// <summary>
    /// Eight hex characters from a fresh GUID.
    /// </summary>
    private static string Tag() => Guid.NewGuid().ToString("N")[..8];

    // The image bytes of document i of a test: distinct per document and per test.
    private static byte[] Img(string tag, int i) => Encoding.Latin1.GetBytes($"\xFF\xD8 doc{i} {tag}");

    // A member of the test's own (password Member@123, copied from the seed member): its UserAccountId, UserId and email.
    private static (int Id, string UserId, string Email) NewMember()
    {
        // The KY-prefixed UserId and the tag-based email keep each member unique.
        string tag = Tag(), userId = "KY" + tag, email = tag + "@kyc.test";
        // The INSERT … SELECT copies Password from the seed row with UserAccountId 2, and sets
        // RefBy to 1 and Role to USER.
        Db.Run("INSERT INTO tbl_UserAccount (UserId, FirstName, LastName, Email, PhoneNo, Password, RefBy, Role) " +
               "SELECT @u, 'Kavya', @t, @e, '8100000000', Password, 1, 'USER' FROM tbl_UserAccount WHERE UserAccountId = 2",
            ("@u", userId), ("@t", tag), ("@e", email));
        return (Convert.ToInt32(Db.Scalar("SELECT UserAccountId FROM tbl_UserAccount WHERE UserId = @u", ("@u", userId))), userId, email);
    }

    // A stored KYC request of the member; returns its KYCDetailId.
    private static int AddKyc(int accountId, string tag)
    {
        // Stores Img(tag, 0) to Img(tag, 4) in Docs order, with relation id 2 and a PAN built from
        // the tag. No Status is set here, yet the pending filter later lists the row.
        Db.Run("INSERT INTO tbl_KYCDetails (UserAccountId, AadhaarFrontIMG, AadhaarBackIMG, PANFrontIMG, PANBACKIMG, BankAccountIMG, " +
               "AadharNumber, PANCardNo, NOMINEENAME, NomineeRelationid) VALUES (@a, @i0, @i1, @i2, @i3, @i4, '111122223333', @p, 'Ravi', 2)",
            ("@a", accountId), ("@i0", Img(tag, 0)), ("@i1", Img(tag, 1)), ("@i2", Img(tag, 2)), ("@i3", Img(tag, 3)), ("@i4", Img(tag, 4)),
            ("@p", "PAN" + tag));
        // Reads the id back by account, since these tests give a member one KYC row.
        return Convert.ToInt32(Db.Scalar("SELECT KYCDetailId FROM tbl_KYCDetails WHERE UserAccountId = @a", ("@a", accountId)));
    }

    /// <summary>
    /// images sets how many image fields are filled, in Fields order. A value of 3 leaves out Pan
    /// Back and the passbook.
    /// </summary>
    private static Dictionary<string, string> Form(string tag, int images = 5)
    {
        var form = new Dictionary<string, string>
        {
            ["uxAadharNumber"] = "999988887777", ["uxPANCardNo"] = "PAN" + tag, ["uxNomineeName"] = "Asha " + tag,
            ["uxNomineeRelation"] = "3", ["uxBankName"] = "State Bank", ["uxIFSCCode"] = "SBIN0000001",
            ["uxAccountNumber"] = "123456789", ["uxBankHolderName"] = "Kavya " + tag, ["uxAddress"] = "12 Hill Road",
        };
        // Each image goes in as base64, as the page's hidden Selected fields carry it.
        for (int i = 0; i < images; i++)
            form[Fields[i]] = Convert.ToBase64String(Img(tag, i));
        return form;
    }

    /// <summary>
    /// Reads one column of the member's KYC row. When no row exists the result is null, which the
    /// missing-image test relies on.
    /// </summary>
    private static object Kyc(string column, int accountId) =>
        Db.Scalar($"SELECT {column} FROM tbl_KYCDetails WHERE UserAccountId = @a", ("@a", accountId));

    [Fact]
    public async Task MemberSubmitsFiveDocumentsAndDetailsThenSeesThemUnderReview()
    {
        var (id, _, email) = NewMember();
        string tag = Tag();
        var site = await Site.SignedIn(email, "Member@123");
        var page = await site.Get("/User/KycDetails");

        page = await site.PostBack(page, Form(tag), "uxSave");

        // The page right after saving already shows Processing, while the row itself holds
        // PENDING.
        Assert.Contains("showMessage('success', 'Thanks for submitting your documents we\\'ll verify it", page.Html);
        Assert.Equal("Processing", page.TextOf("KYCStatus"));
        Assert.Equal("PENDING", Kyc("Status", id));
        Assert.Equal("Asha " + tag, Kyc("NOMINEENAME", id));
        Assert.Equal(3, Convert.ToInt32(Kyc("NomineeRelationid", id)));
        // Index 3 is the Pan Back image, stored in PANBACKIMG.
        Assert.Equal(Img(tag, 3), (byte[])Kyc("PANBACKIMG", id));
        // Each saved image is rendered back inline as a JPEG data URL.
        for (int i = 0; i < 5; i++)
            Assert.Contains("src=\"data:image/jpeg;base64," + Convert.ToBase64String(Img(tag, i)) + "\"", page.Html);
        // Relation 3 is preselected as Spouse. While under review the inputs are disabled and the
        // save button is gone.
        Assert.Matches("<option selected=\"selected\" value=\"3\">Spouse</option>", page.Html);
        Assert.Matches("name=\"[^\"]*uxPANCardNo\"[^>]*disabled", page.Html);
        Assert.DoesNotContain("uxSave", page.Html);
    }

    [Fact]
    public async Task MissingImageNamesItselfAndNothingIsSaved()
    {
        var (id, _, email) = NewMember();
        var site = await Site.SignedIn(email, "Member@123");
        var page = await site.Get("/User/KycDetails");

        // With only three images sent, the fourth one, Pan Back, is the first missing and is named
        // in the error.
        page = await site.PostBack(page, Form(Tag(), images: 3), "uxSave");

        Assert.Contains("showMessage('error', 'Select Pan Back')", page.Html);
        // A null result means no KYC row was written.
        Assert.Null(Kyc("Status", id));
    }

    [Fact]
    public async Task PendingRequestCannotBeOverwrittenButRejectedOneCanBeSentAgain()
    {
        var (id, _, email) = NewMember();
        string tag = Tag();
        int kycId = AddKyc(id, tag);
        var site = await Site.SignedIn(email, "Member@123");
        var page = await site.Get("/User/KycDetails");

        // Posting through btnAFUpload while a request is pending is refused, and the stored PAN
        // stays as it was.
        var again = await site.PostBack(page, Form(Tag()), eventTarget: "btnAFUpload");
        Assert.Contains("showMessage('error', 'Your KYC is already submitted.", again.Html);
        Assert.Equal("PAN" + tag, Kyc("PANCardNo", id));

        // Rejecting straight in the table makes the member page show Rejected along with the
        // remark.
        Db.Run("UPDATE tbl_KYCDetails SET Status = 'REJECTED', Remark = @r WHERE KYCDetailId = @k", ("@r", "Blurred PAN " + tag), ("@k", kycId));
        page = await site.Get("/User/KycDetails");
        Assert.Equal("Rejected", page.TextOf("KYCStatus"));
        Assert.Equal("Blurred PAN " + tag, page.TextOf("KYCRemarks"));

        string tag2 = Tag();
        // A resubmission after rejection replaces the details and clears the remark.
        page = await site.PostBack(page, Form(tag2), "uxSave");
        Assert.Equal("Processing", page.TextOf("KYCStatus"));
        Assert.Equal("PAN" + tag2, Kyc("PANCardNo", id));
        Assert.Null(Kyc("Remark", id));
    }

    [Fact]
    public async Task AdminApprovesAndRejectsWithRemarkFromTheList()
    {
        var (id, userId, _) = NewMember();
        int kycId = AddKyc(id, Tag());
        var admin = await Site.SignedIn("admin@rennelin.local", "Admin@123");

        var page = await admin.Get("/User/KYCRequest");
        Assert.Contains($"<td>{userId}</td>", page.Html);
        // Relation id 2, stored by AddKyc, is listed as Mother.
        Assert.Contains("<td>Mother</td>", page.Html);
        // The list has one image link per document, keyed by doc name and KYCDetailId.
        foreach (var doc in Docs)
            Assert.Contains($"href='/User/GetImage?source=KYC&doc={doc}&id={kycId}'", page.Html);

        // Approve is a postback with event target ApproveKycRequest and the KYCDetailId as its
        // argument.
        page = await admin.PostBack(page, eventTarget: "ApproveKycRequest", eventArgument: kycId.ToString());
        Assert.Contains("showMessage('success', 'KYC request approved successfully !')", page.Html);
        Assert.Equal("APPROVED", Kyc("Status", id));
        Assert.NotNull(Kyc("ActionDate", id));

        // Reject posts the remark in the Remark field with the same id, and it applies even to the
        // row just approved.
        page = await admin.PostBack(page, new() { ["Remark"] = "Name mismatch" }, eventTarget: "RejectKycRequest", eventArgument: kycId.ToString());
        Assert.Contains("showMessage('success', 'KYC request rejected successfully !')", page.Html);
        Assert.Equal("REJECTED", Kyc("Status", id));
        Assert.Equal("Name mismatch", Kyc("Remark", id));
    }

    [Fact]
    public async Task ListFollowsStatusAndDateFilters()
    {
        var (id, userId, _) = NewMember();
        AddKyc(id, Tag());
        var admin = await Site.SignedIn("admin@rennelin.local", "Admin@123");
        var page = await admin.Get("/User/KYCRequest");

        // Each filter change is its own postback targeted at that control. A REJECTED filter hides
        // this pending row, and PENDING shows it.
        page = await admin.PostBack(page, new() { ["Status"] = "REJECTED" }, eventTarget: page.NameOf("Status"));
        Assert.DoesNotContain(userId, page.Html);
        page = await admin.PostBack(page, new() { ["Status"] = "PENDING" }, eventTarget: page.NameOf("Status"));
        Assert.Contains(userId, page.Html);
        // A from-date of tomorrow shuts out the row inserted today.
        string tomorrow = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
        page = await admin.PostBack(page, new() { ["FromDate"] = tomorrow }, eventTarget: page.NameOf("FromDate"));
        Assert.DoesNotContain(userId, page.Html);
    }

    [Fact]
    public async Task AdminExportsTheFilteredListAsXls()
    {
        var (id, userId, _) = NewMember();
        AddKyc(id, Tag());
        var admin = await Site.SignedIn("admin@rennelin.local", "Admin@123");
        var page = await admin.Get("/User/KYCRequest");

        // The export follows the status filter posted along with it.
        var file = await admin.PostBack(page, new() { ["Status"] = "PENDING" }, eventTarget: "DOWNLOAD");

        Assert.Equal("application/vnd.ms-excel", file.ContentType);
        Assert.Contains($"<td>{userId}</td>", file.Html);
        // The export holds the table markup without the page's form.
        Assert.DoesNotContain("<form", file.Html);
    }

    [Fact]
    public async Task MemberCannotOpenTheRequestList()
    {
        var site = await Site.SignedIn("member@rennelin.local", "Member@123");
        var page = await site.Get("/User/KYCRequest");
        Assert.EndsWith("/User/Dashboard", page.Url);
    }

    [Fact]
    public async Task ApiGivesADocumentAsDataUrlAndSetsTheStatus()
    {
        var (id, _, email) = NewMember();
        string tag = Tag();
        AddKyc(id, tag);
        // The API is called through a new Site that was not made by SignedIn.
        var http = new Site().Http;

        // The API is keyed by account id, not KYCDetailId. panfront is document index 2.
        Assert.Equal("data:image/jpeg;base64," + Convert.ToBase64String(Img(tag, 2)), await http.GetStringAsync($"/api/KycDetails/{id}?doc=panfront"));
        // An unknown doc gives an empty body.
        Assert.Equal("", await http.GetStringAsync($"/api/KycDetails/{id}?doc=selfie"));

        // The body is a JSON string literal holding the new status, and success is 204 No Content.
        var put = await http.PutAsync($"/api/KycDetails/{id}", new StringContent("\"APPROVED\"", Encoding.UTF8, "application/json"));
        Assert.Equal(HttpStatusCode.NoContent, put.StatusCode);
        Assert.Equal("APPROVED", Kyc("Status", id));

        var page = await (await Site.SignedIn(email, "Member@123")).Get("/User/KycDetails");
        // An approved request shows Done, and each document shows Accepted.
        Assert.Equal("Done", page.TextOf("KYCStatus"));
        Assert.Equal("Accepted", page.TextOf("StatusPanBackSide"));
    }

    [Fact]
    public async Task GetImageServesStoredImagesOfEachSource()
    {
        var (id, _, email) = NewMember();
        string tag = Tag();
        int kycId = AddKyc(id, tag);
        // Indexes 7 to 9 keep these bytes apart from the five KYC documents.
        byte[] course = Img(tag, 7), scanner = Img(tag, 8), payment = Img(tag, 9);
        Db.Run("INSERT INTO tbl_Courses (Course, Price, CourseImg) VALUES (@n, 1, @i)", ("@n", "Course " + tag), ("@i", course));
        Db.Run("INSERT INTO tbl_PaymentScanner (Name, Scanner) VALUES (@n, @i)", ("@n", "Scanner " + tag), ("@i", scanner));
        var courseId = Db.Scalar("SELECT CourseId FROM tbl_Courses WHERE Course = @n", ("@n", "Course " + tag));
        var scannerId = Db.Scalar("SELECT PaymentScannerId FROM tbl_PaymentScanner WHERE Name = @n", ("@n", "Scanner " + tag));
        // A pre-approval row holds the payment screenshot served by the PaymentImage source.
        Db.Run("INSERT INTO tbl_UserAccountPreApprove (UserAccountId, FirstName, Email, PhoneNo, CourseId, Amount, UTRNumber, PaymentSS) " +
               "VALUES (@a, 'Kavya', 'k@kyc.test', '8100000000', 1, 700, @u, @i)", ("@a", id), ("@u", "UTR" + tag), ("@i", payment));
        var paymentId = Db.Scalar("SELECT UserAccountPreApproveId FROM tbl_UserAccountPreApprove WHERE UTRNumber = @u", ("@u", "UTR" + tag));
        var site = await Site.SignedIn("admin@rennelin.local", "Admin@123");

        // All five documents come back as image/jpeg with exactly the bytes that were stored.
        for (int i = 0; i < 5; i++)
        {
            var img = await site.Get($"/User/GetImage?source=KYC&doc={Docs[i]}&id={kycId}");
            Assert.Equal("image/jpeg", img.ContentType);
            Assert.Equal(Img(tag, i), img.Bytes);
        }
        Assert.Equal(course, (await site.Get($"/User/GetImage?source=Course&id={courseId}")).Bytes);
        Assert.Equal(scanner, (await site.Get($"/User/GetImage?source=PaymentScanner&id={scannerId}")).Bytes);
        Assert.Equal(payment, (await site.Get($"/User/GetImage?source=PaymentImage&id={paymentId}")).Bytes);

        // An unknown doc is not served as an image.
        var miss = await site.Get($"/User/GetImage?source=KYC&doc=selfie&id={kycId}");
        Assert.NotEqual("image/jpeg", miss.ContentType);

        // A member gets the documents and screenshots of their own account only.
        var owner = await Site.SignedIn(email, "Member@123");
        // The owning member gets their own document back.
        Assert.Equal(Img(tag, 0), (await owner.Get($"/User/GetImage?source=KYC&doc=aadharfront&id={kycId}")).Bytes);
        // The seeded member, a stranger to this account, gets no image for its KYC document or its
        // payment screenshot.
        var stranger = await Site.SignedIn("member@rennelin.local", "Member@123");
        Assert.NotEqual("image/jpeg", (await stranger.Get($"/User/GetImage?source=KYC&doc=aadharfront&id={kycId}")).ContentType);
        Assert.NotEqual("image/jpeg", (await stranger.Get($"/User/GetImage?source=PaymentImage&id={paymentId}")).ContentType);
    }
}
