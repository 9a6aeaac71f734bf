/*
 * Drives the shop pages end to end as an admin or a member, posting WebForms postbacks through the
 * Site helper. After each action the tests check the rendered HTML, the rows it leaves in the
 * database and, for product images, the files in the server image folder. Database rows are seeded
 * directly through Db, and Unique gives every product, scanner, member and order its own name so
 * that parallel runs and leftover rows never collide. RowButton and PostWithFile turn control IDs
 * and grid rows into the posted field names the pages expect.
 */
using System.Net.Http.Headers;
using System.Text.RegularExpressions;

namespace RenneLin.Tests;

public class ProductsTests
{
    /// <summary>
    /// Two different base64 payloads, so the test can tell which upload a stored file or served
    /// response came from by comparing against Convert.FromBase64String of each.
    /// </summary>
    private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";
    private const string Png2 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR42mP4z8AAAAMBAQAY3Y2wAAAAAElFTkSuQmCC";
    /// <summary>
    /// The folder where the product pages write uploaded images; assertions join it with only the
    /// file-name part of the stored ImagePath.
    /// </summary>
    private static readonly string ImageFolder = Path.Combine(Site.Top(), "src", "RenneLin", "_ServerImages", "ProductImg");

    [Fact]
    public async Task AdminAddsModifiesViewsAndDeletesAProductWithItsImage()
    {
        var site = await Site.SignedIn("admin@rennelin.local", "Admin@123");
        string name = "Prod " + Unique(), scanner = NewScanner();
        var page = await site.Get("/User/AddProduct");
        // btnAdd is posted with both a scanner id and the base64 image in SelectedProductImage;
        // the image field must be filled, as the next test shows.
        page = await site.PostBack(page, new()
        {
            ["ProductName"] = name, ["Description"] = "Herbal tea", ["Quantity"] = "40", ["Price"] = "250.5",
            ["uxPaymentScanner"] = scanner, ["SrNo"] = "7", ["SelectedProductImage"] = Png, ["hdnAboutProduct"] = "Good",
        }, "btnAdd");
        Assert.Contains("New product added successfully.", page.Html);
        Assert.Contains(name, page.Html);
        // Product names are unique per run, so the lookup by name returns exactly this product's
        // id.
        string id = Db.Scalar("SELECT ProductID FROM tbl_Products WHERE ProductName = @n", ("@n", name)).ToString();
        string path = (string)Db.Scalar("SELECT ImagePath FROM tbl_Products WHERE ProductID = " + id);
        // The file on disk must hold the decoded bytes of the posted base64 string.
        Assert.Equal(Convert.FromBase64String(Png), File.ReadAllBytes(Path.Combine(ImageFolder, Path.GetFileName(path))));

        page = await site.PostBack(page, button: RowButton(page, name, "btnEdit"));
        // Price 250.5 comes back formatted to two decimals, and the image is returned as the same
        // base64 text that was posted.
        Assert.Equal("250.50", page.ValueOf(page.NameOf("Price")));
        Assert.Equal(Png, page.ValueOf(page.NameOf("SelectedProductImage")));
        page = await site.PostBack(page, new() { ["Quantity"] = "35", ["SelectedProductImage"] = Png2 }, "btnModify");
        Assert.Contains("Product modified successfully.", page.Html);
        string newPath = (string)Db.Scalar("SELECT ImagePath FROM tbl_Products WHERE ProductID = " + id);
        Assert.Equal(35, Convert.ToInt32(Db.Scalar("SELECT Quantity FROM tbl_Products WHERE ProductID = " + id)));
        // Modifying with a new image removes the previous file from the image folder.
        Assert.False(File.Exists(Path.Combine(ImageFolder, Path.GetFileName(path))));

        page = await site.PostBack(page, button: RowButton(page, name, "btnView"));
        // ImagePath is stored with a leading "~", as NewProduct shows, so dropping the first
        // character gives the site-relative URL that window.open receives.
        string url = newPath.Substring(1);
        Assert.Contains($"window.open('{url}', '_blank');", page.Html);
        Assert.Equal(Convert.FromBase64String(Png2), (await site.Get(url)).Bytes);

        page = await site.PostBack(page, button: RowButton(page, name, "btnDelete"));
        // Deleting removes the grid row, the database row and the current image file.
        Assert.DoesNotContain(name, page.Html);
        Assert.Null(Db.Scalar("SELECT ProductID FROM tbl_Products WHERE ProductID = " + id));
        Assert.False(File.Exists(Path.Combine(ImageFolder, Path.GetFileName(newPath))));

        // A product without a payment scanner opens for editing too.
        string bare = "Prod " + Unique();
        // NewProduct inserts no scanner at all, so this checks that the edit form still loads with
        // btnModify.
        NewProduct(bare, 5m);
        var list = await site.Get("/User/AddProduct");
        page = await site.PostBack(list, button: RowButton(list, bare, "btnEdit"));
        Assert.Equal(bare, page.ValueOf(page.NameOf("ProductName")));
        Assert.Contains("btnModify", page.Html);
    }

