/*
 * Code-behind for a franchise page whose MultiView switches among invoice, turnover, stock,
 * history, transfer and new-order panels. On the first request it fills the transfer dropdowns
 * from tbl_FranchiseDetails for the signed-in account. The stock panel loads rows through
 * pr_GetFranchiseDetails and keeps them in ViewState with a per-row Quantity; the grid's row
 * commands change that quantity or open a purchase modal. The modal's confirm button takes the
 * product and quantity that BuyNow left in two hidden fields, lowers the account's stock in the
 * database and reloads the grid. A transfer moves stock between two accounts in one SQL batch.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Configuration;
using RenneLin.GARNEZOServices;

namespace RenneLin.User
{
    public partial class FranchisePanel : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request lets the dropdowns keep their items and selections
            // in view state across postbacks; rebinding here would reset the chosen recipient and
            // product before btnSubmitTransfer_Click reads them.
            if (!IsPostBack)
            {
                // Index 0 is the first view in the MultiView, which stays visible until a menu
                // button picks another.
                mvFranchise.ActiveViewIndex = 0;
                BindToFranchiseDropdown();
                BindFromFranchiseDropdown();
                BindProductDropdown();
            }
        }

        protected void ShowView(int index)
        {
            mvFranchise.ActiveViewIndex = index;
        }

        protected void btnInvoice_Click(object sender, EventArgs e)
        {
            mvFranchise.SetActiveView(vwInvoice);
        }

        protected void btnTurnover_Click(object sender, EventArgs e)
        {
            mvFranchise.SetActiveView(vwTurnover);
        }

        protected void btnStock_Click(object sender, EventArgs e)
        {
            mvFranchise.SetActiveView(vwStock);
            // The stock grid is reloaded from the database each time this panel is opened, which
            // also resets every row's Quantity to 1.
            BindGrid();
        }

        protected void btnHistory_Click(object sender, EventArgs e)
        {
            mvFranchise.SetActiveView(vwHistory);
        }

        protected void btnTransfer_Click(object sender, EventArgs e)
        {
            mvFranchise.SetActiveView(vwTransfer);
        }

        protected void btnNewOrder_Click(object sender, EventArgs e)
        {
            mvFranchise.SetActiveView(vwNewOrder);
        }

        protected void btnCommission_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Loads the account's franchise stock rows through pr_GetFranchiseDetails in mode 1 and
        /// gives every row a Quantity of 1. The table is saved in ViewState because
        /// gvStock_RowCommand changes quantities and reads the selected row from that copy on later
        /// postbacks, not from the database.
        /// </summary>
        private void BindGrid()
        {
            string connString = System.Configuration.ConfigurationManager.ConnectionStrings["ConString"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(connString))
            {
                using (SqlCommand cmd = new SqlCommand("pr_GetFranchiseDetails", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.AddWithValue("@P_Mode", 1);

                    cmd.Parameters.AddWithValue("@p_UserAccountId", AuthenticationHelper.CurrentUser().UserAccountId);

                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    DataTable dt = new DataTable();
                    // Fill opens and closes the connection itself, so no explicit Open is needed
                    // here.
                    da.Fill(dt);

                    // The column is added only when the procedure does not already return one;
                    // either way every row is then set to 1 below.
                    if (!dt.Columns.Contains("Quantity"))
                        dt.Columns.Add("Quantity", typeof(int));

                    foreach (DataRow row in dt.Rows)
                    {
                        row["Quantity"] = 1;
                    }

                    ViewState["StockData"] = dt;
                    gvStock.DataSource = dt;
                    gvStock.DataBind();
                }
            }
        }

        /// <summary>
        /// Lists every other account that has rows in tbl_FranchiseDetails as a possible transfer
        /// recipient; DISTINCT merges an account's several product rows into one entry.
        /// </summary>
        private void BindToFranchiseDropdown()
        {
            string connString = System.Configuration.ConfigurationManager.ConnectionStrings["ConString"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(connString))
            {
                string query = @"SELECT DISTINCT a.UserAccountId, b.FirstName + ' ' + b.LastName AS Name
                         FROM tbl_FranchiseDetails a
                         INNER JOIN tbl_UserAccount b ON a.UserAccountId = b.UserAccountId
                         WHERE a.UserAccountId <> @UserAccountId";

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {

                    int currentFranchiseId = AuthenticationHelper.CurrentUser().UserAccountId; // Get Current Login's UserAccountId

                    cmd.Parameters.AddWithValue("@UserAccountId", currentFranchiseId);

                    try
                    {
                        conn.Open();
                        SqlDataReader dr = cmd.ExecuteReader();

                        ddlToFranchise.DataSource = dr;
                        ddlToFranchise.DataTextField = "Name";
                        ddlToFranchise.DataValueField = "UserAccountId";
                        ddlToFranchise.DataBind();

                        // The placeholder's empty value parses to 0 in btnSubmitTransfer_Click,
                        // which stops the transfer before any SQL runs.
                        ddlToFranchise.Items.Insert(0, new ListItem("-- Select --", ""));
                    }
                    catch (Exception ex)
                    {
                        // Failures go to the client-side showMessage function; the text is
                        // JavaScript-encoded because it is placed inside a single-quoted script
                        // string.
                        ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Same query as the recipient list but limited to the signed-in account, so this list has
        /// at most one entry and no placeholder. The transfer takes the sender from the login, not
        /// from this dropdown.
        /// </summary>
        private void BindFromFranchiseDropdown()
        {
            string connString = System.Configuration.ConfigurationManager.ConnectionStrings["ConString"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(connString))
            {
                string query = @"SELECT DISTINCT a.UserAccountId, b.FirstName + ' ' + b.LastName AS Name
                         FROM tbl_FranchiseDetails a
                         INNER JOIN tbl_UserAccount b ON a.UserAccountId = b.UserAccountId
                         WHERE a.UserAccountId = @UserAccountId";

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {

                    int currentFranchiseId = AuthenticationHelper.CurrentUser().UserAccountId; // Get Current Login's UserAccountId

                    cmd.Parameters.AddWithValue("@UserAccountId", currentFranchiseId);

                    try
                    {
                        conn.Open();
                        SqlDataReader dr = cmd.ExecuteReader();

                        ddlFromFranchise.DataSource = dr;
                        ddlFromFranchise.DataTextField = "Name";
                        ddlFromFranchise.DataValueField = "UserAccountId";
                        ddlFromFranchise.DataBind();
                    }
                    catch (Exception ex)
                    {
                        ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
                    }
                }
            }
        }
        /// <summary>
        /// Lists the products the signed-in account holds in tbl_FranchiseDetails, with ProductId
        /// as the value the transfer parses.
        /// </summary>
        private void BindProductDropdown()
        {
            string connString = System.Configuration.ConfigurationManager.ConnectionStrings["ConString"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(connString))
            {
                string query = @"select a.ProductId, b.ProductName, StockAvailable from tbl_FranchiseDetails a inner join tbl_Products b on a.ProductId = b.ProductID
                         Where UserAccountId = @UserAccountId";
                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    int currentFranchiseId = AuthenticationHelper.CurrentUser().UserAccountId; // Get Current Login's UserAccountId

                    cmd.Parameters.AddWithValue("@UserAccountId", currentFranchiseId);

                    try
                    {
                        conn.Open();
                        SqlDataReader dr = cmd.ExecuteReader();

                        ddlTransferProduct.DataSource = dr;
                        ddlTransferProduct.DataTextField = "ProductName";
                        ddlTransferProduct.DataValueField = "ProductId";
                        ddlTransferProduct.DataBind();

                        ddlTransferProduct.Items.Insert(0, new ListItem("-- Select --", ""));
                    }
                    catch (Exception ex)
                    {
                        ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Moves a quantity of one product from the signed-in account to the account chosen in
        /// ddlToFranchise.
        /// </summary>
        protected void btnSubmitTransfer_Click(object sender, EventArgs e)
        {
            int fromUserId = AuthenticationHelper.CurrentUser().UserAccountId;
            // TryParse leaves 0 on failure, so an empty selection or non-numeric text is caught by
            // the check below.
            int.TryParse(ddlToFranchise.SelectedValue, out int toUserId);
            int.TryParse(txtTransferQty.Text, out int quantity);
            int.TryParse(ddlTransferProduct.SelectedValue, out int productId);

            // Example: a quantity of "abc" parses to 0, and the method returns without writing
            // anything or showing a message.
            if (toUserId == 0 || quantity <= 0 || productId == 0)
            {
                return;
            }

            string connString = System.Configuration.ConfigurationManager.ConnectionStrings["ConString"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(connString))
            {
                // The batch changes rows only when the sender's row for the product holds at least
                // the quantity. It then raises the receiver's row, or creates one with
                // PreAppTransactionId 0 when the receiver has none. Example: sender 10, quantity 4
                // leaves the sender 6 and gives the receiver its old stock plus 4, or a new row
                // holding 4.
                string transferQuery = @"
                    -- Only a sender holding enough stock transfers
                    IF EXISTS (
                        SELECT 1 FROM tbl_FranchiseDetails 
                        WHERE UserAccountId = @FromUserId AND ProductId = @ProductId AND StockAvailable >= @Quantity
                    )
                    BEGIN
                    UPDATE tbl_FranchiseDetails 
                    SET StockAvailable = StockAvailable - @Quantity 
                    WHERE UserAccountId = @FromUserId AND ProductId = @ProductId;

                    -- Add to receiver if record exists
                    IF EXISTS (
                        SELECT 1 FROM tbl_FranchiseDetails 
                        WHERE UserAccountId = @ToUserId AND ProductId = @ProductId
                    )
                    BEGIN
                        UPDATE tbl_FranchiseDetails 
                        SET StockAvailable = StockAvailable + @Quantity 
                        WHERE UserAccountId = @ToUserId AND ProductId = @ProductId;
                    END
                    ELSE
                    BEGIN
                        INSERT INTO tbl_FranchiseDetails (UserAccountId, PreAppTransactionId, ProductId, StockAvailable)
                        VALUES (@ToUserId, 0, @ProductId, @Quantity);
                    END
                    END";

                using (SqlCommand cmd = new SqlCommand(transferQuery, conn))
                {
                    cmd.Parameters.AddWithValue("@Quantity", quantity);
                    cmd.Parameters.AddWithValue("@FromUserId", fromUserId);
                    cmd.Parameters.AddWithValue("@ToUserId", toUserId);
                    cmd.Parameters.AddWithValue("@ProductId", productId);

                    try
                    {
                        conn.Open();
                        // ExecuteNonQuery adds up the rows changed by the batch, normally 2 on
                        // success; when the stock check fails no statement runs, so the value is
                        // not positive.
                        int rows = cmd.ExecuteNonQuery();
                        if (rows <= 0)
                        {
                            ShowMessage("error", "Not enough stock to transfer.");
                            return;
                        }
                        ShowMessage("success", "Stock transferred successfully!");
                    }
                    catch (Exception ex)
                    {
                        ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Confirms the purchase shown in the order modal, using the product id and quantity that
        /// the BuyNow command stored in the hidden fields.
        /// </summary>
        protected void btnConfirmBuy_Click(object sender, EventArgs e)
        {
            string connString = System.Configuration.ConfigurationManager.ConnectionStrings["ConString"].ConnectionString;
            // int.Parse throws if a hidden field is empty or not numeric, and this handler has no
            // catch.
            int productId = int.Parse(hfSelectedProductId.Value);
            int qty = int.Parse(hfSelectedQuantity.Value);

            using (SqlConnection conn = new SqlConnection(connString))
            {
                // The WHERE clause makes the decrease conditional within one statement: with 5 in
                // stock, a quantity of 3 leaves 2, while 6 or 0 changes no row.
                string query = "UPDATE tbl_FranchiseDetails SET StockAvailable = StockAvailable - @Quantity WHERE UserAccountId = @UserAccountId AND ProductId = @ProductId AND @Quantity > 0 AND StockAvailable >= @Quantity";

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@UserAccountId", AuthenticationHelper.CurrentUser().UserAccountId);
                    cmd.Parameters.AddWithValue("@ProductId", productId);
                    cmd.Parameters.AddWithValue("@Quantity", qty);

                    conn.Open();
                    int rows = cmd.ExecuteNonQuery();

                    // Zero rows means there is no matching row or not enough stock; the alert also
                    // hides the modal, and the grid is not rebound.
                    if (rows == 0)
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "StockFail",
                            " alert('❌ Purchase failed. Not enough stock.'); document.getElementById('orderDetailsModal').style.display = 'none';", true);
                        return;
                    }
                }
            }

            // Success: Reload stock grid and popup
            BindGrid();
            // The startup script runs after the page reloads, so the modal opened by BuyNow is
            // hidden again on the refreshed page, whose quantities BindGrid has just reset to 1.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "SuccessAlert",
                "alert('✅ Purchase confirmed! Stock updated.'); document.getElementById('orderDetailsModal').style.display = 'none';", true);
        }


        /// <summary>
        /// Handles the grid's quantity buttons and BuyNow. CommandArgument is used as the row index
        /// into the ViewState table; a missing table or an index past its last row ends the
        /// handler.
        /// </summary>
        protected void gvStock_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            int rowIndex = Convert.ToInt32(e.CommandArgument);
            DataTable dt = ViewState["StockData"] as DataTable;

            if (dt == null || rowIndex >= dt.Rows.Count) return;

            if (e.CommandName == "IncreaseQty")
            {
                int currentQty = Convert.ToInt32(dt.Rows[rowIndex]["Quantity"]);
                dt.Rows[rowIndex]["Quantity"] = currentQty + 1;
            }
            else if (e.CommandName == "DecreaseQty")
            {
                int currentQty = Convert.ToInt32(dt.Rows[rowIndex]["Quantity"]);
                // Quantity never drops below 1; gvStock_RowDataBound also disables the decrease
                // button at 1.
                if (currentQty > 1)
                    dt.Rows[rowIndex]["Quantity"] = currentQty - 1;
            }
            else if (e.CommandName == "BuyNow")
            {
                DataRow row = dt.Rows[rowIndex];
                string productName = row["ProductName"].ToString();
                string quantity = row["Quantity"].ToString();
                string price = row["Price"].ToString();
                string totalstock = row["StockAvailable"].ToString();

                // These hidden fields carry the selection to btnConfirmBuy_Click on the next
                // postback.
                hfSelectedProductId.Value = row["ProductId"].ToString();
                hfSelectedQuantity.Value = row["Quantity"].ToString();

                // Total is quantity times price with two decimals: quantity 3 and price 150 give
                // 450.00. Of the values shown, only the product name is HTML-encoded.
                string detailsHtml = $@"
            <p><strong>Product:</strong> {HttpUtility.HtmlEncode(productName)}</p>
            <p><strong>Quantity:</strong> {quantity}</p>
            <p><strong>Price:</strong> ₹{price}</p>
            <p><strong>Available Stock:</strong> {totalstock}</p>
            <p><strong>Total:</strong> ₹{Convert.ToDecimal(quantity) * Convert.ToDecimal(price):N2}</p>
        ";

                // The whole HTML block is JavaScript-encoded because it is placed in a
                // single-quoted string assigned to innerHTML.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "ShowPopup", $@"
            document.getElementById('orderDetailsContent').innerHTML = '{HttpUtility.JavaScriptStringEncode(detailsHtml)}';
            document.getElementById('orderDetailsModal').style.display = 'block';
        ", true);

            }

            // Saving and rebinding after every command keeps the ViewState copy and the grid in
            // step with the changed quantity.
            ViewState["StockData"] = dt;
            gvStock.DataSource = dt;
            gvStock.DataBind();
        }

        /// <summary>
        /// Runs for each bound row; header and footer rows are skipped because they have no
        /// quantity label.
        /// </summary>
        protected void gvStock_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                Button btnDecrease = (Button)e.Row.FindControl("btnDecrease");
                Label lblQty = (Label)e.Row.FindControl("lblQty");
                // int.Parse relies on lblQty holding the row's numeric Quantity.
                int qty = int.Parse(lblQty.Text);
                btnDecrease.Enabled = qty > 1;
            }
        }

        private void Alert(string msg)
        {
            string script = "alert('" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }

        /// <summary>
        /// Alert and ShowMessage both register under the key "alert", and ScriptManager keeps only
        /// the first script registered for a given type and key, so at most one of them appears per
        /// response.
        /// </summary>
        private void ShowMessage(string type, string msg)
        {
            string script = "showMessage('" + type + "', '" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }

    }
}
