/*
 * Admin-only page that lists level distribution records for a date range, optionally narrowed by
 * one search criterion. On the first request, Page_Load sets the range to the current month, binds
 * the grid and fills the course, state and city lists. A postback whose event target is "DOWNLOAD"
 * exports instead of rendering. The criterion list picks which input view is visible, and
 * DisplayDetails reads the control that matches the chosen criterion to build an extra condition
 * string, which it passes to the stored procedure as @p_SearchCriteria. Every handler catches
 * exceptions and reports them through ShowMessage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenneLin.User
{
    public partial class LevelDistributionDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Runs before Page_Load. Any user whose Role is not exactly "ADMIN" is redirected, and the
        /// comparison is case-sensitive. The single-argument Response.Redirect ends the response,
        /// so the rest of the page lifecycle does not run for them.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (RenneLin.GARNEZOServices.AuthenticationHelper.CurrentUser().Role != "ADMIN")
            {
                Response.Redirect("/User/Dashboard");
            }
        }
        /// <summary>
        /// An empty selection hides every view (index -1) and rebinds the grid with no criterion.
        /// Any other selection clears the text box so text typed for the previous criterion is not
        /// applied to the new one; it does not rebind. uxClear_Click also calls this handler
        /// directly with null arguments, which it never reads.
        /// </summary>
        protected void uxcriteria_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(uxcriteria.SelectedValue))
                {
                    ViewCriteria.ActiveViewIndex = -1;
                    DisplayDetails();
                    return;
                }
                else
                    uxSerachCriteria.Text = "";

                // All free-text criteria share ViewTextbox, while State, City and Course each have
                // their own dropdown view. A value that matches no case leaves the active view
                // unchanged.
                switch (uxcriteria.SelectedValue)
                {
                    case "Name":
                        ViewCriteria.SetActiveView(ViewTextbox);
                        break;
                    case "Email":
                       ViewCriteria.SetActiveView(ViewTextbox);
                        break;
                    case "PhoneNo":
                        ViewCriteria.SetActiveView(ViewTextbox);
                        break;
                    case "State":
                        ViewCriteria.SetActiveView(ViewStates);
                        break;
                    case "City":
                        ViewCriteria.SetActiveView(ViewCity);
                        break;
                    case "Pincode":
                        ViewCriteria.SetActiveView(ViewTextbox);
                        break;
                    case "RefBy":
                        ViewCriteria.SetActiveView(ViewTextbox);
                        break;
                    case "RefByPhoneNo":
                        ViewCriteria.SetActiveView(ViewTextbox);
                        break;
                    case "Course":
                        ViewCriteria.SetActiveView(ViewCourses);
                        break;
                    case "UserID":
                        ViewCriteria.SetActiveView(ViewTextbox);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Single quotes are escaped because ShowMessage places the text inside a
                // single-quoted JavaScript string literal.
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // The range defaults to the first of the current month through today. For a
                    // request on the 17th, FromDate becomes the 1st of that month and ToDate the
                    // 17th, both in yyyy-MM-dd form.
                    FromDate.Text = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString("yyyy-MM-dd");
                    ToDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
                    DisplayDetails();
                    // The three lists are filled only on the first request.
                    loadCourses();
                    loadState();
                    loadCity();
                }
                else
                {
                    // On a postback, the request value named by postEventSourceID decides the
                    // action, and "DOWNLOAD" triggers the export.
                    string eventTarget = Request[postEventSourceID];
                    if (eventTarget == "DOWNLOAD")
                    {
                        Download();
                    }
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        private void DisplayDetails()
        {
            DataSet ds = new DataSet();
            Dictionary<string, object> dictionary = new Dictionary<string, object>()
            {
                { "@P_Todate",string.IsNullOrEmpty(ToDate.Text) ? null : ToDate.Text },
                { "@P_FromDate", string.IsNullOrEmpty(FromDate.Text) ? null : FromDate.Text },
            };
            if (!string.IsNullOrEmpty(uxcriteria.SelectedValue))
            {
                switch (uxcriteria.SelectedValue)
                {
                    case "Name":
                        // Doubling single quotes keeps typed text inside the quoted literal. For
                        // example, a'b in the Name box is sent as " AND UserName LIKE '%a''b%'".
                        dictionary.Add("@p_SearchCriteria", $" AND UserName LIKE '%{uxSerachCriteria.Text.Replace("'", "''")}%'");
                        break;
                    case "UserID":
                        // UserID, PhoneNo, Pincode, RefBy and RefByPhoneNo match exactly, while
                        // Name, Email and Course use LIKE with wildcards on both sides, so they
                        // match substrings.
                        dictionary.Add("@p_SearchCriteria", $" AND UserId = '{uxSerachCriteria.Text.Replace("'", "''")}'");
                        break;
                    case "Email":
                        dictionary.Add("@p_SearchCriteria", $" AND Email LIKE '%{uxSerachCriteria.Text.Replace("'", "''")}%'");
                        break;
                    case "PhoneNo":
                        dictionary.Add("@p_SearchCriteria", $" AND PhoneNo = '{uxSerachCriteria.Text.ToString().Replace("'", "''")}'");
                        break;
                    case "Course":
                        // Course filters on the selected item's display text, not its ProductID
                        // value. If loadCourses added no items, SelectedItem is null and the
                        // exception reaches the caller's catch.
                        if (drpCourses.SelectedItem.ToString() != "All")
                        {
                            dictionary.Add("@p_SearchCriteria", $" AND Course LIKE '%{drpCourses.SelectedItem.ToString().Replace("'", "''")}%'");
                        }
                        break;
                    case "State":
                        // The "All" item inserted by loadState and loadCity has an empty value,
                        // which skips the filter here.
                        if (drpState.SelectedValue != "")
                        {
                            dictionary.Add("@p_SearchCriteria", $" AND StateId = '{drpState.SelectedValue.Replace("'", "''")}'");
                        }
                        break;
                    case "City":
                        if (drpCity.SelectedValue != "")
                        {
                            dictionary.Add("@p_SearchCriteria", $" AND CityId = '{drpCity.SelectedValue.Replace("'", "''")}'");
                        }
                        break;
                    case "Pincode":
                        dictionary.Add("@p_SearchCriteria", $" AND Pincode = '{uxSerachCriteria.Text.Replace("'", "''")}'");
                        break;
                    case "RefBy":
                        dictionary.Add("@p_SearchCriteria", $" AND RefBy = '{uxSerachCriteria.Text.Replace("'", "''")}'");
                        break;
                    case "RefByPhoneNo":
                        dictionary.Add("@p_SearchCriteria", $" AND RefByPhoneNo = '{uxSerachCriteria.Text.Replace("'", "''")}'");
                        break;
                    // A criterion value not listed above sends an explicit null for
                    // @p_SearchCriteria instead of leaving the key out.
                    default:
                        dictionary.Add("@p_SearchCriteria", null);
                        break;
                }
            }

            GARNEZOServices.DataAccess dataAccess = new GARNEZOServices.DataAccess();
            // This is the same procedure Download calls. Download adds @P_IsExport and never sends
            // a search criterion.
            ds = dataAccess.ExecuteSP("pr_GetLevelDistributionDetails", dictionary);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // With a DataSet source and no DataMember, the GridView binds the first table.
                Details.DataSource = ds;
                Details.DataBind();
            }
            else
            {
                // Binding null clears any rows left from an earlier search before the message is
                // shown.
                Details.DataSource = null;
                Details.DataBind();
                ShowMessage("error", "Records does not exists !");
            }
        }
        private void Download()
        {
            DataSet ds = new DataSet();
            Dictionary<string, object> dictionary = new Dictionary<string, object>()
            {
                { "@P_Todate",string.IsNullOrEmpty(ToDate.Text) ? null : ToDate.Text },
                { "@P_FromDate", string.IsNullOrEmpty(FromDate.Text) ? null : FromDate.Text },
                { "@P_IsExport", 1 }
            };

            GARNEZOServices.DataAccess dataAccess = new GARNEZOServices.DataAccess();
            ds = dataAccess.ExecuteSP("pr_GetLevelDistributionDetails", dictionary);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                GARNEZOServices.Export export = new GARNEZOServices.Export();
                export.ToExcel(ds.Tables[0], "Leve Distribution Details");
            }
            else
            {
                ShowMessage("error", "Records does not exists !");
            }
        }
        /// <summary>
        /// Callers must escape single quotes in msg. All calls register under the same type and key
        /// "alert", and ASP.NET registers a startup script only once per type and key, so only the
        /// first message in a request runs.
        /// </summary>
        private void ShowMessage(string type, string msg)
        {
            string script = "showMessage('" + type + "', '" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }
        protected void uSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Applies whichever criterion and input are currently selected.
                DisplayDetails();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        protected void uxClear_Click(object sender, EventArgs e)
        {
            try
            {
                // Text and selection are cleared first so the handler call takes its
                // empty-selection branch, hiding the views and rebinding. Setting SelectedValue to
                // "" needs an item with an empty value, or the setter throws and the catch reports
                // it.
                uxSerachCriteria.Text = string.Empty;
                uxcriteria.SelectedValue = "";
                uxcriteria_SelectedIndexChanged(null, null);
                DisplayDetails();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        protected void drpState_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // DisplayDetails reads drpState only when the criterion is "State", so changing it
                // under any other criterion just rebinds the same filter.
                DisplayDetails();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        protected void drpCity_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // drpCity is read only when the criterion is "City".
                DisplayDetails();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        protected void drpCourses_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // drpCourses is read only when the criterion is "Course", and then by its text.
                DisplayDetails();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        private void loadState()
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "@p_Option", 3 } };
            keyValues.Add("@paramvalue", 6);
            RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();
            var ds = dataAccess.ExecuteSP("pr_UsersDetails", keyValues);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                drpState.DataSource = ds.Tables[0];
                drpState.DataTextField = "Name";
                drpState.DataValueField = "StateId";
                drpState.DataBind();

                // The "All" item is inserted after DataBind because binding replaces the existing
                // items.
                drpState.Items.Insert(0, new ListItem("All", ""));
            }
        }
        private void loadCity()
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object> { { "@p_Option", 3 } };
            keyValues.Add("@paramvalue", 5);
            RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();
            var ds = dataAccess.ExecuteSP("pr_UsersDetails", keyValues);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                drpCity.DataSource = ds.Tables[0];
                drpCity.DataTextField = "Name";
                drpCity.DataValueField = "CityId";
                drpCity.DataBind();
                // The empty-valued "All" item at index 0 makes the City filter a no-op until a
                // real city is picked.
                drpCity.Items.Insert(0, new ListItem("All", ""));
            }
        }
        private void loadCourses()
        {
            RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();
            // Only products whose IsComboCourse is 1 are listed, and a NULL flag counts as 0.
            var ds = dataAccess.Execute($@"SELECT ProductID, ProductName FROM tbl_products where isnull(IsComboCourse,0) =1");
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                drpCourses.DataSource = ds.Tables[0];
                drpCourses.DataTextField = "ProductName";
                drpCourses.DataValueField = "ProductID";
                drpCourses.DataBind();

                drpCourses.Items.Insert(0, new ListItem("All", ""));
            }
        }
        protected void Status_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Rebinds with the current dates and criterion.
                DisplayDetails();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        protected void FromDate_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Changing either date rebinds at once, using the box's new text.
                DisplayDetails();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        protected void ToDate_TextChanged(object sender, EventArgs e)
        {
            try
            {
                DisplayDetails();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
    }
}
