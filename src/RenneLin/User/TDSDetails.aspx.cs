/*
 * Admin-only page that fills one grid from Pr_GetTdsDetails, called with no parameters. OnInit
 * redirects any user whose role is not "ADMIN" to the dashboard. The grid is bound only on the
 * first load, so postbacks rely on view state to keep its rows.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenneLin.User
{
    public partial class TDSDetails : System.Web.UI.Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (GARNEZOServices.AuthenticationHelper.CurrentUser().Role != "ADMIN")
            {
                Response.Redirect("/User/Dashboard");
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {

            try
            {
                if (!IsPostBack) {
                    LoadTDSDetails();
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
        private void LoadTDSDetails() {
            GARNEZOServices.DataAccess DA = new GARNEZOServices.DataAccess();
            // Uses the overload that takes only the procedure name; any exception here reaches
            // Page_Load's catch and is shown through ShowMessage.
            lstTDSDetails.DataSource = DA.ExecuteSP("Pr_GetTdsDetails");
            lstTDSDetails.DataBind();
        }

        protected void Download_Click(object sender, EventArgs e)
        {

        }
    }
}
