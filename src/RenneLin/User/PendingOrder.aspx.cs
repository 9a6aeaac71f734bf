/*
 * Admin-only page listing transactions from pr_buyorderdetails for a date range and an optional
 * status. Each row shows a Pending, Approved or Rejected badge derived from Remarks, plus Approve
 * and Reject buttons that call client-side functions. Changing either date or the status rebinds
 * the rows. A postback with event target "DOWNLOAD" sends the same query result as an
 * Excel-readable HTML table in place of the page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenneLin.User
{
    public partial class PendingOrder : System.Web.UI.Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Any role other than exactly "ADMIN" is redirected before Page_Load runs.
            if (RenneLin.GARNEZOServices.AuthenticationHelper.CurrentUser().Role != "ADMIN")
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
                    // The default range is the last ten days, ending today.
                    FromDate.Text = DateTime.Now.AddDays(-10).ToString("yyyy-MM-dd");
                    ToDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
                    BindPreAppTransaction();
                }
                else
                {
                    // The value "DOWNLOAD" exports using the same filters as the on-screen list.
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
        private void BindPreAppTransaction()
        {
            DataSet ds = new DataSet();
            DateTime dateTime = DateTime.Parse(ToDate.Text).AddDays(1);
            Dictionary<string, object> Keyvalues = new Dictionary<string, object>
            {
                { "@p_Mode", 1 },
                { "@p_FromDate", FromDate.Text },
                { "@p_ToDate", dateTime.ToString("yyyy-MM-dd")},
                { "@p_Status", string.IsNullOrEmpty(Status.SelectedValue) ? null : Status.SelectedValue }
            };
            RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();
            ds = dataAccess.ExecuteSP("pr_buyorderdetails", Keyvalues);
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                int srNo = 1;

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string statusClass = "";
                    string deliveryStatus = "";


                    // Only the exact values "REJECTED" and "APPROVED" map to final states.
                    // Anything else, including null or lower case, is shown as Pending.
                    if (dr["Remarks"].ToString() == "REJECTED")
                    {
                        statusClass = "canceled";
                        deliveryStatus = "Rejected";
                    }
                    else if (dr["Remarks"].ToString() == "APPROVED")
                    {
                        statusClass = "completed";
                        deliveryStatus = "Approved";
                    }
                    else
                    {
                        statusClass = "pending";
                        deliveryStatus = "Pending";
                    }

                    // The View link opens /User/GetImage with source PaymentImage and the row's
                    // PreAppTransactionId in a new tab. The Approve and Reject buttons appear on
                    // every row, whatever its status. The id is passed unquoted to
                    // ProcessAccActivationRequest and AskRejectionRemark.
                    sb.Append($@"
                        <tr>
                            <td>{srNo}</td>
                            <td class='nowrap'>{dr["TransactionDate"]}</td>
                            <td>{HttpUtility.HtmlEncode(dr["Name"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["Email"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["PhoneNo"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["State"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["City"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["Pincode"])}</td>
                            <td>{Convert.ToDecimal(dr["Amount"]).ToString("0.00")}</td>
                            <td class='nowrap'>{HttpUtility.HtmlEncode(dr["Address"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["UTRNumber"])}</td>
                            <td class='text-center'><a class='btn btn-outline sm' target=""_blank"" href='/User/GetImage?source=PaymentImage&id={dr["PreAppTransactionId"]}'>View</a></td>
                            <td>
                                <button type='button' class='btn btn-info btn-sm' onclick='showOrderDetailsPopup({dr["PreAppTransactionId"]})'>
                                    View Order
                                </button>
                            </ td>
                            <td><span class='status-badge {statusClass}'>{deliveryStatus}</span></td>                            
                            <td class='nowrap'>
                                <button class='btn btn-primary sm' onclick='ProcessAccActivationRequest(""APPROVED"", null, {dr["PreAppTransactionId"]})'>Approve</button> 
                                <button class='btn btn-outline sm' onclick='AskRejectionRemark(""REJECTED"", {dr["PreAppTransactionId"]})'>Reject</button>
                            </td>
                        </tr>
                    ");

                    // The serial number counts from 1 in procedure order.
                    srNo++;
                }

                RequestList.InnerHtml = sb.ToString();
            }
            else
            {
                // A single cell spanning 18 columns shows the empty message across the table.
                RequestList.InnerHtml = $@"
                <tr>
                    <td colspan='18' class='text-center text-muted'>No records found</td>
                </tr>";
            }
        }

        /// <summary>
        /// msg must already have its single quotes escaped. The shared key "alert" lets only the
        /// first message in a request run.
        /// </summary>
        private void ShowMessage(string type, string msg)
        {
            string script = "showMessage('" + type + "', '" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }
        protected void FromDate_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Rebinds with the new FromDate and the current ToDate and status.
                BindPreAppTransaction();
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
                // Rebinds with the new ToDate, sent as the following day.
                BindPreAppTransaction();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        /// <summary>
        /// Builds the same parameters as BindPreAppTransaction, so the file holds exactly the rows
        /// the list shows. With no rows, Response.Write places an alert script into the output
        /// ahead of the page.
        /// </summary>
        private void Download()
        {
            DataSet ds = new DataSet();

            Dictionary<string, object> Keyvalues = new Dictionary<string, object>
            {
                { "@p_Mode", 1 },
                { "@p_FromDate", FromDate.Text },
                { "@p_ToDate", DateTime.Parse(ToDate.Text).AddDays(1).ToString("yyyy-MM-dd")},
                { "@p_Status", string.IsNullOrEmpty(Status.SelectedValue) ? null : Status.SelectedValue }
            };

            RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();
            ds = dataAccess.ExecuteSP("pr_buyorderdetails", Keyvalues);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                ExportToExcel(ds.Tables[0], "Order Details");
            }
            else
            {
                Response.Write("<script>alert('No data found to export.');</script>");
            }
        }
        /// <summary>
        /// Writes the table as HTML with an Excel content type and a quoted .xls file name, which
        /// Excel opens as a sheet. The header row starts with "Sr. No" and then lists each column
        /// name. Cell values are written with ToString and no encoding.
        /// </summary>
        private void ExportToExcel(DataTable dt, string filename)
        {
            // Clearing drops anything already buffered, so the download contains only the table.
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.Buffer = true;
            HttpContext.Current.Response.ContentType = "application/vnd.ms-excel";
            HttpContext.Current.Response.AddHeader("content-disposition", "attachment;filename=\"" + filename + ".xls\"");
            HttpContext.Current.Response.Charset = "";
            HttpContext.Current.Response.ContentEncoding = System.Text.Encoding.UTF8;

            System.IO.StringWriter sw = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htw = new System.Web.UI.HtmlTextWriter(sw);

            htw.WriteLine("<table border='1'>");
            htw.WriteLine("<tr>");
            htw.WriteLine("<th>Sr. No</th>");
            foreach (DataColumn column in dt.Columns)
            {
                htw.WriteLine("<th>" + column.ColumnName + "</th>");
            }
            htw.WriteLine("</tr>");

            int srNo = 1;

            foreach (DataRow row in dt.Rows)
            {
                htw.WriteLine("<tr>");
                // The "Sr. No" column counts from 1 in row order, independent of the data.
                htw.WriteLine("<td>" + (srNo++).ToString() + "</td>");
                foreach (DataColumn column in dt.Columns)
                {
                    htw.WriteLine("<td>" + row[column].ToString() + "</td>");
                }
                htw.WriteLine("</tr>");
            }

            htw.WriteLine("</table>");

            // Flush sends the table, and SuppressContent stops the page's own markup from being
            // appended. CompleteRequest then skips the remaining pipeline events without the
            // thread abort that Response.End raises.
            HttpContext.Current.Response.Output.Write(sw.ToString());
            HttpContext.Current.Response.Flush();
            HttpContext.Current.Response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
        protected void Status_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Rebinds with the newly chosen status, where an empty value means no status
                // filter.
                BindPreAppTransaction();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
    }
}
