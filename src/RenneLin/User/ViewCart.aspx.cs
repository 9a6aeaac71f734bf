/*
 * Runs a two-step checkout for a cart that the browser keeps. Buy Now copies the cart JSON from
 * the hidden field into session and shows the payment view. Activate then checks the UTR number
 * and the screenshot, saves the image under ~/Uploads, turns the session cart into a table-valued
 * parameter and calls pr_BuyOrderDetails for the signed-in user. On success it empties the session
 * cart, the hidden field and the browser's localStorage and hides the view, so Buy Now must run
 * again before another order.
 */
using RenneLin.GARNEZOServices;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;

namespace RenneLin.User
{
    public partial class ViewCart : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Client script is expected to have written the cart into hfCartData as JSON. An empty
        /// value changes nothing. The JSON is kept in session because Activate_Click, on a later
        /// postback, reads the cart from there.
        /// </summary>
        protected void btnBuyNow_Click(object sender, EventArgs e)
        {
            try
            {
                string cartJson = hfCartData.Value;
                if (!string.IsNullOrEmpty(cartJson))
                {
                    Session["CartJson"] = cartJson;
                    MViewPaymentCart.ActiveViewIndex = 0;
                }
            }
            catch (Exception ex)
            {
                // Apostrophes are escaped because Alert places the text inside a single-quoted
                // JavaScript string, where a bare quote would end the literal.
                Alert(ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// ShowMessage and Alert register under the same type and key "alert". ScriptManager
        /// ignores a second registration with the same pair, so only the first message of a request
        /// reaches the browser.
        /// </summary>
        private void ShowMessage(string type, string msg)
        {
            string script = $"showMessage('{type}', '{msg}');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }

        private void Alert(string msg)
        {
            string script = $"alert('{msg}');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }

        protected void Activate_Click(object sender, EventArgs e)
        {
            try
            {

                if (string.IsNullOrWhiteSpace(UTRNumber.Value))
                {
                    ShowMessage("error", "Please enter UTR Number.");
                    return;
                }

                // ✅ File Validation
                if (!PaymentSS.HasFile)
                {
                    ShowMessage("error", "Please upload payment screenshot.");
                    return;
                }

                // ✅ Unique File Name
                string fileExtension = System.IO.Path.GetExtension(PaymentSS.FileName).ToLower();
                if (fileExtension != ".jpg" && fileExtension != ".jpeg" && fileExtension != ".png" && fileExtension != ".gif")
                {
                    ShowMessage("error", "Invalid file type.");
                    return;
                }
                // A GUID in "N" format is 32 hex digits without hyphens, giving names like
                // Payment_ plus 32 characters plus the extension, so uploads do not overwrite each
                // other.
                string fileName = "Payment_" + Guid.NewGuid().ToString("N") + fileExtension;

                // ✅ Folder Path
                string folderPath = Server.MapPath("~/Uploads/");
                string savePath = System.IO.Path.Combine(folderPath, fileName);

                if (!System.IO.Directory.Exists(folderPath))
                {
                    System.IO.Directory.CreateDirectory(folderPath);
                }

                // ✅ Save File
                PaymentSS.SaveAs(savePath);

                // Null when Buy Now was not clicked in this session or the session has expired.
                string cartJson = Session["CartJson"] as string;

                if (string.IsNullOrEmpty(cartJson))
                {
                    ShowMessage("error", "Cart session expired.");
                    return;
                }

                // ✅ TVP Table
                DataTable dtProducts = new DataTable();
                dtProducts.Columns.Add("ProductId", typeof(int));
                dtProducts.Columns.Add("Quantity", typeof(int));
                // Each array element must carry ProductId and Quantity; a missing key throws and
                // lands in the catch below. Convert.ToInt32 accepts whatever numeric type the
                // serializer produced, so [{"ProductId":5,"Quantity":2}] becomes one row (5, 2).
                foreach (var item in new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>>(cartJson))
                    dtProducts.Rows.Add(Convert.ToInt32(item["ProductId"]), Convert.ToInt32(item["Quantity"]));



                // ✅ DB Call
                using (SqlConnection con = new SqlConnection(
                    System.Configuration.ConfigurationManager.ConnectionStrings["ConString"].ConnectionString))
                {
                    using (SqlCommand cmd = new SqlCommand("pr_BuyOrderDetails", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        cmd.Parameters.AddWithValue("@p_UserAccountId",
                            AuthenticationHelper.CurrentUser().UserAccountId);

                        cmd.Parameters.AddWithValue("@p_Remark",
                            "PRODUCT-PURCHASE");

                        cmd.Parameters.AddWithValue("@p_ResultMessage",
                            "sssss");

                        cmd.Parameters.AddWithValue("@P_UTRNumber", UTRNumber.Value.ToString());

                        // Structured plus TypeName sends the DataTable as a table-valued parameter
                        // of the database type ProductIdListType. Its columns and their order have
                        // to match the two built above.
                        var p = cmd.Parameters.AddWithValue("@p_ProductList", dtProducts);
                        p.SqlDbType = System.Data.SqlDbType.Structured;
                        p.TypeName = "ProductIdListType";

                        con.Open();
                        cmd.ExecuteNonQuery();
                    }
                }

                // ✅ Cleanup
                Session.Remove("CartJson");
                // These removals run only after the procedure returned. On an exception the
                // session cart survives and Activate can be tried again.
                Session.Remove("CartItems");
                Session.Remove("CartTotalAmount");

                // Emptying the hidden field keeps a later Buy Now postback from resending the old
                // cart.
                hfCartData.Value = string.Empty;

                // Registered through ClientScript under its own key, so it is emitted alongside
                // the success message. localStorage.clear() wipes every key this origin stores,
                // not only the cart.
                ClientScript.RegisterStartupScript(
                    this.GetType(),
                    "ClearLocalStorage",
                    "localStorage.clear();",
                    true
                );

                ShowMessage("success", "Order placed and payment details submitted successfully!");
                MViewPaymentCart.ActiveViewIndex = -1;
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", "\\'"));
            }



        }

        protected void Back_Click(object sender, EventArgs e)
        {
            MViewPaymentCart.ActiveViewIndex = -1;
        }
    }
}
