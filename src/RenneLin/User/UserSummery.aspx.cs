/*
 * Lists user summary rows from pr_UserSummery: an admin gets a filterable grid with export, while
 * other roles get a grid queried by their own account id only. The role is read from
 * AuthenticationHelper on every handler, and each filter change reloads through the loader that
 * matches it. LoadUserSummeryForAdmin and Download_Click build the same parameters: a date range,
 * a status, and at most one criterion chosen in uxcriteria, with empty inputs sent as null.
 * uxcriteria_SelectedIndexChanged picks the input view for the criterion and clears the others so
 * a stale value is not sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenneLin.User
{
    public partial class UserSummery : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // On first load admins get the filter panel and the admin grid. The grid loads
                    // before the state, city and course lists are bound, so any dropdown criterion
                    // reads an empty value and is sent as null.
                    if (GARNEZOServices.AuthenticationHelper.CurrentUser().Role == "ADMIN")
                    {
                        LoadUserSummeryForAdmin();
                        Filter.Visible = true;
                        UserSummer.SetActiveView(ForAdmin);
                        loadState();
                        loadCity();
                        loadCourses();
                    }
                    else
                    {
                        // Other roles get no filter panel and a grid loaded for their own account
                        // id.
                        LoadUserSummeryForUser();
                        Filter.Visible = false;
                        UserSummer.SetActiveView(ForUser);
                    }
                }
            }
            catch (Exception ex)
            {
                // Quotes are escaped because ShowMessage places the text inside a single-quoted
                // JavaScript string.
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        private void ShowMessage(string type, string msg)
        {
            // Builds a call such as showMessage('error', 'No data found to export.') and registers
            // it under the key "alert"; a second registration with the same type and key in one
            // request is not added.
            string script = "showMessage('" + type + "', '" + msg + "');";
            ScriptManager.RegisterStartupScript(this, GetType(), "alert", script, true);
        }

        private void LoadUserSummeryForUser()
        {
            GARNEZOServices.DataAccess objDataAccess = new GARNEZOServices.DataAccess();
            // Option 1 with the current account id and no filters, so filter changes made by a
            // non-admin reload the same list.
            Dictionary<string, object> dictionary = new Dictionary<string, object>
                {
                    { "@p_Option", 1 },
                    { "@p_UserAccountId", GARNEZOServices.AuthenticationHelper.CurrentUser().UserAccountId },
                };
            DataSet ds = objDataAccess.ExecuteSP("pr_UserSummery", dictionary);
            // With no rows the grid is not rebound, so on first load it stays empty.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                UserSummeryLst1.DataSource = ds.Tables[0];
                UserSummeryLst1.DataBind();
            }
        }

        private void LoadUserSummeryForAdmin()
        {
            GARNEZOServices.DataAccess objDataAccess = new GARNEZOServices.DataAccess();
            // Empty text or selections become null so the procedure gets no value for an unset
            // filter; a blank FromDate, for example, sends @p_FromDate as null. Dates are passed
            // as the text entered.
            Dictionary<string, object> dictionary = new Dictionary<string, object>
                {
                    { "@p_Option", 1 },
                    { "@p_UserAccountId", GARNEZOServices.AuthenticationHelper.CurrentUser().UserAccountId },
                    { "@p_FromDate", string.IsNullOrEmpty(FromDate.Text) ? null : FromDate.Text },
                    { "@p_ToDate", string.IsNullOrEmpty(ToDate.Text) ? null : ToDate.Text },
                    { "@p_Status", string.IsNullOrEmpty(Status.SelectedValue) ? null : Status.SelectedValue }
                };

            // At most one criterion parameter is added, chosen by uxcriteria, and an empty or
            // unlisted value adds none. Name, Email, PhoneNo, Pincode and RefBy all read the
            // shared text box. State, City and Course read their own dropdowns, whose "All" item
            // has an empty value and so sends null.
            switch (uxcriteria.SelectedValue)
            {
                case "Name":
                    dictionary.Add("@p_Name", string.IsNullOrEmpty(uxSerachCriteria.Text) ? null : uxSerachCriteria.Text);
                    break;
                case "Email":
                    dictionary.Add("@p_Email", string.IsNullOrEmpty(uxSerachCriteria.Text) ? null : uxSerachCriteria.Text);
                    break;
                case "PhoneNo":
                    dictionary.Add("@p_PhoneNo", string.IsNullOrEmpty(uxSerachCriteria.Text) ? null : uxSerachCriteria.Text);
                    break;
                case "State":
                    dictionary.Add("@p_StateId", string.IsNullOrEmpty(drpState.SelectedValue) ? null : drpState.SelectedValue);
                    break;
                case "City":
                    dictionary.Add("@p_CityId", string.IsNullOrEmpty(drpCity.SelectedValue) ? null : drpCity.SelectedValue);
                    break;
                case "Pincode":
                    dictionary.Add("@p_Pincode", string.IsNullOrEmpty(uxSerachCriteria.Text) ? null : uxSerachCriteria.Text);
                    break;
                case "RefBy":
                    dictionary.Add("@p_RefBy", string.IsNullOrEmpty(uxSerachCriteria.Text) ? null : uxSerachCriteria.Text);
                    break;
                case "Course":
                    dictionary.Add("@p_CourseId", string.IsNullOrEmpty(drpCourses.SelectedValue) ? null : drpCourses.SelectedValue);
                    break;
            }

            // The first table is bound whatever its row count, so an empty result clears the admin
            // grid.
            DataSet ds = objDataAccess.ExecuteSP("pr_UserSummery", dictionary);
            UserSummeryLst2.DataSource = ds.Tables[0];
            UserSummeryLst2.DataBind();
        }

        protected void Download_Click(object sender, EventArgs e)
        {
            try
            {
                GARNEZOServices.DataAccess objDataAccess = new GARNEZOServices.DataAccess();
                // Starts from the same option and account id as the loaders; non-admins export
                // with only these two parameters, as in LoadUserSummeryForUser.
                Dictionary<string, object> dictionary = new Dictionary<string, object>
                {
                    { "@p_Option", 1 },
                    { "@p_UserAccountId", GARNEZOServices.AuthenticationHelper.CurrentUser().UserAccountId }
                };

                // For admins the filter parameters repeat LoadUserSummeryForAdmin, so the export
                // matches the grid only while the two switch blocks stay in step.
                if (GARNEZOServices.AuthenticationHelper.CurrentUser().Role == "ADMIN")
                {
                    dictionary.Add("@p_FromDate", string.IsNullOrEmpty(FromDate.Text) ? null : FromDate.Text);
                    dictionary.Add("@p_ToDate", string.IsNullOrEmpty(ToDate.Text) ? null : ToDate.Text);
                    dictionary.Add("@p_Status", string.IsNullOrEmpty(Status.SelectedValue) ? null : Status.SelectedValue);

                    switch (uxcriteria.SelectedValue)
                    {
                        case "Name":
                            dictionary.Add("@p_Name", string.IsNullOrEmpty(uxSerachCriteria.Text) ? null : uxSerachCriteria.Text);
                            break;
                        case "Email":
                            dictionary.Add("@p_Email", string.IsNullOrEmpty(uxSerachCriteria.Text) ? null : uxSerachCriteria.Text);
                            break;
                        case "PhoneNo":
                            dictionary.Add("@p_PhoneNo", string.IsNullOrEmpty(uxSerachCriteria.Text) ? null : uxSerachCriteria.Text);
                            break;
                        case "State":
                            dictionary.Add("@p_StateId", string.IsNullOrEmpty(drpState.SelectedValue) ? null : drpState.SelectedValue);
                            break;
                        case "City":
                            dictionary.Add("@p_CityId", string.IsNullOrEmpty(drpCity.SelectedValue) ? null : drpCity.SelectedValue);
                            break;
                        case "Pincode":
                            dictionary.Add("@p_Pincode", string.IsNullOrEmpty(uxSerachCriteria.Text) ? null : uxSerachCriteria.Text);
                            break;
                        case "RefBy":
                            dictionary.Add("@p_RefBy", string.IsNullOrEmpty(uxSerachCriteria.Text) ? null : uxSerachCriteria.Text);
                            break;
                        case "Course":
                            dictionary.Add("@p_CourseId", string.IsNullOrEmpty(drpCourses.SelectedValue) ? null : drpCourses.SelectedValue);
                            break;
                    }
                }

                DataSet ds = objDataAccess.ExecuteSP("pr_UserSummery", dictionary);
                // Export.ToExcel receives the first table and a title; with no rows nothing is
                // exported and an error is shown instead.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    GARNEZOServices.Export objExport = new GARNEZOServices.Export();
                    objExport.ToExcel(ds.Tables[0], "Account Activation Request");
                }
                else
                {
                    ShowMessage("error", "No data found to export.");
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        protected void uxcriteria_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Every criterion input is reset so switching criteria cannot send a value entered
                // for the previous one; an empty SelectedValue picks each list's "All" item.
                uxSerachCriteria.Text = string.Empty;
                drpState.SelectedValue = string.Empty;
                drpCity.SelectedValue = string.Empty;
                drpCourses.SelectedValue = string.Empty;

                if (string.IsNullOrEmpty(uxcriteria.SelectedValue))
                {
                    // With no criterion chosen, all input views are hidden (index -1) and the list
                    // reloads without a criterion parameter.
                    ViewCriteria.ActiveViewIndex = -1;
                    if (GARNEZOServices.AuthenticationHelper.CurrentUser().Role == "ADMIN")
                    {
                        LoadUserSummeryForAdmin();
                    }
                    else
                    {
                        LoadUserSummeryForUser();
                    }
                }
                else
                {
                    // Choosing a criterion only swaps the input view; the list is not reloaded
                    // until a search, a clear or a dropdown change. The five text criteria share
                    // ViewTextbox.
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
                        case "Course":
                            ViewCriteria.SetActiveView(ViewCourses);
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Reloads using whatever filters are currently set; for non-admins the filters play no
        /// part.
        /// </summary>
        protected void uSearch_Click(object sender, EventArgs e)
        {
            try
            {
                if (GARNEZOServices.AuthenticationHelper.CurrentUser().Role == "ADMIN")
                {
                    LoadUserSummeryForAdmin();
                }
                else
                {
                    LoadUserSummeryForUser();
                }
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
                // Only the text criterion is cleared. The chosen criterion, its dropdowns, the
                // status and the dates keep their values for the reload.
                uxSerachCriteria.Text = string.Empty;
                if (GARNEZOServices.AuthenticationHelper.CurrentUser().Role == "ADMIN")
                {
                    LoadUserSummeryForAdmin();
                }
                else
                {
                    LoadUserSummeryForUser();
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// A new state selection reloads at once, but the selected value reaches the procedure only
        /// while uxcriteria is set to State.
        /// </summary>
        protected void drpState_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

                if (GARNEZOServices.AuthenticationHelper.CurrentUser().Role == "ADMIN")
                {
                    LoadUserSummeryForAdmin();
                }
                else
                {
                    LoadUserSummeryForUser();
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Same immediate reload for the city list; the value is sent only while uxcriteria is
        /// City.
        /// </summary>
        protected void drpCity_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

                if (GARNEZOServices.AuthenticationHelper.CurrentUser().Role == "ADMIN")
                {
                    LoadUserSummeryForAdmin();
                }
                else
                {
                    LoadUserSummeryForUser();
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Same immediate reload for the course list; the value is sent only while uxcriteria is
        /// Course.
        /// </summary>
        protected void drpCourses_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

                if (GARNEZOServices.AuthenticationHelper.CurrentUser().Role == "ADMIN")
                {
                    LoadUserSummeryForAdmin();
                }
                else
                {
                    LoadUserSummeryForUser();
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }


        private void loadState()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>
                    {
                        { "@p_Option", 3 }
                    };
            dictionary.Add("@paramvalue", 6);
            GARNEZOServices.DataAccess objDataAccess = new GARNEZOServices.DataAccess();
            DataSet ds = objDataAccess.ExecuteSP("pr_UsersDetails", dictionary);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                drpState.DataSource = ds.Tables[0];
                drpState.DataTextField = "Name";
                drpState.DataValueField = "StateId";
                drpState.DataBind();
                // "All" has an empty value, which LoadUserSummeryForAdmin turns into a null
                // @p_StateId.
                drpState.Items.Insert(0, new ListItem("All", ""));
            }
        }

        private void loadCity()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>
                    {
                        { "@p_Option", 3 }
                    };
            // Cities are loaded in full, not narrowed by the state chosen in drpState.
            dictionary.Add("@paramvalue", 5);
            GARNEZOServices.DataAccess objDataAccess = new GARNEZOServices.DataAccess();
            DataSet ds = objDataAccess.ExecuteSP("pr_UsersDetails", dictionary);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                drpCity.DataSource = ds.Tables[0];
                drpCity.DataTextField = "Name";
                drpCity.DataValueField = "CityId";
                drpCity.DataBind();
                drpCity.Items.Insert(0, new ListItem("All", ""));
            }
        }

        private void loadCourses()
        {
            GARNEZOServices.DataAccess objDataAccess = new GARNEZOServices.DataAccess();
            // Courses are read straight from tbl_Courses; their "All" item likewise becomes a null
            // @p_CourseId.
            DataSet ds = objDataAccess.Execute("SELECT CourseId, Course FROM tbl_Courses");
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                drpCourses.DataSource = ds.Tables[0];
                drpCourses.DataTextField = "Course";
                drpCourses.DataValueField = "CourseId";
                drpCourses.DataBind();
                drpCourses.Items.Insert(0, new ListItem("All", ""));
            }

        }

        /// <summary>
        /// A status change reloads at once; an empty selected value is sent as null.
        /// </summary>
        protected void Status_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

                if (GARNEZOServices.AuthenticationHelper.CurrentUser().Role == "ADMIN")
                {
                    LoadUserSummeryForAdmin();
                }
                else
                {
                    LoadUserSummeryForUser();
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// A date change reloads with the text as typed. No parsing or range check happens here, so
        /// FromDate and ToDate reach the procedure as entered.
        /// </summary>
        protected void FromDate_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (GARNEZOServices.AuthenticationHelper.CurrentUser().Role == "ADMIN")
                {
                    LoadUserSummeryForAdmin();
                }
                else
                {
                    LoadUserSummeryForUser();
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// Same reload for the end date; either date may be left blank and is then sent as null.
        /// </summary>
        protected void ToDate_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (GARNEZOServices.AuthenticationHelper.CurrentUser().Role == "ADMIN")
                {
                    LoadUserSummeryForAdmin();
                }
                else
                {
                    LoadUserSummeryForUser();
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
    }
}
