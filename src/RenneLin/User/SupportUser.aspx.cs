/*
 * Lets a signed-in user raise a support ticket and see the tickets tied to their own user ID. Both
 * paths use pr_getSetCustomerDetails. Mode 3 lists tickets for the current user, and mode 0 stores
 * the form's name, user ID, email, phone, product and issue text. Typing a user ID triggers a
 * lookup that either shows the matching person's name or clears the box with an error. After a
 * successful submit the list is rebound first and the form cleared second.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenneLin.User
{
    public partial class SupportUser : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Lists load only on the first request; later postbacks rely on view state for the
            // grid and the dropdown.
            if (!IsPostBack)
            {
                courseBind();
                ComplaitnReqestGridBind();
            }
        }
        private void ComplaitnReqestGridBind()
        {
            try
            {
                // The list is keyed on the signed-in user's UserId, not on the ID typed into the
                // form.
                Dictionary<string, object> items = new Dictionary<string, object>
                {
                    {"@P_MODE",3},
                    {"@p_UserID",GARNEZOServices.AuthenticationHelper.CurrentUser().UserId.ToString() }
                };
                GARNEZOServices.DataAccess dataAccess = new GARNEZOServices.DataAccess();
                DataSet ds = dataAccess.ExecuteSP("pr_getSetCustomerDetails", items);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    uxComplaitnReqestGrid.DataSource = ds;
                    uxComplaitnReqestGrid.DataBind();
                }
                else
                {
                    uxComplaitnReqestGrid.DataSource = null;
                    uxComplaitnReqestGrid.DataBind();
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        protected void courseBind()
        {
            try
            {
                GARNEZOServices.DataAccess dataAccess = new GARNEZOServices.DataAccess();
                // Same combo-product query as the admin page, read WITH (NOLOCK), SQL Server's
                // hint for reading without shared locks.
                string sql = "select ProductID,ProductName from tbl_products WITH (NOLOCK) where isnull(IsComboCourse,0) = 1";
                DataSet ds = dataAccess.Execute(sql);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    uxCourse.DataSource = ds.Tables[0];
                    uxCourse.DataTextField = "ProductName";
                    uxCourse.DataValueField = "ProductID";
                    uxCourse.DataBind();
                    // The placeholder value here is "", so submitting without a choice sends an
                    // empty @p_Courseid.
                    uxCourse.Items.Insert(0, new ListItem("-- Select Product --", ""));
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        protected void RefId_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // An empty box returns early, leaving any name label from an earlier lookup as it
                // is.
                if (string.IsNullOrEmpty(uxUserID.Text))
                {
                    return;
                }
                GARNEZOServices.DataAccess DA = new GARNEZOServices.DataAccess();
                // CONCAT joins first and last name with a space, e.g. "A" and "B" give "A B";
                // quotes in the typed ID are doubled.
                string query = "SELECT CONCAT(FirstName, ' ', LastName) Name FROM tbl_UserAccount WHERE UserId = '" + uxUserID.Text.Replace("'", "''") + "'";
                DataSet ds = DA.Execute(query);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    userid.Text = ds.Tables[0].Rows[0]["Name"].ToString();
                    userid.Visible = true;
                }
                else
                {
                    // Unknown ID: the box and the name label are both cleared and hidden, so the
                    // rejected value does not stay in the form.
                    uxUserID.Text = string.Empty;
                    userid.Text = string.Empty;
                    userid.Visible = false;
                    ShowMessage("error", "Oops! Invalid referral ID. Please ensure it is entered correctly.");
                }

            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        private void ShowMessage(string type, string msg)
        {
            string script = "showMessage('" + type + "', '" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            try
            {
                // IsValid reflects the page's validators; when they fail nothing is stored and no
                // message is shown.
                if (IsValid)
                {
                    // Mode 0 adds a ticket; here the user ID is the one typed into the form.
                    Dictionary<string, object> items = new Dictionary<string, object>
                    {
                        {"@P_MODE",0},
                        {"@p_FullName",uxFullName.Text.ToString()},
                        {"@p_UserID",uxUserID.Text.ToString()},
                        {"@p_Email",txtEmail.Text.ToString()},
                        {"@p_phoneno",txtPhone.Text.ToString()},
                        {"@p_Courseid",uxCourse.SelectedValue},
                        {"@p_Issue",txtIssue.Text.ToString()}
                    };
                    GARNEZOServices.DataAccess dataAccess = new GARNEZOServices.DataAccess();
                    dataAccess.ExecuteSP("pr_getSetCustomerDetails", items);
                    ShowMessage("success", "Your ticket has been raised. Our support team will contact you shortly.");
                    // The grid is rebound before the form is cleared; uxCourse keeps its
                    // selection.
                    ComplaitnReqestGridBind();
                    uxclear_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Empties the five text inputs, the looked-up name label and the matching inner-text
        /// elements; the product dropdown is not reset.
        /// </summary>
        protected void uxclear_Click(object sender, EventArgs e)
        {
            uxFullName.Text = string.Empty;
            uxFullNamelbl.InnerText = string.Empty;
            txtEmail.Text = string.Empty;
            txtEmaillbl.InnerText = string.Empty;
            txtPhone.Text = string.Empty;
            txtPhonelbl.InnerText = string.Empty;
            uxUserID.Text = string.Empty;
            userid.Text = string.Empty;
            uxUserIDlbl.InnerText = string.Empty;
            txtIssue.Text = string.Empty;
            txtDescribelbllbl.InnerText = string.Empty;
        }

        protected void uxComplaitnReqestGrid_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            try
            {
                // The new index must be set before rebinding so the grid shows the requested page.
                uxComplaitnReqestGrid.PageIndex = e.NewPageIndex;
                ComplaitnReqestGridBind();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
    }
}
