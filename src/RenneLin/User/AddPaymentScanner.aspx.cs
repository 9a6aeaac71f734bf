/*
 * Maintains payment scanner entries (a name, a UPI ID and an image) through pr_PaymentScanner, for
 * admins only, choosing the action by the @p_Option number. The image moves between browser and
 * server as a base64 string in the SelectedScanner hidden field: Edit fills it from the stored
 * bytes, and Add and Modify decode it back into bytes. Between the Edit command and the Modify
 * click, the id being edited is kept in ViewState. The form switches between add mode and edit
 * mode by swapping the visibility of btnAdd and btnModify, and Clear returns it to add mode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using RenneLin.GARNEZOServices;

namespace RenneLin.User
{
    public partial class AddPaymentScanner : System.Web.UI.Page
    {
        /// <summary>
        /// Runs before Page_Load on every request, so users whose Role is not exactly "ADMIN" are
        /// redirected before any scanner handler runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (AuthenticationHelper.CurrentUser().Role != "ADMIN")
            {
                Response.Redirect("/User/Dashboard");
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if(!IsPostBack)
                {
                    LoadScanner();
                }
            }catch(Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Edit loads the entry into the form, hides Add and shows Modify, and stores the id for
        /// btnModify_Click. Delete sends option 5 at once, then resets the form and reloads the
        /// list.
        /// </summary>
        protected void ScannerList_RowCommand(object sender, System.Web.UI.WebControls.GridViewCommandEventArgs e)
        {
            try
            {
                if (e.CommandName == "EditScanner" || e.CommandName == "DeleteScanner")
                {
                    int PaymentScannerId= Convert.ToInt32(e.CommandArgument);
                    if (e.CommandName == "EditScanner")
                    {
                        btnAdd.Visible = false;
                        ViewState["PaymentScannerId"] = PaymentScannerId;

                        byte[] imageData = null;
                        string base64Image = null;
                        var query = new Dictionary<string, object>
                        {
                            { "@p_Option", 3 },
                            { "@p_PaymentScannerId", PaymentScannerId }
                        };
                        DataAccess dataAccess = new DataAccess();
                        DataSet ds = dataAccess.ExecuteSP("pr_PaymentScanner", query);
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            ScannerName.Text = ds.Tables[0].Rows[0]["Name"].ToString();
                            uxIPIID.Text = ds.Tables[0].Rows[0]["UPIID"].ToString();
                            // The cast expects a stored image; a NULL column throws
                            // InvalidCastException, the catch reports it, and Modify stays hidden
                            // because the next steps are skipped.
                            imageData = (byte[])ds.Tables[0].Rows[0]["Scanner"];
                            base64Image = Convert.ToBase64String(imageData);
                            SelectedScanner.Value = base64Image;
                        }
                        btnModify.Visible = true;
                    }
                    else if (e.CommandName == "DeleteScanner")
                    {
                        var query = new Dictionary<string, object>
                        {
                            { "@p_Option", 5 },
                            { "@p_PaymentScannerId", PaymentScannerId }
                        };
                        DataAccess dataAccess = new DataAccess();
                        dataAccess.ExecuteSP("pr_PaymentScanner", query);
                        ShowMessage("success", "Scanner deleted successfully.");
                        Clear();
                        LoadScanner();
                    }
                }

            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// The image check runs before the validators: an empty hidden field shows ProductImageV
        /// and returns without checking IsValid. Malformed base64 makes Convert.FromBase64String
        /// throw FormatException, which becomes a toast.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                byte[] imageData = null;
                if(string.IsNullOrEmpty(SelectedScanner.Value))
                {
                    ProductImageV.Visible = true;
                    return;
                }
                else
                {
                    ProductImageV.Visible = false;
                }
                //Convert to byte
                imageData = Convert.FromBase64String(SelectedScanner.Value);

                if (IsValid) {
                    var query = new Dictionary<string, object>
                    {
                        { "@p_Option", 1 },
                        { "@p_Name", ScannerName.Text },
                        { "@p_UPIID", uxIPIID.Text },
                        { "@p_Scanner", imageData }
                    };
                    DataAccess dataAccess = new DataAccess();             
                    dataAccess.ExecuteSP("pr_PaymentScanner", query);
                    ShowMessage("success", "New scanner added successfully.");

                    //Clear Fields
                    Clear();
                    LoadScanner();
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Works like btnAdd_Click but sends option 4 with the id that the Edit command stored in
        /// ViewState, so that entry is the one changed.
        /// </summary>
        protected void btnModify_Click(object sender, EventArgs e)
        {
            try 
            {
                byte[] imageData = null;
                if (string.IsNullOrEmpty(SelectedScanner.Value))
                {
                    ProductImageV.Visible = true;
                    return;
                }
                else
                {
                    ProductImageV.Visible = false;
                }
                //Convert to byte
                imageData = Convert.FromBase64String(SelectedScanner.Value);
               
                if (IsValid) {
                    var query = new Dictionary<string, object>
                    {
                        { "@p_Option", 4 },
                        { "@p_Name", ScannerName.Text },
                        { "@p_Scanner", imageData },
                        { "@p_UPIID", uxIPIID.Text},
                        { "@p_PaymentScannerId", ViewState["PaymentScannerId"] }
                    };
                    DataAccess dataAccess = new DataAccess();
                    dataAccess.ExecuteSP("pr_PaymentScanner", query);
                    ShowMessage("success", "Scanner modified successfully.");
                    Clear();
                    LoadScanner();
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Clear();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Single quotes in msg must already be escaped by the caller, since it is placed inside a
        /// single-quoted JavaScript string.
        /// </summary>
        private void ShowMessage(string type, string msg)
        {
            string script = $"showMessage('{type}', '{msg}');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }
        /// <summary>
        /// The whole DataSet is bound, so the grid shows its first table; unlike LoadRequests, an
        /// empty result shows no message.
        /// </summary>
        private void LoadScanner()
        {
            var query = new Dictionary<string, object>
            {
                { "@p_Option", 2 }
            };
            DataAccess dataAccess = new DataAccess();             
            DataSet ds = dataAccess.ExecuteSP("pr_PaymentScanner", query);
            ScannerList.DataSource = ds;
            ScannerList.DataBind();
        }
        /// <summary>
        /// Returns the form to add mode. The ViewState id is left in place, but only Modify reads
        /// it, and Modify is hidden again here.
        /// </summary>
        private void Clear()
        {
            ScannerName.Text = string.Empty;
            SelectedScanner.Value = string.Empty;
            btnAdd.Visible = true;
            btnModify.Visible= false;
        }
    }
}
