/*
 * Admin page listing order transactions in a date range, optionally filtered by status, with a
 * delivery-status dropdown and an approval badge for each order. BindDeliveryStatus calls
 * pr_GetOrderHistoryDetails and writes the table body as an HTML string into RequestList. Rows are
 * therefore rebuilt from the database on every status or date change, rather than kept in view
 * state. Each dropdown and View Order button carries the transaction id for client-side script,
 * through data-id and the showOrderDetailsPopup argument.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace RenneLin.User
{
    public partial class TransportStatus : System.Web.UI.Page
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
                if (!IsPostBack)
                {
                    // Default range is the last ten days up to today, e.g. on the 20th From holds
                    // the 10th.
                    FromDate.Text = DateTime.Now.AddDays(-10).ToString("yyyy-MM-dd");
                    ToDate.Text = System.DateTime.Now.ToString("yyyy-MM-dd");
                    BindDeliveryStatus();
                }
                else
                {
                    var command = Request[postEventSourceID];
                    if (command == "DOWNLOAD")
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        private void BindDeliveryStatus()
        {
            DataSet viewrequests = new DataSet();
            // The upper bound sent is the day after ToDate, e.g. To = the 20th goes as the 21st;
            // DateTime.Parse throws on text that is not a date, and every caller catches that and
            // shows the message.
            DateTime tDate = DateTime.Parse(ToDate.Text).AddDays(1);

            // An empty Status selection is sent as null rather than "".
            Dictionary<string, object> items = new Dictionary<string, object>
             {
                {"@p_Mode",1},
                {"@p_UserAccountId",1},
                {"@p_FromDate",FromDate.Text},
                {"@p_ToDate",tDate.ToString("yyyy-MM-dd")},
                {"@p_Status",string.IsNullOrEmpty(Status.SelectedValue) ? null : Status.SelectedValue}

             };

            GARNEZOServices.DataAccess dataAccess = new GARNEZOServices.DataAccess();
            viewrequests = dataAccess.ExecuteSP("pr_GetOrderHistoryDetails", items);

            if (viewrequests.Tables.Count > 0 && viewrequests.Tables[0].Rows.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                // Gives a 1-based serial number in each row's first cell.
                int index = 1;
                foreach (DataRow row in viewrequests.Tables[0].Rows)
                {
                    string statusClass = "";
                    string statusText = "";
                    // Badge from Remarks: "REJECTED" gives canceled/Rejected and "APPROVED" gives
                    // completed/Approved; anything else, including a null column (DBNull gives
                    // ""), shows Pending.
                    if (row["Remarks"].ToString() == "REJECTED")
                    {
                        statusClass = "canceled";
                        statusText = "Rejected";
                    }
                    else if (row["Remarks"].ToString() == "APPROVED")
                    {
                        statusClass = "completed";
                        statusText = "Approved";
                    }
                    else
                    {
                        statusClass = "pending";
                        statusText = "Pending";
                    }

                    // Disable dropdown if status is Delivered
                    string deliveryStatus = row["DeliveryStatus"].ToString();
                    // Delivered orders render their select disabled; an option is marked selected
                    // only when DeliveryStatus equals its value exactly, so any other value marks
                    // none and the browser shows the first option, Pending.
                    string disabledAttr = deliveryStatus == "Delivered" ? "disabled" : "";

                    // Text columns pass through HtmlEncode; Amount is formatted to two decimals,
                    // e.g. 1500 becomes 1500.00, and a null Amount makes Convert.ToDecimal throw.
                    sb.Append($@"
                    <tr>
                        <td>{index}</td>
                        <td class='nowrap'>{HttpUtility.HtmlEncode(row["TransactionDate"])}</td>
                        <td>{HttpUtility.HtmlEncode(row["Name"])}</td>
                        <td>{HttpUtility.HtmlEncode(row["Email"])}</td>
                        <td>{HttpUtility.HtmlEncode(row["PhoneNo"])}</td>
                        <td>{HttpUtility.HtmlEncode(row["Pincode"])}</td>
                        <td class='nowrap'>{HttpUtility.HtmlEncode(row["Address"])}</td>
                        <td>{Convert.ToDecimal(row["Amount"]).ToString("0.00")}</td>
                        <td>{HttpUtility.HtmlEncode(row["UTRNumber"])}</td>
                        <td>
                            <select class='form-select delivery-status-dropdown delivery-dropdown' data-id='{HttpUtility.HtmlEncode(row["PreAppTransactionId"])}' {disabledAttr}>
                                <option value='Pending' {(deliveryStatus == "Pending" ? "selected" : "")}>Pending</option>
                                <option value='Dispatched' {(deliveryStatus == "Dispatched" ? "selected" : "")}>Dispatched</option>
                                <option value='InTransit' {(deliveryStatus == "InTransit" ? "selected" : "")}>In Transit</option>
                                <option value='Delivered' {(deliveryStatus == "Delivered" ? "selected" : "")}>Delivered</option>
                                <option value='Cancelled' {(deliveryStatus == "Cancelled" ? "selected" : "")}>Cancelled</option>
                                <option value='Returned' {(deliveryStatus == "Returned" ? "selected" : "")}>Returned</option>
                            </select>
                        </td>
                        <td>
                            <button type='button' class='btn btn-info btn-sm' onclick='showOrderDetailsPopup({row["PreAppTransactionId"]})'>
                                View Order
                            </button>
                        </td>
                        <td><span class='status-badge {statusClass}'>{statusText}</span></td>
                    </tr>");

                    index++;
                }

                // Replaces the whole body each time, so no rows from a previous filter remain.
                RequestList.InnerHtml = sb.ToString();
            }
            else
            {
                // A single placeholder row is written when the procedure returns no rows.
                RequestList.InnerHtml = $@"
                <tr>
                    <td colspan='18' class='text-center text-muted'>No records found</td>
                </tr>";
            }
        }

        /// <summary>
        /// The status and both date handlers rebuild the table from the current values of all three
        /// filters, not just the one that changed.
        /// </summary>
        protected void Status_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                BindDeliveryStatus();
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
                BindDeliveryStatus();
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
                BindDeliveryStatus();
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        private void Alert(string msg)
        {
            string script = "alert('" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }

        private void ShowMessage(string type, string msg)
        {
            string script = "showMessage('" + type + "', '" + msg + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }
    }
}
