/*
 * Shows an admin-only drill-down list for one user account, chosen by the "source" and "id" query
 * values. OnInit sends anyone with no current user, or whose role is not "ADMIN", to the dashboard
 * before the page loads. Page_Load calls pr_ShowDetails with the source as the option and the id
 * as the account. "TotalUpLine" and "TotalTeam" results go to List1, and "IncomeHistory" results
 * go to List2. Any other source leaves both grids unbound and hidden as the markup has them, with
 * an empty heading.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenneLin.User
{
    public partial class ShowDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Stays empty unless Page_Load matches one of the three known sources.
        /// </summary>
        public string PageHeading = string.Empty;
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // CurrentUser() is checked for null first, so the Role read in the else branch only
            // runs for a signed-in user; Response.Redirect ends the response here.
            if (GARNEZOServices.AuthenticationHelper.CurrentUser() == null)
            {
                Response.Redirect("/User/Dashboard");
            }
            else
            {
                if (GARNEZOServices.AuthenticationHelper.CurrentUser().Role != "ADMIN")
                {
                    Response.Redirect("/User/Dashboard");
                }
            }
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Both query values must be present, and the source must be one of the two list
                // options; the source also picks the heading.
                if (Request["source"] != null && Request["id"] != null && ((Request["source"] == "TotalUpLine") || (Request["source"] == "TotalTeam")))
                {

                    if (Request["source"] == "TotalUpLine")
                    {
                        PageHeading = "Total Up Line";
                    }
                    else
                    {
                        PageHeading = "Total Team";
                    }
                    // Query values are passed as the raw strings from the request, so the id goes
                    // to the procedure unconverted.
                    Dictionary<string, object> items = new Dictionary<string, object>
                    {
                        {"@p_Option", Request["source"] },
                        {"@p_UserAccountId", Request["id"] }
                    };

                    GARNEZOServices.DataAccess DA = new GARNEZOServices.DataAccess();
                    List1.DataSource = DA.ExecuteSP("pr_ShowDetails", items);
                    List1.DataBind();
                    List1.Visible = true;
                }
                if (Request["source"] != null && Request["id"] != null && (Request["source"] == "IncomeHistory"))
                {

                    PageHeading = "Income History";
                    Dictionary<string, object> items = new Dictionary<string, object>
                    {
                        {"@p_Option", Request["source"] },
                        {"@p_UserAccountId", Request["id"] }
                    };

                    GARNEZOServices.DataAccess DA = new GARNEZOServices.DataAccess();
                    List2.DataSource = DA.ExecuteSP("pr_ShowDetails", items);
                    List2.DataBind();
                    List2.Visible = true;
                }
            }
            catch (Exception ex)
            {
                // Single quotes are backslash-escaped because ShowMessage places the text inside a
                // single-quoted JavaScript string.
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        private void ShowMessage(string type, string msg)
        {
            // Builds e.g. showMessage('error', 'text'); and registers it to run when the page
            // loads in the browser.
            string script = "showMessage('" + type + "', '" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }
    }
}
