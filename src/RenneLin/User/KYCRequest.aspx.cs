/*
 * Lists KYC requests as HTML table rows, exports them as an .xls download, and records approve or
 * reject decisions, all through the stored procedure pr_KYCDetails. OnInit redirects any user
 * whose role is not ADMIN. On the first request Page_Load sets a ten-day date window and fills the
 * table. On a postback it reads the posted event source and argument to choose Download,
 * ApproveKycRequest or RejectKycRequest. The code uses @p_Mode 3 to list rows, 4 to set a status
 * and 6 to fetch rows for export. Listing and export read the same Status, FromDate and ToDate
 * controls, so both cover the same range.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using RenneLin.GARNEZOServices;

namespace RenneLin.User
{
    public partial class KYCRequest : System.Web.UI.Page
    {
        /// <summary>
        /// Runs before Page_Load, so any user whose role is not exactly ADMIN goes to
        /// /User/Dashboard before listing, export or approval code runs. The one-argument
        /// Response.Redirect also ends the response.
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
                    // On the first visit only, the window runs from ten days before today to
                    // today. Both dates are written as yyyy-MM-dd, the exact text later sent as
                    // @FromDate and @ToDate.
                    FromDate.Text = DateTime.Now.AddDays(-10).ToString("yyyy-MM-dd");
                    ToDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
                    LoadKycRequests();
                }
                else
                {
                    // On a postback the event source names the action, and the event argument
                    // carries the KYCDetailId for approve and reject. Download ignores the
                    // argument. Any other source matches none of the three checks and changes
                    // nothing here.
                    string EventSource = Request[postEventSourceID];
                    string kycDetailId = Request[postEventArgumentID];
                    if (EventSource == "DOWNLOAD")
                        Download();
                    if (EventSource == "ApproveKycRequest")
                        ApproveKycRequest(kycDetailId);
                    if (EventSource == "RejectKycRequest")
                        RejectKycRequest(kycDetailId);
                }
            }
            catch (Exception ex)
            {
                // Single quotes are escaped because ShowMessage places the text inside a
                // single-quoted JavaScript string.
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }


        /// <summary>
        /// Rebuilds the whole table body on every call, using mode 3 and the current Status,
        /// FromDate and ToDate. An empty Status selection is sent as null. Rows are numbered from 1
        /// in the order the procedure returns them.
        /// </summary>
        private void LoadKycRequests()
        {
            DataSet ds = new DataSet();
            Dictionary<string, object> KycDetails = new Dictionary<string, object>
            {
                { "@p_Mode", 3 },
                { "@Status", string.IsNullOrEmpty(Status.SelectedValue) ? (object)null : Status.SelectedValue },
                { "@FromDate", FromDate.Text },
                { "@ToDate", ToDate.Text }
            };
            DataAccess da = new DataAccess();
            ds = da.ExecuteSP("pr_KYCDetails", KycDetails);
            // Cleared before the row check, so a result with no tables or no rows shows an empty
            // table rather than the previous rows.
            IncomeList.InnerHtml = null;
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                StringBuilder html = new StringBuilder();
                int i = 1;
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string status = "";
                    string disabled = "";

                    // APPROVED maps to the completed badge and REJECTED to cancelled, and both
                    // disable Approve. Any other value, including an empty one, shows pending with
                    // Approve enabled. The comparison is case-sensitive.
                    if (dr["Status"].ToString() == "APPROVED")
                    {
                        status = "completed";
                        disabled = "disabled";
                    }
                    else if (dr["Status"].ToString() == "REJECTED")
                    {
                        status = "cancelled";
                        disabled = "disabled";
                    }
                    else
                    {
                        status = "pending";
                    }

                    // Text cells are HTML-encoded. Each View link opens /User/GetImage in a new
                    // tab with source=KYC, one of five doc names and the row's KYCDetailId. The
                    // buttons call the client functions ProcessKycRequest and AskRejectionRemark
                    // with the id unquoted, and Reject stays enabled for every status.
                    html.Append($@"
                        <tr>
                            <td>{i}</td>
                            <td class='nowrap'>{HttpUtility.HtmlEncode(dr["RequestDate"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["UserId"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["Name"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["AadharNumber"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["PANCardNo"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["NOMINEENAME"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["NomineeRelationid"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["ENTERBANKNAME"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["IFSCCODE"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["AccountNumber"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["ENTERBANKHOLDERNAME"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["Address"])}</td>
                            <td class='text-center'><a class='btn btn-outline sm' target=""_blank"" href='/User/GetImage?source=KYC&doc=aadharfront&id={dr["KYCDetailId"]}'>View</a></td>
                            <td class='text-center'><a class='btn btn-outline sm' target=""_blank"" href='/User/GetImage?source=KYC&doc=aadharback&id={dr["KYCDetailId"]}'>View</a></td>
                            <td class='text-center'><a class='btn btn-outline sm' target=""_blank"" href='/User/GetImage?source=KYC&doc=panfront&id={dr["KYCDetailId"]}'>View</a></td>
                            <td class='text-center'><a class='btn btn-outline sm' target=""_blank"" href='/User/GetImage?source=KYC&doc=panback&id={dr["KYCDetailId"]}'>View</a></td>
                            <td class='text-center'><a class='btn btn-outline sm' target=""_blank"" href='/User/GetImage?source=KYC&doc=bankpassbook&id={dr["KYCDetailId"]}'>View</a></td>
                            <td><span class='status-badge {status}'>{HttpUtility.HtmlEncode(dr["Status"])}</span></td>
                            <td class='nowrap'>{HttpUtility.HtmlEncode(dr["ActionDate"])}</td>
                            <td >{HttpUtility.HtmlEncode(dr["Remark"])}</td>
                            <td class='nowrap'>
                                <button class='btn btn-primary sm' {disabled} onclick=""ProcessKycRequest('APPROVED', {dr["KYCDetailId"]})"">Approve</button> 
                                <button class='btn btn-outline sm' onclick=""AskRejectionRemark('REJECTED', {dr["KYCDetailId"]})"">Reject</button>
                            </td>
                        </tr>
                    ");
                    i++;
                }

                // Assigned only after the loop finishes, so an exception inside the loop leaves
                // the table empty from the clear above.
                IncomeList.InnerHtml = html.ToString();
            }
        }
        /// <summary>
        /// Registers a call to the page's client showMessage function as a startup script. Every
        /// call uses the same key, alert, and ASP.NET keeps only the first registration per type
        /// and key. For example, if the reload after an approval throws, the success message is the
        /// one shown.
        /// </summary>
        private void ShowMessage(string type, string msg)
        {
            string script = "showMessage('" + type + "', '" + msg + "');";
            ScriptManager.RegisterStartupScript(this, GetType(), "alert", script, true);
        }

        /// <summary>
        /// Each filter change reloads the table with all three filter values, not only the one that
        /// changed. The two date handlers below do the same.
        /// </summary>
        protected void Status_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoadKycRequests();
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
                LoadKycRequests();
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
                LoadKycRequests();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        /// <summary>
        /// Uses mode 6 with the same filter values as the listing, so the export covers the range
        /// on screen. With no rows, an alert script is written into the response and the page
        /// renders normally instead of a file.
        /// </summary>
        private void Download()
        {
            DataSet ds = new DataSet();
            Dictionary<string, object> KycDetails = new Dictionary<string, object>
            {
                { "@p_Mode", 6 },
                { "@Status", string.IsNullOrEmpty(Status.SelectedValue) ? (object)null : Status.SelectedValue },
                { "@FromDate", FromDate.Text },
                { "@ToDate", ToDate.Text }
            };
            DataAccess da = new DataAccess();
            ds = da.ExecuteSP("pr_KYCDetails", KycDetails);

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                ExportToExcel(ds.Tables[0], "KYC Details");
            else
                Response.Write("<script>alert('No data found to export.');</script>");
        }
        /// <summary>
        /// Sends the rows as an HTML table with the Excel content type and an .xls attachment name,
        /// here KYC Details.xls, quoted because of the space. Clear first drops any buffered page
        /// output so the download holds only the table.
        /// </summary>
        private void ExportToExcel(DataTable dt, string filename)
        {
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.Buffer = true;
            HttpContext.Current.Response.ContentType = "application/vnd.ms-excel";
            HttpContext.Current.Response.AddHeader("content-disposition", "attachment;filename=\"" + filename + ".xls\"");
            HttpContext.Current.Response.Charset = "";
            HttpContext.Current.Response.ContentEncoding = Encoding.UTF8;

            System.IO.StringWriter sw = new System.IO.StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);

            // Create a table format for Excel
            htw.WriteLine("<table border='1'>");
            htw.WriteLine("<tr>");
            // A Sr. No column numbered from 1 comes first, then one header per column that mode 6
            // returns, so the columns follow the procedure's result.
            htw.WriteLine("<th>Sr. No</th>");

            // Create header row
            foreach (DataColumn column in dt.Columns)
            {
                htw.WriteLine("<th>" + column.ColumnName + "</th>");
            }
            htw.WriteLine("</tr>");
            int i = 1;
            // Add data rows
            foreach (DataRow row in dt.Rows)
            {
                htw.WriteLine("<tr>");
                htw.WriteLine("<td>" + (i++).ToString() + "</td>");
                foreach (DataColumn column in dt.Columns)
                {
                    // Each value goes through ToString, so DBNull becomes an empty cell, and is
                    // then HTML-encoded.
                    htw.WriteLine("<td>" + HttpUtility.HtmlEncode(row[column].ToString()) + "</td>");
                }
                htw.WriteLine("</tr>");
            }
            htw.WriteLine("</table>");

            // Flush sends the table, and SuppressContent keeps the rest of the page from being
            // appended. CompleteRequest then skips to the end of the pipeline without the thread
            // abort that Response.End raises.
            HttpContext.Current.Response.Output.Write(sw.ToString());
            HttpContext.Current.Response.Flush();
            HttpContext.Current.Response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Mode 4 sets the given status on the row whose KYCDetailId is id, passed as the posted
        /// string. It sends the Remark input's text, or null when that is empty, and approve and
        /// reject share the same input. Errors are caught and shown here, so Page_Load never sees
        /// them.
        /// </summary>
        private void ProcessKycRequest(string status, string id)
        {
            try
            {
                Dictionary<string, object> KycDetails = new Dictionary<string, object>
                {
                    { "@p_Mode", 4 },
                    { "@Status", status },
                     { "@Remarks", string.IsNullOrEmpty(Remark.Value) ? (object)null : Remark.Value },
                    { "@KYCDetailId", id}
                };
                DataAccess da = new DataAccess();
                da.ExecuteSP("pr_KYCDetails", KycDetails);
                if (status == "APPROVED")
                {
                    ShowMessage("success", "KYC request approved successfully !");
                }
                else
                {
                    ShowMessage("success", "KYC request rejected successfully !");
                }
                // Reloaded after the update so the badge, action date and Approve button show the
                // new state.
                LoadKycRequests();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        private void ApproveKycRequest(string id)
        {
            ProcessKycRequest("APPROVED", id);
        }
        private void RejectKycRequest(string id)
        {
            ProcessKycRequest("REJECTED", id);
        }

        /// <summary>
        /// Handles GridView row binding and lowers Status before comparing, so case does not
        /// matter. Only data rows are handled. Rejected rows disable both buttons, approved rows
        /// disable Approve, and other rows keep their bound state.
        /// </summary>
        protected void Requests_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                string status = DataBinder.Eval(e.Row.DataItem, "Status")?.ToString()?.ToLower();


                Button btnApprove = (Button)e.Row.FindControl("btnApprove");
                Button btnReject = (Button)e.Row.FindControl("btnReject");
                if (status == "rejected")
                {
                    if (btnApprove != null) btnApprove.Enabled = false;
                    if (btnReject != null) btnReject.Enabled = false;
                    btnApprove.CssClass += " disabled";
                    btnReject.CssClass += " Enabled";
                }
                else if (status == "approved")
                {
                    if (btnApprove != null) btnApprove.Enabled = false;
                    btnApprove.CssClass += " disabled";
                }
            }
        }
    }
}
