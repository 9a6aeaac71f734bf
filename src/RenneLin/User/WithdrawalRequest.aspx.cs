/*
 * Gives administrators a filtered list of every user's withdrawal requests and lets them complete
 * or cancel each one; OnInit sends anyone whose role is not ADMIN to the dashboard. LoadRequests
 * reads the date range, the status list and one optional search criterion. It calls
 * pr_WithdrawPayment in GetForAdmin mode and renders the rows as HTML into RequestList, and each
 * filter handler simply calls it again. Row buttons post back as CancelRequest or ApproveRequest
 * with a request id, which leads to an Acknowledge call. A DOWNLOAD postback exports the same
 * filters to Excel through PrintForAdmin mode.
 */
using RenneLin.GARNEZOServices;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenneLin.User
{
    public partial class WithdrawalRequest : System.Web.UI.Page
    {


        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The role must equal "ADMIN" exactly, case included. Response.Redirect with one
            // argument ends the response, so no later page code runs for other users.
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
                    // On first load the range defaults to the first day of the current month
                    // through today, both as yyyy-MM-dd text, and is queried at once.
                    DateTime firstDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    string firstDayFormatted = firstDay.ToString("yyyy-MM-dd");
                    FromDate.Text = firstDayFormatted;
                    ToDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
                    LoadRequests();
                }
                else
                {
                    InitCustomeEvents();
                }

            }
            catch (Exception ex)
            {
                // JavaScriptStringEncode escapes quotes, backslashes and control characters so the
                // message can sit inside the single-quoted string that ShowMessage builds.
                ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
            }
        }

        /// <summary>
        /// Runs from Page_Load, which ASP.NET calls before control events such as uSearch_Click.
        /// The argument is expected to be the PaymentRequestId that the row buttons built in
        /// LoadRequests pass to the client functions Approve and AskCancelRemark.
        /// </summary>
        private void InitCustomeEvents()
        {
            if (IsPostBack)
            {
                string ctrlname = Page.Request.Params[postEventSourceID];
                string args = Page.Request.Params[postEventArgumentID];
                if (ctrlname == "CancelRequest")
                {
                    CancelRequest(args);
                }
                else if (ctrlname == "ApproveRequest")
                {
                    ApproveRequest(args);
                }
                else if (ctrlname == "DOWNLOAD")
                {
                    Download();
                }
            }
        }

        /// <summary>
        /// Marks the request CANCEL through Acknowledge mode and sends the text in the Remark input
        /// as the rejection reason. There is no catch here, so an exception rises to the one in
        /// Page_Load. The list is rebuilt afterwards so the row shows its new status and disabled
        /// buttons.
        /// </summary>
        private void CancelRequest(string id)
        {


            var param = new Dictionary<string, object>
            {
                { "@p_Mode", "Acknowledge" },
                {"@p_Status","CANCEL" },
                {"@p_RejectionRemark", Remark.Value },
                { "@p_PaymentRequestId", id}
            };
            DataAccess da = new DataAccess();
            da.ExecuteSP("pr_WithdrawPayment", param);

            ShowMessage("success", "Payment withdrawal request cancel successfully!");
            LoadRequests();
        }

        /// <summary>
        /// Same Acknowledge call with status COMPLETE and no rejection remark; the reload turns the
        /// row to completed.
        /// </summary>
        private void ApproveRequest(string id)
        {


            var param = new Dictionary<string, object>
            {
                { "@p_Mode", "Acknowledge" },
                {"@p_Status","COMPLETE" },
                {"@p_PaymentRequestId", id}

            };
            DataAccess da = new DataAccess();
            da.ExecuteSP("pr_WithdrawPayment", param);

            ShowMessage("success", "Payment Withdrawal Request Completed Successfully!");
            LoadRequests();
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal: O'Neil
        /// becomes O''Neil. Null stays null, and string concatenation treats it as empty, so a
        /// blank search yields LIKE '%%'.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }


        /// <summary>
        /// Builds the admin list from the current filter controls; search, clear, both dates, the
        /// status list and both Acknowledge actions all come back here. An empty status selection
        /// is sent as null rather than as an empty string.
        /// </summary>
        private void LoadRequests()
        {
            DataSet ds = new DataSet();


            var param = new Dictionary<string, object>
            {
                {"@p_Mode", "GetForAdmin" },
                {"@p_FromDate",FromDate.Text },
                {"@p_ToDate", ToDate.Text },
                {"@p_Status",string.IsNullOrEmpty(uxstatus.SelectedValue)?null: uxstatus.SelectedValue }
            };

            // The chosen criterion becomes a text fragment beginning with AND, passed whole as
            // @p_SearchCriteria. For criterion "1" and search text ab, the value is AND UserId
            // LIKE '%ab%'. Phone number ("8") uses exact equality instead of LIKE. With no
            // criterion selected, @p_SearchCriteria is not added at all.
            if (!string.IsNullOrEmpty(uxcriteria.SelectedValue))
            {
                switch (uxcriteria.SelectedValue)
                {
                    case "1": // User Id
                        param.Add("@p_SearchCriteria", "AND UserId LIKE '%" + EscapeSql(uxSerachCriteriatxt.Text) + "%'");
                        break;
                    case "2": // Full Name
                        param.Add("@p_SearchCriteria", "AND NameAsPerBankPassbook LIKE '%" + EscapeSql(uxSerachCriteriatxt.Text) + "%'");
                        break;
                    case "3": // Account Number
                        param.Add("@p_SearchCriteria", "AND AccountNo LIKE '%" + EscapeSql(uxSerachCriteriatxt.Text) + "%'");
                        break;

                    case "4": // Bank Name
                        param.Add("@p_SearchCriteria", "AND ENTERBANKNAME LIKE '%" + EscapeSql(uxSerachCriteriatxt.Text) + "%'");
                        break;

                    case "5": // IFSC Code
                        param.Add("@p_SearchCriteria", "AND IFSCCode LIKE '%" + EscapeSql(uxSerachCriteriatxt.Text) + "%'");
                        break;
                    case "8": // Phone No
                        param.Add("@p_SearchCriteria", "AND PhoneNo = " + "'" + EscapeSql(uxSerachCriteriatxt.Text) + "'");
                        break;
                    // Status search needs a status chosen in uxstatus. Without one it warns and
                    // returns before querying, leaving the table as it was.
                    // SelectedItem.ToString() gives the item's display text, not its value.
                    case "6": // Status
                        if (uxstatus.SelectedValue == "")
                        {
                            ShowMessage("error", "Select Status");
                            return;
                        }
                        param.Add("@p_SearchCriteria", "AND Status = " + "'" + uxstatus.SelectedItem.ToString() + "'");
                        break;
                    // Any other value, including "7" for date search, sends a null criterion,
                    // leaving only the date range and status to filter.
                    default:
                        param.Add("@p_SearchCriteria", null);
                        break;
                }

            }

           

            DataAccess da = new DataAccess();
            ds = da.ExecuteSP("pr_WithdrawPayment", param);
            // Each row's Status decides its badge. COMPLETE and CANCEL get completed or cancelled,
            // and both action buttons gain the disabled class and attribute. Any other status is
            // shown as Pending with live buttons.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                StringBuilder html = new StringBuilder();

                // count is a display serial starting at 1, independent of PaymentRequestId.
                int count = 1;
                foreach (DataRow row in ds.Tables[0].Rows)
                {

                    string status = "";
                    string canceltext = "";
                    string complete = "";
                    string completeText = "";
                    if (row["Status"].ToString() == "COMPLETE")
                    {
                        status = "completed";
                        canceltext = "Complete";
                        complete = "disabled";
                        completeText = "disabled";
                    }
                    else if (row["Status"].ToString() == "CANCEL")
                    {
                        status = "cancelled";
                        canceltext = "Cancel";
                        complete = "disabled";
                        completeText = "disabled";
                    }
                    else
                    {
                        status = "pending";
                        canceltext = "Pending";
                    }

                    // Text columns are HTML-encoded. The six amounts go through Convert.ToDecimal
                    // and format 0.00, so 1234.5 shows as 1234.50, and a DBNull amount throws
                    // InvalidCastException. PaymentRequestId also names the status and
                    // response-date elements, for example status-42, and is the argument to
                    // Approve and AskCancelRemark.
                    html.Append(
                        $@"
                        <tr>
                            <td class='nowrap'>{count}</td>
                           <td class='nowrap'>{row["RequestDate"]}</td>
                            <td class='nowrap'>{HttpUtility.HtmlEncode(row["UserId"])}</td>
                            <td class='nowrap'>{HttpUtility.HtmlEncode(row["NameAsPerBankPassbook"])}</td>
                            <td class='nowrap'>{HttpUtility.HtmlEncode(row["PhoneNo"])}</td>
                            <td class='nowrap'>{HttpUtility.HtmlEncode(row["BankName"])}</td>
                            <td class='nowrap'>{HttpUtility.HtmlEncode(row["IFSCCode"])}</td>
                            <td class='nowrap'>{HttpUtility.HtmlEncode(row["AccountNo"])}</td>
                            <td class='nowrap'>{Convert.ToDecimal(row["OpeningBalance"]).ToString("0.00")}</td>
                            <td class='nowrap'>{Convert.ToDecimal(row["DebitAmount"]).ToString("0.00")}</td>
                            <td class='nowrap'>{Convert.ToDecimal(row["ClosingBalance"]).ToString("0.00")}</td>
                            <td class='nowrap'>{Convert.ToDecimal(row["ServiceCharge"]).ToString("0.00")}</td>
                            <td class='nowrap'>{Convert.ToDecimal(row["TDS"]).ToString("0.00")}</td>
                            <td class='nowrap'>{Convert.ToDecimal(row["CreditedAmount"]).ToString("0.00")}</td>
                            <td class='nowrap'>{HttpUtility.HtmlEncode(row["Remark"])}</td>
                            <td class='nowrap'>{row["PaymentRequestId"]}</td>
                            <td class='nowrap' id='responseDate-{row["PaymentRequestId"]}'>{row["ResponseDate"]}</td>
                            <td class='nowrap'><span class='status-badge {status}' id='status-{row["PaymentRequestId"]}'>{canceltext}</span></td>                   
                            <td class='nowrap'>
                                <button class='btn btn-primary sm {complete}' onclick='Approve({row["PaymentRequestId"]})' {completeText}>Complete</button> 
                                <button class='btn btn-outline sm {complete}' onclick='AskCancelRemark({row["PaymentRequestId"]})' {completeText}>Cancel</button>
                            </td>
                        </tr>
                    ");

                    count++;
                }

                // The built string replaces RequestList's contents, dropping rows from any
                // previous search.
                RequestList.InnerHtml = html.ToString();
            }
            else
            {
                // Clearing to null removes stale rows, so an empty result does not keep showing
                // the previous ones.
                RequestList.InnerHtml = null;
                ShowMessage("error", "Records does not exists.");
            }


        }
        /// <summary>
        /// Every message on this page uses the key "alert", so ScriptManager emits only the first
        /// one registered in a request.
        /// </summary>
        private void ShowMessage(string type, string msg)
        {
            string script = $"showMessage('{type}', '{msg}');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }


        private void Download()
        {

            DataSet ds = new DataSet();


            var param = new Dictionary<string, object>
            {
                {"@p_Mode", "PrintForAdmin" },
                {"@p_FromDate",FromDate.Text },
                {"@p_ToDate", ToDate.Text },
                {"@p_Status",string.IsNullOrEmpty(uxstatus.SelectedValue)?null: uxstatus.SelectedValue }
            };

            if (!string.IsNullOrEmpty(uxcriteria.SelectedValue))
            {
                switch (uxcriteria.SelectedValue)
                {
                    case "1": // User Id
                        param.Add("@p_SearchCriteria", "AND UserId LIKE '%" + EscapeSql(uxSerachCriteriatxt.Text) + "%'");
                        break;
                    case "2": // Full Name
                        param.Add("@p_SearchCriteria", "AND NameAsPerBankPassbook LIKE '%" + EscapeSql(uxSerachCriteriatxt.Text) + "%'");
                        break;
                    case "3": // Account Number
                        param.Add("@p_SearchCriteria", "AND AccountNo LIKE '%" + EscapeSql(uxSerachCriteriatxt.Text) + "%'");
                        break;

                    case "4": // Bank Name
                        param.Add("@p_SearchCriteria", "AND ENTERBANKNAME LIKE '%" + EscapeSql(uxSerachCriteriatxt.Text) + "%'");
                        break;

                    case "5": // IFSC Code
                        param.Add("@p_SearchCriteria", "AND IFSCCode LIKE '%" + EscapeSql(uxSerachCriteriatxt.Text) + "%'");
                        break;
                    case "8": // Phone No
                        param.Add("@p_SearchCriteria", "AND PhoneNo = " + "'" + EscapeSql(uxSerachCriteriatxt.Text) + "'");
                        break;

                    default:
                        param.Add("@p_SearchCriteria", null);
                        break;
                }

            }

            DataAccess da = new DataAccess();
            ds = da.ExecuteSP("pr_WithdrawPayment", param);

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                Export export = new Export();
                export.ToExcel(ds.Tables[0], "Withdrawal Request");
            }
            else
            {
                ShowMessage("error", "No data found to export.");
            }

        }

        /// <summary>
        /// Clears the search text and relabels the textbox for the chosen criterion. "7" keeps the
        /// view but hides the text input, since date search relies on FromDate and ToDate. Choosing
        /// the empty item deactivates ViewCriteria entirely. Nothing is queried here, so the new
        /// criterion takes effect on the next LoadRequests call.
        /// </summary>
        protected void uxcriteria_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                uxSerachCriteriatxt.Text = string.Empty;
                if (!string.IsNullOrEmpty(uxcriteria.SelectedValue))
                {

                    switch (uxcriteria.SelectedValue)
                    {
                        case "":
                            ViewCriteria.SetActiveView(ViewTextbox);
                            LoadRequests();
                            uxtextcriteria.Visible = false;
                            break;
                        case "1": // User Id
                            ViewCriteria.SetActiveView(ViewTextbox);
                            Label2.Text = "USER ID";
                            uxtextcriteria.Visible = true;
                            break;
                        case "2": // Full Name
                            ViewCriteria.SetActiveView(ViewTextbox);
                            Label2.Text = "FULL NAME";
                            uxtextcriteria.Visible = true;
                            break;
                        case "3": // Account Number
                            ViewCriteria.SetActiveView(ViewTextbox);
                            Label2.Text = "Account Number";
                            uxtextcriteria.Visible = true;
                            break;

                        case "4": // Bank Name
                            ViewCriteria.SetActiveView(ViewTextbox);
                            Label2.Text = "Bank Name";
                            uxtextcriteria.Visible = true;
                            break;

                        case "5": // IFSC Code
                            ViewCriteria.SetActiveView(ViewTextbox);
                            Label2.Text = "Bank Ac";
                            uxtextcriteria.Visible = true;
                            break;
                        case "8": // Phone No
                            ViewCriteria.SetActiveView(ViewTextbox);
                            Label2.Text = "Phone Number";
                            uxtextcriteria.Visible = true;
                            break;
                        case "7": // Date Search
                            ViewCriteria.SetActiveView(ViewTextbox);
                            Label2.Text = "Date Search";
                            uxtextcriteria.Visible = false;

                            break;
                    }
                }
                else
                {
                    ViewCriteria.ActiveViewIndex = -1;
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
            }
        }

        protected void uSearch_Click(object sender, EventArgs e)
        {
            try
            {
                LoadRequests();
            }
            catch (Exception ex)
            {
                ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
            }
        }

        /// <summary>
        /// Setting SelectedValue to "" requires uxcriteria to hold an item with an empty value;
        /// otherwise DropDownList throws. The change handler is called directly with null
        /// arguments, which it does not read, so ViewCriteria is deactivated before the unfiltered
        /// list reloads.
        /// </summary>
        protected void uxClear_Click(object sender, EventArgs e)
        {
            uxSerachCriteriatxt.Text = "";
            uxcriteria.SelectedValue = "";
            uxcriteria_SelectedIndexChanged(null, null);
            LoadRequests();
        }

        /// <summary>
        /// Changing either date reloads the list at once; the date text is passed to the procedure
        /// unparsed.
        /// </summary>
        protected void FromDate_TextChanged(object sender, EventArgs e)
        {
            try
            {
                LoadRequests();
            }
            catch (Exception ex)
            {
                ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
            }
        }
        protected void ToDate_TextChanged(object sender, EventArgs e)
        {
            try
            {
                LoadRequests();
            }
            catch (Exception ex)
            {
                ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
            }
        }
        /// <summary>
        /// A new status reloads the list. The status also feeds the "6" criterion, which reads this
        /// control's selected text.
        /// </summary>
        protected void uxstatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoadRequests();
            }
            catch (Exception ex)
            {
                ShowMessage("error", HttpUtility.JavaScriptStringEncode(ex.Message));
            }
        }
    }
}
