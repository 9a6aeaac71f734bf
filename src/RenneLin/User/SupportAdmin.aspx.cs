/*
 * Lets an admin list support tickets between two dates, filter them, and mark each one solved or
 * not solved. Every listing goes through ComplaitnReqestGridBind, which calls
 * pr_getSetCustomerDetails in mode 1 with the date boxes and an optional WHERE clause. That clause
 * is built from the criteria dropdown plus either the search box or the product list. Marking a
 * ticket solved runs UpdateTicketStatus straight from the row command. Rejection spans two
 * requests: the row command stores the ticket id in uxhidden and opens a remark modal, and the
 * modal's postback with event target "REJECT" makes Page_Load pass that id on. Both paths write
 * mode 2 and then rebind the grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenneLin.User
{
    public partial class SupportAdmin : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // On postbacks, Page_Load itself acts only when the __EVENTTARGET form field is
            // "REJECT"; every other postback is left to its control's event handler.
            if (!IsPostBack)
            {
                // First load: the range runs from the first of the current month to today, e.g. on
                // the 17th the boxes hold the 1st and the 17th in yyyy-MM-dd form.
                DateTime startOfMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                var firstDayofMonth = startOfMonth.ToString("yyyy-MM-dd");

                FromDate.Text = firstDayofMonth;
                ToDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
                ComplaitnReqestGridBind();
                courseBind();
            }
            else if (Request[postEventSourceID] == "REJECT") RejectTicket(uxhidden.Value); // the remark modal's submit
        }
        protected void uxcriteria_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Clear runs first, so switching criteria always drops the previous search text
                // and resets the product list to its "0" placeholder.
                Clear();
                if (!string.IsNullOrEmpty(uxcriteria.SelectedValue))
                {
                    // Only "0", "1", "3", "7" and "8" are handled; any other value leaves
                    // whichever view is currently active in place.
                    switch (uxcriteria.SelectedValue)
                    {
                        // ActiveViewIndex -1 shows none of the views.
                        case "0": ViewCriteria.ActiveViewIndex = -1; break;
                        case "1": ViewCriteria.SetActiveView(ViewTextbox); break; //UserID
                        case "3": ViewCriteria.SetActiveView(ViewTextbox); break; //UMobile
                        case "7": ViewCriteria.SetActiveView(uxCoursevw); break; //Course
                        case "8": ViewCriteria.SetActiveView(ViewTextbox); break; //Email
                    }
                }
                else
                {
                    ViewCriteria.ActiveViewIndex = -1;
                }
                // Rebinds here only when view state is switched off on the course view; with it
                // on, the grid keeps its rows until a search or another event rebinds.
                if (uxCoursevw.EnableViewState != true)
                {
                    ComplaitnReqestGridBind();
                }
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
                ComplaitnReqestGridBind();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        /// <summary>
        /// Selecting "0" relies on the placeholder item that courseBind inserts when at least one
        /// product exists.
        /// </summary>
        private void Clear()
        {
            uxSerachCriteriatxt.Text = string.Empty;
            uxCourse.SelectedValue = "0";
        }
        protected void courseBind()
        {
            try
            {
                GARNEZOServices.DataAccess dataAccess = new GARNEZOServices.DataAccess();
                // Only combo products are offered; a null IsComboCourse counts as 0 and is
                // excluded.
                string sql = "select ProductID,ProductName from tbl_Products where ISNULL(IsComboCourse,0) = 1";
                DataSet ds = dataAccess.Execute(sql);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    uxCourse.DataSource = ds.Tables[0];
                    uxCourse.DataTextField = "ProductName";
                    uxCourse.DataValueField = "ProductID";
                    uxCourse.DataBind();
                    // The placeholder is inserted after DataBind because binding replaces the item
                    // list; its value "0" is the one Clear selects.
                    uxCourse.Items.Insert(0, new ListItem("-- Select Product --", "0"));
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        private void ComplaitnReqestGridBind()
        {
            try
            {
                // Mode 1 is the listing; the dates go as the yyyy-MM-dd text from the boxes.
                Dictionary<string, object> items = new Dictionary<string, object>
                {
                    {"@P_MODE",1},
                    {"@p_FromDate",FromDate.Text},
                    {"@p_ToDate",ToDate.Text}
                };
                // The criteria value picks the column; a value outside this chain adds no
                // @p_SearchCriteria entry at all.
                if (uxcriteria.SelectedValue == "0")
                {
                    items.Add("@p_SearchCriteria", null);
                }
                else if (uxcriteria.SelectedValue == "1")
                {
                    // Quotes in the typed text are doubled, so O'Neil becomes the clause  Where
                    // UserID = 'O''Neil'.
                    items.Add("@p_SearchCriteria", " Where UserID = '" + uxSerachCriteriatxt.Text.Replace("'", "''") + "'");
                }
                else if (uxcriteria.SelectedValue == "3")
                {
                    items.Add("@p_SearchCriteria", " Where PhoneNo = '" + uxSerachCriteriatxt.Text.Replace("'", "''") + "'");
                }
                else if (uxcriteria.SelectedValue == "7")
                {
                    // For the product criterion the selected item's display name is matched, not
                    // its ProductID.
                    items.Add("@p_SearchCriteria", " Where ProductName = '" + uxCourse.SelectedItem.ToString().Replace("'", "''") + "'");
                }
                else if (uxcriteria.SelectedValue == "8")
                {
                    items.Add("@p_SearchCriteria", " Where Email = '" + uxSerachCriteriatxt.Text.Replace("'", "''") + "'");
                }
                GARNEZOServices.DataAccess dataAccess = new GARNEZOServices.DataAccess();
                DataSet ds = dataAccess.ExecuteSP("pr_getSetCustomerDetails", items);
                // An empty result binds null so the grid drops rows from the previous search
                // instead of keeping them.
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
        private void ShowMessage(string type, string msg)
        {
            string script = "showMessage('" + type + "', '" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }

        /// <summary>
        /// Resets both search inputs and the criteria; the change handler is called directly (it
        /// ignores its arguments) to hide the criteria views, then the grid is rebound whatever
        /// that handler did.
        /// </summary>
        protected void uxClear_Click(object sender, EventArgs e)
        {
            Clear();
            uxcriteria.SelectedValue = "0";
            uxcriteria_SelectedIndexChanged(null, null);
            ComplaitnReqestGridBind();
        }

        protected void uSearch_Click(object sender, EventArgs e)
        {
            try
            {
                ComplaitnReqestGridBind();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        protected void FromDate_TextChanged(object sender, EventArgs e)
        {
            ComplaitnReqestGridBind();
        }

        protected void ToDate_TextChanged(object sender, EventArgs e)
        {
            ComplaitnReqestGridBind();
        }

        protected void uxComplaitnReqestGrid_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            try
            {
                // The new index must be set before rebinding, since each bind uses a fresh DataSet
                // and the grid shows the page at PageIndex.
                uxComplaitnReqestGrid.PageIndex = e.NewPageIndex;
                ComplaitnReqestGridBind();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        protected void uxComplaitnReqestGrid_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Status is compared lowercased, so "Solved" and "SOLVED" match alike; a null
                // value becomes an empty string and leaves both buttons enabled.
                string status = DataBinder.Eval(e.Row.DataItem, "Status") != null ? DataBinder.Eval(e.Row.DataItem, "Status").ToString().ToLower() : string.Empty; ;

                // Find the buttons in the current row
                Button btnApprove = (Button)e.Row.FindControl("btnApprove");
                Button btnReject = (Button)e.Row.FindControl("btnReject");

                // Not-solved tickets get both buttons disabled; solved tickets only lose the
                // approve button, so they can still be rejected.
                if (status == "notsolved")
                {
                    if (btnApprove != null)
                        btnApprove.Enabled = false;

                    if (btnReject != null)
                        btnReject.Enabled = false;

                    btnApprove.CssClass += " disabled";
                    btnReject.CssClass += " Enabled";
                }
                else if (status == "solved")
                {
                    if (btnApprove != null)
                        btnApprove.Enabled = false;


                    btnApprove.CssClass += " disabled";

                }
            }
        }
        protected void uxComplaitnReqestGrid_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            try
            {
                var command = Request[postEventSourceID];
                if (e.CommandName == "SOLVED" || e.CommandName == "NOTSOLVED")
                {
                    // CommandArgument must be numeric; otherwise Convert.ToInt32 throws and the
                    // catch shows the message.
                    var id = Convert.ToInt32(e.CommandArgument);

                    if (command == "DOWNLOAD")
                    {
                        Download();
                    }
                    if (e.CommandName == "SOLVED")
                    {
                        SolveTicket(id.ToString());
                    }

                    if (e.CommandName == "NOTSOLVED")
                    {

                        // The rejection is not written here: the id is kept in the hidden field
                        // across the postback, and openModal() lets the admin type a remark before
                        // the modal posts back with "REJECT".
                        uxhidden.Value = e.CommandArgument.ToString();
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "popup", "openModal();", true);


                    }

                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        /// <summary>
        /// Called from Page_Load with the id saved in uxhidden, after the remark input has been
        /// posted.
        /// </summary>
        private void RejectTicket(string id)
        {
            UpdateTicketStatus("NOTSOLVED", id);
        }
        private void SolveTicket(string id)
        {
            UpdateTicketStatus("SOLVED", id);
        }
        private void UpdateTicketStatus(string status, string id)
        {
            try
            {
                // Mode 2 writes the status; an empty remark goes as null rather than "", and the
                // solved path also sends whatever the remark input holds.
                Dictionary<string, object> items = new Dictionary<string, object>
                {
                    {"@P_MODE",2},
                    {"@p_Status",status},
                    {"@Remarks",string.IsNullOrEmpty(Remark.Value) ? null : Remark.Value},
                    {"@p_Ticketid",id}
                };


                GARNEZOServices.DataAccess dataAccess = new GARNEZOServices.DataAccess();
                dataAccess.ExecuteSP("pr_getSetCustomerDetails", items);

                if (status == "SOLVED")
                {
                    ShowMessage("success", "Ticket Resolved successfully !");
                }
                else
                {
                    ShowMessage("success", "Ticket  rejected successfully !");
                }
                // Rebinding runs RowDataBound again, so the row's buttons reflect the new status.
                ComplaitnReqestGridBind();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        private void Download()
        {
        }
    }
}