    [Fact]
    public async Task ProductWithoutAnImageShowsItsMessageAndIsNotSaved()
    {
        var site = await Site.SignedIn("admin@rennelin.local", "Admin@123");
        string name = "Prod " + Unique(), scanner = NewScanner();
        var page = await site.PostBack(await site.Get("/User/AddProduct"), new()
        {
            ["ProductName"] = name, ["Description"] = "d", ["Quantity"] = "1", ["Price"] = "1",
            ["uxPaymentScanner"] = scanner, ["SrNo"] = "1",
        }, "btnAdd");
        // Validation stops the add, so no row with this name may exist afterwards.
        Assert.Equal("Select a product image.", page.TextOf("ProductImageV"));
        Assert.Null(Db.Scalar("SELECT ProductID FROM tbl_Products WHERE ProductName = @n", ("@n", name)));
    }

    [Fact]
    public async Task AdminAddsModifiesAndDeletesAPaymentScannerServedAsAnImage()
    {
        var site = await Site.SignedIn("admin@rennelin.local", "Admin@123");
        string name = "Scan " + Unique(), other = NewScanner();
        var page = await site.PostBack(await site.Get("/User/AddPaymentScanner"),
            new() { ["ScannerName"] = name, ["uxIPIID"] = "shop@upi", ["SelectedScanner"] = Png }, "btnAdd");
        Assert.Contains("New scanner added successfully.", page.Html);
        Assert.Contains("shop@upi", page.Html);
        string id = Db.Scalar("SELECT PaymentScannerId FROM tbl_PaymentScanner WHERE Name = @n", ("@n", name)).ToString();
        var image = await site.Get("/User/GetImage?source=PaymentScanner&id=" + id);
        Assert.Equal(Convert.FromBase64String(Png), image.Bytes);
        // Editing another scanner shows that scanner's UPI id.
        page = await site.PostBack(page, button: RowButton(page, $"id={other}'", "btnEdit"));
        // NewScanner seeds every helper scanner with x@upi, so this value proves the edit form
        // loaded the other scanner and not the one just added.
        Assert.Equal("x@upi", page.ValueOf(page.NameOf("uxIPIID")));

        page = await site.PostBack(page, button: RowButton(page, name, "btnEdit"));
        Assert.Equal(name, page.ValueOf(page.NameOf("ScannerName")));
        Assert.Equal(Png, page.ValueOf(page.NameOf("SelectedScanner")));
        // Only the name and UPI id change; SelectedScanner keeps the value the edit postback
        // filled in.
        page = await site.PostBack(page, new() { ["ScannerName"] = name + "b", ["uxIPIID"] = "new@upi" }, "btnModify");
        Assert.Contains("Scanner modified successfully.", page.Html);
        Assert.Equal("new@upi", Db.Scalar("SELECT UPIID FROM tbl_PaymentScanner WHERE PaymentScannerId = " + id));

        page = await site.PostBack(page, button: RowButton(page, name + "b", "btnDelete"));
        Assert.Contains("Scanner deleted successfully.", page.Html);
        Assert.Null(Db.Scalar("SELECT Name FROM tbl_PaymentScanner WHERE PaymentScannerId = " + id));
    }

    [Fact]
    public async Task MemberSeesTheProductsHandedToThePageScript()
    {
        string name = "Prod " + Unique();
        int id = NewProduct(name, 99.5m);
        var page = await (await Site.SignedIn("member@rennelin.local", "Member@123")).Get("/User/Product");
        // The product list is embedded as JSON for the page script, with Price rendered as 99.50
        // although it was stored as 99.5.
        Assert.Contains($"{{\"ProductID\":{id},\"ProductName\":\"{name}\",\"Price\":99.50,", page.Html);
        Assert.Contains("localStorage.setItem('cart'", page.Html);
    }

