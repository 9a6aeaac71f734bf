/*
 * Admin-only report page that lists registered users in an HTML table and exports the same query
 * to Excel. OnInit turns away non-admin users. The first load then fills the date range and every
 * filter dropdown before LoadUserList runs the user query, because that query reads the dropdowns'
 * selected values. Each later filter change, search or clear posts back and calls LoadUserList
 * again with the current control values. A postback whose event target is DOWNLOAD calls Download
 * instead, which builds the same parameters plus an export flag, and errors reach the browser as a
 * client-side message through ShowMessage.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using RenneLin.GARNEZOServices;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ListItem = System.Web.UI.WebControls.ListItem;

namespace RenneLin.User
{
    public partial class UsersDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Runs before the page loads; any user whose role is not ADMIN is sent to the dashboard,
        /// and Response.Redirect ends the response so none of the report code runs for them.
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
                if (!IsPostBack)
                {
                    // Defaults the range to the first day of the current month through today, e.g.
                    // on day 17 of a month FromDate gets day 1 of that month and ToDate day 17,
                    // both written as yyyy-MM-dd.
                    DateTime startOfMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    string formattedDate = startOfMonth.ToString("yyyy-MM-dd");
                    FromDate.Text = formattedDate;
                    ToDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
                    // Dropdowns are filled before LoadUserList because it reads their selected
                    // values; each loader puts an "All" item with an empty value at index 0, which
                    // reaches the query as null. loadCity, loadRefBy and loadState have no try
                    // block of their own, so a failure in one skips every later loader and the
                    // list and lands in the catch below.
                    loadCity();
                    loadRefBy();
                    loadState();
                    BindCourses();
                    loadStatus();
                    LoadUserList();
                }
                else
                {
                    // postEventSourceID names the posted __EVENTTARGET field; a client postback
                    // raised with the target DOWNLOAD starts the Excel export, and since Page_Load
                    // runs before control event handlers the export happens before any change
                    // handler.
                    string postEventSource = Request[postEventSourceID];
                    if (postEventSource == "DOWNLOAD")
                    {
                        Download();
                    }
                }
            }
            catch (Exception ex)
            {
                // Single quotes are escaped as \' so the message stays inside the single-quoted
                // JavaScript string that ShowMessage builds.
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        /// <summary>
        /// Queries pr_UsersDetails with option 1 and renders one table row per user into UsersList.
        /// Download builds the same parameter set, so a filter added here has to be added there too
        /// to keep the screen and the export in step.
        /// </summary>
        private void LoadUserList()
        {
            try
            {
                DataSet ds = new DataSet();
                // Empty selections and empty dates are passed as null rather than as empty
                // strings.
                Dictionary<string, object> param = new Dictionary<string, object>
                {
                    {"@p_Option",1},
                    {"@p_RefredBy",string.IsNullOrEmpty(drpRefBy.SelectedValue)? null:drpRefBy.SelectedValue},
                    {"@p_IsActive",string.IsNullOrEmpty(drpStatus.SelectedValue)? null:drpStatus.SelectedValue},
                    {"@p_CityId",string.IsNullOrEmpty(drpCity.SelectedValue)? null:drpCity.SelectedValue},
                    {"@p_StateId",string.IsNullOrEmpty(drpState.SelectedValue)? null:drpState.SelectedValue},
                    {"@p_FromDate",string.IsNullOrEmpty(FromDate.Text)? null:FromDate.Text},
                    {"@p_ToDate",string.IsNullOrEmpty(ToDate.Text)? null:ToDate.Text},
                    {"@p_Status",string.IsNullOrEmpty(drpStatus.Text)? null:drpStatus.Text}
                };
                // With no criterion chosen, no @p_SearchCriteria key is added at all; criteria 2,
                // 5 and 6 fall to the default and send null, since ref-by, city and state already
                // travel as their own parameters from drpRefBy, drpCity and drpState.
                if (!string.IsNullOrEmpty(uxcriteria.SelectedValue))
                {
                    // Doubles each single quote so the text stays inside the quoted LIKE pattern,
                    // e.g. ab'c becomes ab''c and criterion 1 sends AND UserId LIKE '%ab''c%'; a
                    // null text becomes empty, giving LIKE '%%'.
                    string searchText = (uxSerachCriteriatxt.Text ?? string.Empty).Replace("'", "''");
                    switch (uxcriteria.SelectedValue)
                    {
                        case "1":
                            param.Add("@p_SearchCriteria", "AND UserId LIKE '%" + searchText + "%'");
                            break;
                        case "3":
                            param.Add("@p_SearchCriteria", "AND PhoneNo LIKE '%" + searchText + "%'");
                            break;
                        case "4":
                            param.Add("@p_SearchCriteria", "AND Pincode LIKE '%" + searchText + "%'");
                            break;
                        case "7":
                            // With the course list on "All" (empty value) nothing is added, so no
                            // course filter applies; otherwise the chosen Productid is appended as
                            // a bare number.
                            if(uxCourse.SelectedValue != "")
                            {
                                param.Add("@p_SearchCriteria", "AND Productid = " + uxCourse.SelectedValue);
                            }
                            break;
                        case "8":
                            param.Add("@p_SearchCriteria", "AND Email LIKE '%" + searchText + "%'");
                            break;
                        case "9":
                            param.Add("@p_SearchCriteria", "AND Name LIKE '%" + searchText + "%'");
                            break;
                        default:
                            param.Add("@p_SearchCriteria", null);
                            break;
                    }
                }
                DataAccess da = new DataAccess();
                ds = da.ExecuteSP("pr_UsersDetails", param);
                // Only the first result table is read; a missing table or zero rows takes the else
                // branch.
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    StringBuilder output = new StringBuilder();
                    // Row counter starting at 1, shown in the first column and used to give each
                    // status checkbox a unique id, e.g. the third row gets userStatus_3 with a
                    // label pointing to it.
                    int i = 1;
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // A null or false IsActive leaves the checkbox unchecked; true adds the
                        // checked attribute.
                        string IsActive = dr["IsActive"] != DBNull.Value && Convert.ToBoolean(dr["IsActive"]) ? "checked" : "";
                        // Every database value goes through Enc, so null columns render as empty
                        // cells and markup characters in user data show as text. The three links
                        // open ShowDetails in a new tab with sources TotalUpLine, TotalTeam and
                        // IncomeHistory for the row's UserAccountId, and the toggle passes that id
                        // to the client-side ChangeStatus function.
                        output.Append($@"
                        <tr>
                            <td>{i}</td>
                            <td class='nowrap'>{Enc(dr["RegistrationDate"])}</td>
                            <td class='nowrap'>{Enc(dr["Name"])}</td>
                            <td class='nowrap'>{Enc(dr["UserId"])}</td>
                            <td class='nowrap'>{Enc(dr["PhoneNo"])}</td>
                            <td class='nowrap'>{Enc(dr["Email"])}</td>
                            <td class='nowrap'>{Enc(dr["ProductName"])}</td>
                            <td class='nowrap'>{Enc(dr["RefByUser"])}</td>
                            <td class='nowrap'>{Enc(dr["RefByUserName"])}</td>
                            <td class='nowrap'>{Enc(dr["RefByPhoneNo"])}</td>
                            <td class='nowrap'>{Enc(dr["refEmail"])}</td>
                            <td class='nowrap'>{Enc(dr["ReferalCourse"])}</td>
                            <td class='nowrap'>{Enc(dr["State"])}</td>
                            <td class='nowrap'>{Enc(dr["City"])}</td>
                            <td class='nowrap'>{Enc(dr["Address"])}</td>
                            <td class='nowrap'>{Enc(dr["Pincode"])}</td>
                            <td class='nowrap'>{Enc(dr["LevelName"])}</td>
                            <td class='text-center nowrap'><a class='btn btn-outline sm' target=""_blank"" href='/User/ShowDetails?source=TotalUpLine&id={Enc(dr["UserAccountId"])}'>View</a></td>
                            <td class='text-center'><a class='btn btn-outline sm' target=""_blank"" href='/User/ShowDetails?source=TotalTeam&id={Enc(dr["UserAccountId"])}'>View</a></td>
                            <td class='text-center'><a class='btn btn-outline sm' target=""_blank"" href='/User/ShowDetails?source=IncomeHistory&id={Enc(dr["UserAccountId"])}'>View</a></td>
                            <td>
                                <div class='toggle-switch'>
                                    <input type='checkbox' id='userStatus_{i}' onchange='ChangeStatus({Enc(dr["UserAccountId"])})' {IsActive}>
                                    <label for='userStatus_{i}' class='switch-slider'></label>
                                </div>
                            </td>
                        </tr>
                    ");
                        i++;
                    }
                    // The rows replace the container's whole content, so each reload discards the
                    // previous result.
                    UsersList.InnerHtml = output.ToString();
                }
                else
                {
                    // Clears rows left from an earlier search so a filter with no matches shows an
                    // empty table next to the error message.
                    UsersList.InnerHtml = string.Empty;
                    UsersList.InnerHtml = null;
                    ShowMessage("error", "Record Does Not Exist");
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        /// <summary>
        /// Registers a startup script calling the client-side showMessage function with the type
        /// and text. Every call uses the key "alert" with this page's type, and ScriptManager keeps
        /// only the first script for a type and key, so only the first message of a request is
        /// shown. msg must already have its single quotes escaped, as the callers do.
        /// </summary>
        private void ShowMessage(string type, string msg)
        {
            string script = $"showMessage('{type}', '{msg}');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }
        /// <summary>
        /// Converts a cell to text and HTML-encodes it; DBNull and null both become an empty
        /// string.
        /// </summary>
        private static string Enc(object value)
        {
            return HttpUtility.HtmlEncode(Convert.ToString(value));
        }
        /// <summary>
        /// Switches the input view to match the chosen criterion and reloads. Values 1, 3, 4, 8 and
        /// 9 share the text box, 2 shows the ref-by list, 5 the city list, 6 the state list and 7
        /// the course list; LoadUserList and Download must use the same numbers.
        /// </summary>
        protected void uxcriteria_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Resets the other filters and the search text first so a value from the previous
                // criterion doesn't keep filtering once its view is hidden; uxCourse is not reset.
                Clear();
                if (!string.IsNullOrEmpty(uxcriteria.SelectedValue))
                {
                    switch (uxcriteria.SelectedValue)
                    {
                        case "1":
                            ViewCriteria.SetActiveView(this.ViewTextbox);
                            break;
                        case "2":
                            ViewCriteria.SetActiveView(this.ViewRefBy);
                            break;
                        case "3":
                            ViewCriteria.SetActiveView(this.ViewTextbox);
                            break;
                        case "4":
                            ViewCriteria.SetActiveView(this.ViewTextbox);
                            break;
                        case "5":
                            ViewCriteria.SetActiveView(this.ViewCity);
                            break;
                        case "6":
                            ViewCriteria.SetActiveView(this.ViewStates);
                            break;
                        case "7":
                            ViewCriteria.SetActiveView(this.uxCoursevw);
                            break;
                        case "8":
                            ViewCriteria.SetActiveView(this.ViewTextbox);
                            break;
                        case "9":
                            ViewCriteria.SetActiveView(this.ViewTextbox);
                            break;
                    }
                }
                else
                {
                    // No criterion selected hides every view.
                    ViewCriteria.ActiveViewIndex = -1;
                }
                LoadUserList();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        private void BindCourses()
        {
            DataAccess da = new DataAccess();
            DataSet ds = new DataSet();
            try
            {
                // Each course shows as ProductName(Description) with Productid as its value.
                ds = da.Execute("SELECT Productid, ProductName+'('+Description+')' ProductName FROM tbl_products");
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    uxCourse.DataSource = ds.Tables[0];
                    uxCourse.DataTextField = "ProductName";
                    uxCourse.DataValueField = "Productid";
                    uxCourse.DataBind();
                    // The "All" item is inserted only when rows came back.
                    uxCourse.Items.Insert(0, new ListItem("All", ""));
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }


        /// <summary>
        /// An empty value selects each list's "All" item, which sends those filters as null in the
        /// next query.
        /// </summary>
        private void Clear()
        {
            drpStatus.SelectedValue = string.Empty;
            drpRefBy.SelectedValue = string.Empty;
            drpState.SelectedValue = string.Empty;
            drpCity.SelectedValue = string.Empty;
            uxSerachCriteriatxt.Text = string.Empty;
        }
        private void loadStatus()
        {
            Dictionary<string, string> status = new Dictionary<string, string>
                {
                    {"All", ""},
                    {"Active", "1"},
                    {"Inactive", "0"},
                };
            // Clearing first lets the method run again without duplicating items; the values are
            // empty for All, 1 for Active and 0 for Inactive.
            drpStatus.Items.Clear();
            foreach (KeyValuePair<string, string> item in status)
            {
                drpStatus.Items.Add(new ListItem(item.Key, item.Value));
            }
        }
        private void loadRefBy()
        {
            // Option 3 with @paramvalue 2 returns the rows for drpRefBy, bound as USERNAME text
            // over UserAccountId values.
            Dictionary<string, object> param = new Dictionary<string, object> {{"@p_Option", 3}};
            param.Add("@paramvalue", 2);
            DataAccess da = new DataAccess();
            DataSet ds = da.ExecuteSP("pr_UsersDetails", param);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                drpRefBy.DataSource = ds.Tables[0];
                drpRefBy.DataTextField = "USERNAME";
                drpRefBy.DataValueField = "UserAccountId";
                drpRefBy.DataBind();
                drpRefBy.Items.Insert(0, new ListItem("All",""));
            }
        }
        private void loadState()
        {
            // Same lookup with @paramvalue 6, bound as Name text over StateId values.
            Dictionary<string, object> param = new Dictionary<string, object> {{"@p_Option", 3}};
            param.Add("@paramvalue", 6);
            DataAccess da = new DataAccess();
            DataSet ds = da.ExecuteSP("pr_UsersDetails", param);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                drpState.DataSource = ds.Tables[0];
                drpState.DataTextField = "Name";
                drpState.DataValueField = "StateId";
                drpState.DataBind();
                drpState.Items.Insert(0, new ListItem("All", ""));
            }
        }
        private void loadCity()
        {
            // Same lookup with @paramvalue 5, bound as Name text over CityId values.
            Dictionary<string, object> param = new Dictionary<string, object> { { "@p_Option", 3 } };
            param.Add("@paramvalue", 5);
            DataAccess da = new DataAccess();
            DataSet ds = da.ExecuteSP("pr_UsersDetails", param);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                drpCity.DataSource = ds.Tables[0];
                drpCity.DataTextField = "Name";
                drpCity.DataValueField = "CityId";
                drpCity.DataBind();
                drpCity.Items.Insert(0, new ListItem("All",""));
            }
        }
        /// <summary>
        /// Reruns the query with the current search text, dropdowns and dates.
        /// </summary>
        protected void uSearch_Click(object sender, EventArgs e)
        {
            try
            {
                LoadUserList();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        private void Download()
        {
            DataSet ds = new DataSet();
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                    {"@p_Option",1},
                    {"@p_IsD",1},
                    {"@p_RefredBy",string.IsNullOrEmpty(drpRefBy.SelectedValue)? null:drpRefBy.SelectedValue},
                    {"@p_IsActive",string.IsNullOrEmpty(drpStatus.SelectedValue)? null:drpStatus.SelectedValue},
                    {"@p_CityId",string.IsNullOrEmpty(drpCity.SelectedValue)? null:drpCity.SelectedValue},
                    {"@p_StateId",string.IsNullOrEmpty(drpState.SelectedValue)? null:drpState.SelectedValue},
                    {"@p_FromDate",string.IsNullOrEmpty(FromDate.Text)? null:FromDate.Text},
                    {"@p_ToDate",string.IsNullOrEmpty(ToDate.Text)? null:ToDate.Text},
                    {"@p_Status",string.IsNullOrEmpty(drpStatus.Text)? null:drpStatus.Text}
            };
            // This criterion block has to match the one in LoadUserList so the export holds the
            // same rows as the screen.
            if (!string.IsNullOrEmpty(uxcriteria.SelectedValue))
            {
                string searchText = (uxSerachCriteriatxt.Text ?? string.Empty).Replace("'", "''");
                switch (uxcriteria.SelectedValue)
                {
                    case "1":
                        param.Add("@p_SearchCriteria", "AND UserId LIKE '%" + searchText + "%'");
                        break;
                    case "3":
                        param.Add("@p_SearchCriteria", "AND PhoneNo LIKE '%" + searchText + "%'");
                        break;
                    case "4":
                        param.Add("@p_SearchCriteria", "AND Pincode LIKE '%" + searchText + "%'");
                        break;
                    case "7":
                        if (uxCourse.SelectedValue != "")
                        {
                            param.Add("@p_SearchCriteria", "AND Productid = " + uxCourse.SelectedValue);
                        }
                        break;
                    case "8":
                        param.Add("@p_SearchCriteria", "AND Email LIKE '%" + searchText + "%'");
                        break;
                    case "9":
                        param.Add("@p_SearchCriteria", "AND Name LIKE '%" + searchText + "%'");
                        break;
                    default:
                        param.Add("@p_SearchCriteria", null);
                        break;
                }
            }
            DataAccess da = new DataAccess();
            ds = da.ExecuteSP("pr_UsersDetails", param);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                Export export = new Export();
                export.ToExcel(ds.Tables[0], "Registered User Details Report");
            }
            else
            {
                ShowMessage("error", "No data found to export.");
            }
        }

        /// <summary>
        /// Each dropdown and date handler below posts back and reloads the list with all current
        /// filter values, not just the changed one.
        /// </summary>
        protected void drpRefBy_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoadUserList();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        protected void drpStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoadUserList();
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
                LoadUserList();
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
                LoadUserList();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        protected void RegDate_TextChanged(object sender, EventArgs e)
        {
            try
            {
                LoadUserList();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Clears only the search text; dropdown filters and dates stay as they are.
        /// </summary>
        protected void uxClear_Click(object sender, EventArgs e)
        {
            try
            {
                uxSerachCriteriatxt.Text = string.Empty;
                LoadUserList();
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
                LoadUserList();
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
                LoadUserList();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        protected void uxCourse_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoadUserList();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
    }
}
