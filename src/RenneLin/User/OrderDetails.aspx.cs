/*
 * Order history page for non-admin users; admins are redirected to the dashboard in OnInit. On the
 * first request, the range defaults to the last ten days and BindDeliveryStatus renders the user's
 * orders from pr_GetOrderHistoryDetails. Rows are built as HTML table rows in a StringBuilder and
 * written into RequestList. Each row carries a status badge and a button that opens an order popup
 * on the client.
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
    public partial class OrderDetails : System.Web.UI.Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // This is the reverse of the admin-only pages: only the role "ADMIN" is redirected
            // here.
            if (RenneLin.GARNEZOServices.AuthenticationHelper.CurrentUser().Role == "ADMIN")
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
                    // The range is the last ten days. On the 20th, FromDate becomes the 10th and
                    // ToDate the 20th.
                    FromDate.Text = DateTime.Now.AddDays(-10).ToString("yyyy-MM-dd");
                    ToDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
                    BindDeliveryStatus();
                }
                else
                {
                    string eventTarget = Request[postEventSourceID];

                    if (eventTarget == "DOWNLOAD")
                    {

                    }

                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        /// <summary>
        /// Sends the current user's UserAccountId and an optional Status, where empty becomes null.
        /// DateTime.Parse throws on an empty or unparseable ToDate, and Page_Load's catch reports
        /// it.
        /// </summary>
        private void BindDeliveryStatus()
        {
            DataSet ds = new DataSet();
            // The day after ToDate is sent as @p_ToDate. A ToDate of the 15th is sent as the 16th,
            // so the bound passed is the start of the following day.
            DateTime dateTime = DateTime.Parse(ToDate.Text).AddDays(1);
            Dictionary<string, object> Keyvalues = new Dictionary<string, object>
            {
                { "@p_Mode", 1 },
                { "@p_UserAccountId", RenneLin.GARNEZOServices.AuthenticationHelper.CurrentUser().UserAccountId},
                { "@p_FromDate", FromDate.Text },
                { "@p_ToDate", dateTime.ToString("yyyy-MM-dd")},
                { "@p_Status", string.IsNullOrEmpty(Status.SelectedValue) ? null : Status.SelectedValue }
            };
            RenneLin.GARNEZOServices.DataAccess dataAccess = new RenneLin.GARNEZOServices.DataAccess();
            ds = dataAccess.ExecuteSP("pr_GetOrderHistoryDetails", Keyvalues);
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                int srNo = 1;

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string statusClass = "";
                    string deliveryStatus = dr["DeliveryStatus"].ToString();

                    // Both "Cancelled" and "Returned" get the canceled badge, and "Delivered" gets
                    // completed. Any other text, including empty, is shown as pending. The
                    // comparisons are case-sensitive.
                    if (deliveryStatus == "Cancelled" || deliveryStatus == "Returned")
                    {
                        statusClass = "canceled";
                    }
                    else if (deliveryStatus == "Delivered")
                    {
                        statusClass = "completed";
                    }
                    else
                    {
                        statusClass = "pending";
                    }

                    // Name, Email, PhoneNo, Pincode and Address are HTML-encoded, while
                    // TransactionDate is inserted as it is. Amount must convert to decimal and is
                    // shown with two decimals, so 1234.5 becomes 1234.50. PreAppTransactionId is
                    // passed unquoted to showOrderDetailsPopup.
                    sb.Append($@"
                        <tr>
                            <td>{srNo}</td>
                            <td class='nowrap'>{dr["TransactionDate"]}</td>
                            <td>{HttpUtility.HtmlEncode(dr["Name"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["Email"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["PhoneNo"])}</td>
                            <td>{HttpUtility.HtmlEncode(dr["Pincode"])}</td>
                            <td class='nowrap'>{HttpUtility.HtmlEncode(dr["Address"])}</td>
                            <td>{Convert.ToDecimal(dr["Amount"]).ToString("0.00")}</td>
                            <td>
                                <button type='button' class='btn btn-info btn-sm' onclick='showOrderDetailsPopup({dr["PreAppTransactionId"]})'>
                                    View Order
                                </button>
                            </ td>
                            <td><span class='status-badge {statusClass}'>{deliveryStatus}</span></td>                            
                            
                        </tr>
                    ");

                    // The serial number counts rows from 1 in the order the procedure returns
                    // them.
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
        private void Alert(string msg)
        {
            string script = "alert('" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }
        /// <summary>
        /// Same pattern as Alert, but it calls the page's showMessage function with a type. Both
        /// share the key "alert", so only the first one registered in a request runs.
        /// </summary>
        private void ShowMessage(string type, string msg)
        {
            string script = "showMessage('" + type + "', '" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }
    }
}