    [Fact]
    public async Task MemberBuysTheCartThroughThePaymentView()
    {
        var (member, email) = NewMember();
        int p1 = NewProduct("Prod " + Unique(), 120m), p2 = NewProduct("Prod " + Unique(), 45.5m);
        var site = await Site.SignedIn(email, "Member@123");
        var page = await site.Get("/User/ViewCart");
        // Before Buy Now the cart page has no payment fields.
        Assert.DoesNotContain("UTRNumber", page.Html);
        // Cart total is 120 × 2 + 45.5 × 1 = 285.5, which is the Amount checked below.
        string cart = $"[{{\"ProductId\":{p1},\"ProductName\":\"A\",\"Price\":120,\"Quantity\":2}},{{\"ProductId\":{p2},\"ProductName\":\"B\",\"Price\":45.5,\"Quantity\":1}}]";
        page = await site.PostBack(page, new() { ["hfCartData"] = cart }, "btnBuyNow");
        // The payment view switches the form to multipart so that the screenshot can be uploaded.
        Assert.Contains("multipart/form-data", page.Html);

        string utr = "UTR" + Unique();
        // The bytes and content type match the later accepted upload; only the .pdf file name
        // differs, and the test expects it to be refused with no transaction row created.
        var refused = await PostWithFile(site, page, new() { ["UTRNumber"] = utr }, "PaymentSS", "Activate", "receipt.pdf");
        Assert.Contains("showMessage('error', 'Invalid file type.')", refused.Html);
        Assert.Null(Db.Scalar("SELECT Amount FROM tbl_PreAppTransaction WHERE UTRNumber = @u", ("@u", utr)));
        page = await PostWithFile(site, page, new() { ["UTRNumber"] = utr }, "PaymentSS", "Activate");
        Assert.Contains("Order placed and payment details submitted successfully!", page.Html);
        // A successful order clears the browser-side cart kept in localStorage.
        Assert.Contains("localStorage.clear();", page.Html);
        Assert.Equal(285.5m, Convert.ToDecimal(Db.Scalar("SELECT Amount FROM tbl_PreAppTransaction WHERE UTRNumber = @u AND UserAccountId = @m", ("@u", utr), ("@m", member))));
        // Each cart line becomes one detail row; GROUP_CONCAT ordered by ProductId gives
        // "p1:2,p2:1".
        Assert.Equal($"{p1}:2,{p2}:1", Db.Scalar(
            "SELECT GROUP_CONCAT(d.ProductId, ':', d.Quantity ORDER BY d.ProductId) FROM tbl_PreAppTransactionDetails d JOIN tbl_PreAppTransaction t ON t.PreAppTransactionId = d.PreAppTransactionId WHERE t.UTRNumber = @u", ("@u", utr)));
    }

    [Fact]
    public async Task OrderHistoryShowsOnlyTheMembersOwnOrdersWithDeliveryStatus()
    {
        var (member, email) = NewMember();
        var (other, _) = NewMember();
        string mine = NewOrder(member, "Dispatched", 310m), theirs = NewOrder(other, "Pending", 20m);
        // Angle brackets in the address must come back HTML-encoded in the table cell.
        Db.Run("UPDATE tbl_UserAccount SET Address = 'Plot 5 <near temple>' WHERE UserAccountId = @m", ("@m", member));
        var page = await (await Site.SignedIn(email, "Member@123")).Get("/User/OrderDetails");
        Assert.Contains("<td class='nowrap'>Plot 5 &lt;near temple&gt;</td>", page.Html);
        // The status badge must follow this order's View Order button in the same row; the pattern
        // allows any whitespace between the tags.
        Assert.Matches($"showOrderDetailsPopup\\({mine}\\)'>\\s*View Order\\s*</button>\\s*</ td>\\s*<td><span class='status-badge pending'>Dispatched</span>", page.Html);
        Assert.Contains("310.00", page.Html);
        // The other member's order id must not appear in any popup call.
        Assert.DoesNotContain($"showOrderDetailsPopup({theirs})", page.Html);
    }

    [Fact]
    public async Task TransportStatusListsEveryMembersOrdersFilteredByDelivery()
    {
        var (m1, _) = NewMember();
        var (m2, _) = NewMember();
        string dispatched = NewOrder(m1, "Dispatched", 50m), delivered = NewOrder(m2, "Delivered", 60m);
        var site = await Site.SignedIn("admin@rennelin.local", "Admin@123");
        var page = await site.Get("/User/TransportStatus");
        // The dispatched order's row button stays enabled while the delivered one renders
        // disabled.
        Assert.Contains($"data-id='{dispatched}' >", page.Html);
        Assert.Contains($"data-id='{delivered}' disabled>", page.Html);

        // Changing Status posts back through __EVENTTARGET, the way an auto-postback dropdown
        // does, and filters the list to delivered orders.
        page = await site.PostBack(page, new() { ["Status"] = "Delivered" }, eventTarget: page.NameOf("Status"));
        Assert.Contains($"showOrderDetailsPopup({delivered})", page.Html);
        Assert.DoesNotContain($"showOrderDetailsPopup({dispatched})", page.Html);
    }

