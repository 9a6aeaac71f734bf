/*
 * Admin page that keeps a product catalogue in tbl_Products. It lists products in a grid and adds,
 * edits and deletes them, saving each product image as a file under ~/_ServerImages/ProductImg/
 * while the table keeps only the file's virtual path. The image moves between browser and server
 * as a base64 string in the SelectedProductImage hidden field, both when the user picks one and
 * when EditProduct loads a saved one back for preview. EditProduct stores the row id in ViewState
 * and swaps the Add button for Modify. A successful Add or Modify, and Cancel, call ClearAll to
 * return to add mode. Each handler catches its errors and reports them through ShowMessage.
 */
using RenneLin.GARNEZOServices;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;

namespace RenneLin.User
{
    public partial class AddProduct : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // The grid and dropdown are bound only on the first request. On postbacks their
                // items come back from view state, so rebinding here would reset the user's
                // dropdown choice and grid state.
                if (!IsPostBack)
                {
                    LoadProducts();
                    LoadPaymentScanner();
                }
            }
            catch (Exception ex)
            {
                // JavaScriptStringEncode escapes quotes and line breaks so the message can sit
                // inside the single-quoted literal that ShowMessage builds.
                ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
            }
        }
        private void LoadPaymentScanner()
        {
            try
            {
                DataAccess d = new DataAccess();
                var ds = d.Execute("select PaymentScannerId, Name from tbl_PaymentScanner");
                uxPaymentScanner.DataSource = ds.Tables[0];
                uxPaymentScanner.DataTextField = "Name";
                uxPaymentScanner.DataValueField = "PaymentScannerId";
                uxPaymentScanner.DataBind();

                // The placeholder is inserted after DataBind, because binding replaces the item
                // list. Its empty value is what the insert and update send when no scanner is
                // picked.
                uxPaymentScanner.Items.Insert(0, new System.Web.UI.WebControls.ListItem("-- Select --", ""));
            }
            catch (Exception ex)
            {
                ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
            }
        }
        protected void IsComboProduct_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
            }
        }
        /// <summary>
        /// Adds a product. The image check runs before page validation, so a missing image alone
        /// shows ProductImageV and stops the handler, even when other fields are also invalid.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                byte[] imageBytes = null;
                if (string.IsNullOrEmpty(SelectedProductImage.Value))
                {
                    ProductImageV.Visible = true;
                    return;
                }
                else
                {
                    ProductImageV.Visible = false;
                }

                // A value that is not valid base64 throws FormatException here. The catch below
                // turns that into an error message, and nothing is written to disk or the
                // database.
                imageBytes = Convert.FromBase64String(SelectedProductImage.Value);

                if (this.IsValid)
                {


                    // Save product image to server
                    string rootFolder = Server.MapPath("~/_ServerImages/ProductImg/");
                    if (!Directory.Exists(rootFolder))
                        Directory.CreateDirectory(rootFolder);

                    // A GUID in "N" format gives 32 hex digits, so every save gets a new file name
                    // and never overwrites an existing image. The .png extension is used whatever
                    // the uploaded format is.
                    string fileName = Guid.NewGuid().ToString("N") + ".png";
                    // The virtual "~/..." path is what goes into ImagePath. Readers turn it back
                    // into a disk path with Server.MapPath or into a URL with ResolveUrl.
                    string virtualImagePath = "~/_ServerImages/ProductImg/" + fileName;
                    string physicalImagePath = Server.MapPath(virtualImagePath);

                    // The file is written before the insert. If the insert then throws, the file
                    // stays on disk with no row pointing to it.
                    File.WriteAllBytes(physicalImagePath, imageBytes);

                    // Insert product in DB
                    string productSql = @"INSERT INTO tbl_Products (PaymentScannerId,ProductName, Price, Quantity, ImagePath, Description,IsComboCourse,AboutProduct,SrNo) 
                     VALUES (@paymentscannerid,@ProductName, @Price, @Quantity, @ImagePath, @Description,@IsComboProduct,@aboutproduct,@SrNo)";

                    Dictionary<string, object> dict = new Dictionary<string, object>
                    {
                        { "@ProductName", ProductName.Text },
                        { "@Price", Price.Text },
                        { "@Quantity", Quantity.Text },
                        { "@paymentscannerid", uxPaymentScanner.Text },
                        { "@ImagePath", virtualImagePath },
                        { "@Description", Description.Text },
                        { "@IsComboProduct", IsComboProduct.Checked },
                        { "@aboutproduct", hdnAboutProduct.Value },
                        {"@SrNo",SrNo.Text},
                    };

                    DataAccess d = new DataAccess();
                    d.ExecuteNonQuery(productSql, dict);

                    ShowMessage("success", "New product added successfully.");
                    // ClearAll resets the form to add mode, and LoadProducts rebinds the grid so
                    // the new row shows at once.
                    ClearAll();
                    LoadProducts();

                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
            }
        }
        /// <summary>
        /// Saves an edited product. The EditProduct command must run first: it sets
        /// ViewState["ProductId"] and puts the current image into the hidden field. For that reason
        /// a new image file is written on every modify, even when the user kept the same picture.
        /// </summary>
        protected void btnModify_Click(object sender, EventArgs e)
        {
            try
            {
                byte[] imageBytes = null;
                if (string.IsNullOrEmpty(SelectedProductImage.Value))
                {
                    ProductImageV.Visible = true;
                    return;
                }
                else
                {
                    ProductImageV.Visible = false;
                }

                imageBytes = Convert.FromBase64String(SelectedProductImage.Value);

                if (this.IsValid)
                {
                    // Save new product image
                    string rootFolder = Server.MapPath("~/_ServerImages/ProductImg/");
                    if (!Directory.Exists(rootFolder))
                        Directory.CreateDirectory(rootFolder);

                    string fileName = Guid.NewGuid().ToString("N") + ".png";
                    string virtualImagePath = "~/_ServerImages/ProductImg/" + fileName;
                    string physicalImagePath = Server.MapPath(virtualImagePath);

                    // The new file is written under a fresh name, so the old file is still in
                    // place if anything before the update fails.
                    File.WriteAllBytes(physicalImagePath, imageBytes);

                    // Read the old image path, then update product details (and ImagePath) in DB
                    string selectSql = string.Format("SELECT ImagePath FROM tbl_Products WHERE ProductId = {0}", ViewState["ProductId"]);

                    string productSql = @"
                    Update tbl_Products 
                    Set ProductName = @ProductName,
                        Price = @Price,
                        Quantity = @Quantity,
                        ImagePath = @ImagePath,
                        PaymentScannerId = @paymentscannerid,
                        Description = @Description,
                        IsComboCourse = @IsComboProduct,
                        AboutProduct = @aboutproduct,
                        SrNo = @SrNo
                    WHERE ProductId = @ProductId";

                    Dictionary<string, object> dict = new Dictionary<string, object>
                    {
                        { "@ProductName", ProductName.Text },
                        { "@Price", Price.Text },
                        { "@Quantity", Quantity.Text },
                        { "@ImagePath", virtualImagePath },
                        { "@paymentscannerid", uxPaymentScanner.SelectedValue },
                        { "@Description", Description.Text },
                        { "@IsComboProduct", Convert.ToInt16(IsComboProduct.Checked) },
                        { "@aboutproduct", hdnAboutProduct.Value },
                        { "@SrNo", SrNo.Text },
                        { "@ProductId", ViewState["ProductId"] },
                    };

                    DataAccess d = new DataAccess();

                    DataSet ds = d.Execute(selectSql);
                    d.ExecuteNonQuery(productSql, dict);

                    // The old file is deleted only after the update succeeded and only when a
                    // non-empty path was stored. A row with a null or empty ImagePath leaves
                    // nothing to delete.
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0
                && ds.Tables[0].Rows[0]["ImagePath"] != DBNull.Value
                && ds.Tables[0].Rows[0]["ImagePath"] != null
                && !string.IsNullOrEmpty(ds.Tables[0].Rows[0]["ImagePath"].ToString()))
                    {
                        string existingImagePath = ds.Tables[0].Rows[0]["ImagePath"].ToString();
                        string physicalExistingImagePath = Server.MapPath(existingImagePath);

                        if (File.Exists(physicalExistingImagePath))
                            File.Delete(physicalExistingImagePath);
                    }
                    ShowMessage("success", "Product modified successfully.");
                    ClearAll();
                    LoadProducts();

                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
            }
        }
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                ClearAll();
            }
            catch (Exception ex)
            {
                ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
            }
        }
        /// <summary>
        /// Returns the form to add mode: all inputs, including the base64 image, are emptied, the
        /// image warning is hidden and Add is shown in place of Modify. ViewState["ProductId"] is
        /// left as it is.
        /// </summary>
        private void ClearAll()
        {

            // The chained assignment sets every listed text and hidden value to string.Empty.
            SelectedProductImage.Value = ProductName.Text = Price.Text = Quantity.Text = Description.Text = SrNo.Text = hdnAboutProduct.Value = string.Empty;
            IsComboProduct.Checked = false;
            ProductImageV.Visible = false;
            btnAdd.Visible = true;
            btnModify.Visible = false;
        }
        /// <summary>
        /// Handles the grid's row buttons. For EditProduct and DeleteProduct the CommandArgument is
        /// the product id, and for ViewImage it is the image path.
        /// </summary>
        protected void ProductList_RowCommand(object sender, System.Web.UI.WebControls.GridViewCommandEventArgs e)
        {
            try
            {
                if (e.CommandName == "EditProduct" || e.CommandName == "DeleteProduct" || e.CommandName == "ViewImage")
                {
                    if (e.CommandName == "EditProduct")
                    {
                        int productId = Convert.ToInt32(e.CommandArgument);
                        btnAdd.Visible = false;
                        ViewState["ProductId"] = productId;

                        string physicalImagePath = null;
                        byte[] imageBytes = null;
                        string base64Image = null;

                        DataAccess d = new DataAccess();
                        // IsComboCourse is aliased to IsComboProduct, which the checkbox code
                        // below reads.
                        var dsProduct = d.Execute(string.Format(@"select ProductID, ProductName, Price, ImagePath, Description, Quantity, IsComboCourse IsComboProduct, AboutProduct,PaymentScannerId, SrNo from tbl_Products where ProductId = {0}", productId));

                        if (dsProduct != null && dsProduct.Tables.Count > 0 && dsProduct.Tables[0].Rows.Count > 0)
                        {
                            ProductName.Text = dsProduct.Tables[0].Rows[0]["ProductName"].ToString();
                            Quantity.Text = dsProduct.Tables[0].Rows[0]["Quantity"].ToString();
                            Description.Text = dsProduct.Tables[0].Rows[0]["Description"].ToString();
                            // The price is shown with two decimals, for example 12.5 becomes
                            // "12.50".
                            Price.Text = Convert.ToDecimal(dsProduct.Tables[0].Rows[0]["Price"]).ToString("0.00");
                            SrNo.Text = dsProduct.Tables[0].Rows[0]["SrNo"].ToString();
                            physicalImagePath = Server.MapPath(dsProduct.Tables[0].Rows[0]["ImagePath"].ToString());
                            // FindByValue returns null for an id that is not in the list.
                            // IndexOf(null) then gives -1, and a SelectedIndex of -1 clears the
                            // selection.
                            uxPaymentScanner.SelectedIndex = uxPaymentScanner.Items.IndexOf(uxPaymentScanner.Items.FindByValue(dsProduct.Tables[0].Rows[0]["PaymentScannerId"].ToString()));

                            // The stored image is loaded back as base64 so the page can preview it
                            // and so Modify has an image to save again. When the file is gone the
                            // field is cleared, and Modify will then ask for a new image.
                            if (File.Exists(physicalImagePath))
                            {
                                imageBytes = File.ReadAllBytes(physicalImagePath);
                                base64Image = Convert.ToBase64String(imageBytes);
                                SelectedProductImage.Value = base64Image;
                            }
                            else
                            {
                                SelectedProductImage.Value = null;
                            }

                            // Combo Checkbox
                            if (Convert.ToBoolean(dsProduct.Tables[0].Rows[0]["IsComboProduct"]))
                            {
                                IsComboProduct.Checked = true;
                            }
                            else
                            {
                                IsComboProduct.Checked = false;
                            }

                            hdnAboutProduct.Value = dsProduct.Tables[0].Rows[0]["AboutProduct"].ToString();
                        }

                        // Modify is shown even when no row matched the id. In that case the form
                        // keeps whatever it held before.
                        btnModify.Visible = true;
                    }
                    else if (e.CommandName == "DeleteProduct")
                    {
                        int productId = Convert.ToInt32(e.CommandArgument);

                        DataAccess d = new DataAccess();
                        // The two statements run as one batch. The SELECT returns the image path
                        // as the first result set before the DELETE removes the row, so the file
                        // can still be found afterwards.
                        var ds = d.Execute(string.Format(@"SELECT ImagePath FROM tbl_Products WHERE ProductId = {0};
                                            delete from tbl_Products where ProductId = {1}", productId, productId));

                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0
                    && ds.Tables[0].Rows[0]["ImagePath"] != DBNull.Value
                    && ds.Tables[0].Rows[0]["ImagePath"] != null
                    && !string.IsNullOrEmpty(ds.Tables[0].Rows[0]["ImagePath"].ToString()))
                        {
                            string existingImagePath = ds.Tables[0].Rows[0]["ImagePath"].ToString();
                            string physicalExistingImagePath = Server.MapPath(existingImagePath);

                            if (File.Exists(physicalExistingImagePath))
                                File.Delete(physicalExistingImagePath);
                        }

                        // The form is cleared in case the deleted product was being edited.
                        ClearAll();
                        LoadProducts();
                    }
                    else if (e.CommandName == "ViewImage")
                    {
                        string imagePath = e.CommandArgument.ToString();
                        // ResolveUrl turns a "~/..." virtual path into a URL under the application
                        // root. The startup script then opens it in a new tab.
                        string resolvedPath = this.ResolveUrl(imagePath);
                        if (!string.IsNullOrEmpty(resolvedPath))
                        {
                            string script = $"window.open('{resolvedPath}', '_blank');";
                            ScriptManager.RegisterStartupScript(this, this.GetType(), "OpenImage", script, true);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
            }
        }
        /// <summary>
        /// Calls the page's client-side showMessage function with a type ("success" or "error") and
        /// a text. The script is registered under the fixed key "alert", so a second registration
        /// with the same key in one request is ignored and only the first message appears.
        /// </summary>
        private void ShowMessage(string type, string msg)
        {
            string script = "showMessage('" + type + "', '" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }
        private void LoadProducts()
        {
            DataAccess d = new DataAccess();
            // The LEFT JOIN keeps products that have no matching payment scanner, with a null
            // Name. The CASE shows "Yes" only when IsComboCourse is 1, so 0 and null both show
            // "No".
            var ds = d.Execute("SELECT ProductID, ProductName, Price, ImagePath, Description, Quantity,Name, " +
                               " CASE IsComboCourse WHEN 1 THEN 'Yes' ELSE 'No' END IsComboProduct FROM tbl_Products PRO WITH (NOLOCK) LEFT JOIN tbl_paymentscanner PAY  WITH (NOLOCK) ON  PAY.PaymentScannerId =  PRO.PaymentScannerId");
            // This method has no try of its own, so a failure here reaches the calling handler's
            // catch.
            ProductList.DataSource = ds;
            ProductList.DataBind();
        }
    }
}