    [Fact]
    public async Task FranchiseBuysFromStockUntilThereIsTooLittle()
    {
        var (member, email) = NewMember();
        string name = "Prod " + Unique();
        int product = NewProduct(name, 80m);
        var (other, _) = NewMember();
        // The member holds 3 units and another franchise holds 5 of the same product, so the test
        // can check that only the buyer's stock changes.
        Db.Run("INSERT INTO tbl_FranchiseDetails (UserAccountId, ProductId, StockAvailable) VALUES (@m, @p, 3), (@o, @p, 5)", ("@m", member), ("@o", other), ("@p", product));
        var site = await Site.SignedIn(email, "Member@123");
        var page = await site.PostBack(await site.Get("/User/FranchisePanel"), button: "btnStock");
        page = await site.PostBack(page, button: RowButton(page, name, "btnIncrease"));
        // The quantity label starts at 1, so one increase shows 2.
        Assert.Matches("lblQty[^>]*>2</span>", page.Html);
        page = await site.PostBack(page, button: RowButton(page, name, "btnBuyNow"));
        Assert.Contains("\\u003cstrong\\u003eTotal:\\u003c/strong\\u003e ₹160.00", page.Html);
        page = await site.PostBack(page, button: "btnConfirmBuy");
        Assert.Contains("Purchase confirmed! Stock updated.", page.Html);
        // Stock falls from 3 to 1 and the other franchise keeps 5.
        Assert.Equal(1, Stock(member, product));
        Assert.Equal(5, Stock(other, product));

        page = await site.PostBack(page, button: RowButton(page, name, "btnIncrease"));
        page = await site.PostBack(page, button: RowButton(page, name, "btnBuyNow"));
        page = await site.PostBack(page, button: "btnConfirmBuy");
        // A second purchase of 2 against the 1 left is refused, and the stock stays at 1.
        Assert.Contains("Purchase failed. Not enough stock.", page.Html);
        Assert.Equal(1, Stock(member, product));
    }

    [Fact]
    public async Task FranchiseTransfersStockToAnotherFranchise()
    {
        var (from, email) = NewMember();
        var (to, _) = NewMember();
        int product = NewProduct("Prod " + Unique(), 10m), other = NewProduct("Prod " + Unique(), 10m);
        // The receiving franchise starts with a row for a different product only, so the transfer
        // must create its stock for this product.
        Db.Run("INSERT INTO tbl_FranchiseDetails (UserAccountId, ProductId, StockAvailable) VALUES (@f, @p, 5), (@t, @o, 1)",
            ("@f", from), ("@t", to), ("@p", product), ("@o", other));
        var site = await Site.SignedIn(email, "Member@123");
        var page = await site.PostBack(await site.Get("/User/FranchisePanel"), button: "btnTransfer");
        page = await site.PostBack(page, new()
        {
            ["ddlToFranchise"] = to.ToString(), ["ddlTransferProduct"] = product.ToString(), ["txtTransferQty"] = "2",
        }, "btnSubmitTransfer");
        // Moving 2 of 5 leaves 3 with the sender and gives 2 to the receiver.
        Assert.Contains("Stock transferred successfully!", page.Html);
        Assert.Equal(3, Stock(from, product));
        Assert.Equal(2, Stock(to, product));

        // The dropdown choices carry over from the previous postback; asking for 4 when 3 remain
        // is refused and neither stock changes.
        page = await site.PostBack(page, new() { ["txtTransferQty"] = "4" }, "btnSubmitTransfer");
        Assert.Contains("showMessage('error', 'Not enough stock to transfer.')", page.Html);
        Assert.Equal(3, Stock(from, product));
        Assert.Equal(2, Stock(to, product));
    }

    /// <summary>
    /// Eight hex characters of a fresh GUID, used to make names, UTRs and emails distinct.
    /// </summary>
    private static string Unique() => Guid.NewGuid().ToString("N")[..8];

    // The name of the button with this ID in the grid row whose text holds rowText.
    private static string RowButton(Page page, string rowText, string buttonId)
    {
        // Rows are matched lazily from <tr to the next </tr>; First throws if no row holds both
        // the text and the button ID.
        var row = Regex.Matches(page.Html, "<tr[\\s\\S]*?</tr>").First(m => m.Value.Contains(rowText) && m.Value.Contains(buttonId));
        // WebForms gives a grid button a name ending in $ followed by its ID, so the regex returns
        // the full posted name for that row's button.
        return Regex.Match(row.Value, "name=\"([^\"]*\\$" + buttonId + ")\"").Groups[1].Value;
    }

    private static async Task<Page> PostWithFile(Site site, Page page, Dictionary<string, string> typed, string fileField, string button,
        string fileName = "pay.png")
    {
        // Starts from every field already on the page so that hidden state posts back unchanged,
        // then overrides the typed values by control name.
        var fields = page.FormFields();
        foreach (var item in typed)
            fields[page.NameOf(item.Key)] = item.Value;
        // Adding the button's name to the form is what marks that button as clicked.
        fields[page.NameOf(button)] = button;
        var content = new MultipartFormDataContent();
        foreach (var field in fields)
            content.Add(new StringContent(field.Value), field.Key);
        // The uploaded file is always the Png bytes typed as image/png; only fileName varies
        // between calls.
        var file = new ByteArrayContent(Convert.FromBase64String(Png));
        file.Headers.ContentType = new MediaTypeHeaderValue("image/png");
        // The file part's field name is found the same way RowButton finds buttons, by the name
        // ending in $fileField.
        content.Add(file, Regex.Match(page.Html, "name=\"([^\"]*\\$" + fileField + ")\"").Groups[1].Value, fileName);
        return await Page.From(await site.Http.PostAsync(page.FormAction(), content));
    }

    private static (int Id, string Email) NewMember()
    {
        string u = Unique(), email = $"p{u}@test.local";
        // The password is copied from account 2, so the new member can sign in with the same
        // password as the seeded member.
        Db.Run("INSERT INTO tbl_UserAccount (UserId, FirstName, LastName, Email, PhoneNo, Password, RefBy, Role, Address, Pincode) " +
               "SELECT @u, 'Franchise', @u, @e, @ph, Password, 1, 'USER', 'Street 1', '411001' FROM tbl_UserAccount WHERE UserAccountId = 2",
            ("@u", "P" + u), ("@e", email), ("@ph", "8" + Random.Shared.NextInt64(100000000, 999999999)));
        return (Convert.ToInt32(Db.Scalar("SELECT UserAccountId FROM tbl_UserAccount WHERE Email = @e", ("@e", email))), email);
    }

    private static int NewProduct(string name, decimal price)
    {
        // Every helper product gets the same placeholder image path and a quantity of 10.
        Db.Run("INSERT INTO tbl_Products (ProductName, Price, ImagePath, Quantity) VALUES (@n, @p, '~/_ServerImages/ProductImg/none.png', 10)", ("@n", name), ("@p", price));
        return Convert.ToInt32(Db.Scalar("SELECT ProductID FROM tbl_Products WHERE ProductName = @n", ("@n", name)));
    }

    private static string NewScanner()
    {
        string name = "Scan " + Unique();
        // The Scanner column takes the raw decoded bytes, which GetImage serves back.
        Db.Run("INSERT INTO tbl_PaymentScanner (Name, UPIID, Scanner) VALUES (@n, 'x@upi', @s)", ("@n", name), ("@s", Convert.FromBase64String(Png)));
        return Db.Scalar("SELECT PaymentScannerId FROM tbl_PaymentScanner WHERE Name = @n", ("@n", name)).ToString();
    }

    private static string NewOrder(int member, string delivery, decimal amount)
    {
        string utr = "UTR" + Unique();
        Db.Run("INSERT INTO tbl_PreAppTransaction (UserAccountId, Amount, UTRNumber, DeliveryStatus) VALUES (@m, @a, @u, @d)",
            ("@m", member), ("@a", amount), ("@u", utr), ("@d", delivery));
        // The order id is returned as a string because tests only embed it in expected HTML.
        return Db.Scalar("SELECT PreAppTransactionId FROM tbl_PreAppTransaction WHERE UTRNumber = @u", ("@u", utr)).ToString();
    }

    /// <summary>
    /// Reads one franchise's stock of one product.
    /// </summary>
    private static int Stock(int member, int product) => Convert.ToInt32(Db.Scalar(
        "SELECT StockAvailable FROM tbl_FranchiseDetails WHERE UserAccountId = @m AND ProductId = @p", ("@m", member), ("@p", product)));
}
