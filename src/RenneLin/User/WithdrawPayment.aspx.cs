/*
 * Lets the signed-in user request a withdrawal and see their own request history. Each database
 * call goes through DataAccess.ExecuteSP on pr_WithdrawPayment, with @p_Mode choosing the action.
 * GetForUser fills the PaymentHistory grid. MakeReq records a new request, after which the grid is
 * reloaded and the inputs are cleared. Postbacks raised from client script are routed by their
 * event target in InitCustomeEvents. PaymentHistory_RowDataBound turns each row's raw status into
 * a styled badge.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenneLin.GARNEZOServices;

namespace RenneLin.User
{
    public partial class WithdrawPayment : System.Web.UI.Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        /// <summary>
        /// The history is queried only on the first request. On postbacks it is not re-queried
        /// here; btnWithdraw_Click reloads it after a new request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    LoadRequests();
                }
                else
                {
                    InitCustomeEvents();
                }
            }
            catch (Exception ex)
            {
                // Apostrophes are escaped because ShowMessage puts the text inside single-quoted
                // JavaScript.
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        /// <summary>
        /// postEventSourceID and postEventArgumentID are the Page constants for __EVENTTARGET and
        /// __EVENTARGUMENT. A client call such as __doPostBack('DeleteRequest', id) therefore
        /// arrives with ctrlname "DeleteRequest" and args holding the id.
        /// </summary>
        private void InitCustomeEvents()
        {
            if (IsPostBack)
            {
                string ctrlname = Page.Request.Params[postEventSourceID];
                string args = Page.Request.Params[postEventArgumentID];

                if (ctrlname == "EditRequest")
                {
                    LoadRequest(args);
                }
                else if (ctrlname == "DeleteRequest")
                {
                    DeleteRequest(args);
                }
            }
        }

        private void ShowMessage(string type, string msg)
        {
            string script = $"showMessage('{type}', '{msg}');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }

        /// <summary>
        /// Page.IsValid reflects validators such as AmountV, which requires an amount. When
        /// validation fails, the handler checks whether the postback target was DOWNLOAD and passes
        /// its argument to PrintVoucher.
        /// </summary>
        protected void btnWithdraw_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.Page.IsValid)
                {
                    // Amount and Remark go to the procedure as the raw text the user typed.
                    Dictionary<string, object> param = new Dictionary<string, object>
                    {
                        { "@p_Mode", "MakeReq" },
                        { "@p_UserAccountId", AuthenticationHelper.CurrentUser().UserAccountId },
                        { "@p_Amount", Amount.Text },
                        { "@p_Remark", Remark.Text },

                    };

                    DataAccess da = new DataAccess();
                    da.ExecuteSP("pr_WithdrawPayment", param);

                    // Reloading first makes the new pending request appear in the grid before the
                    // form is cleared and the success message shown.
                    LoadRequests();
                    Clear();
                    ShowMessage("success", "Payment withdrawal request sent successfully. Awaiting admin approval.");
                }
                else
                {
                    string ctrlname = Page.Request.Params[postEventSourceID];
                    string args = Page.Request.Params[postEventArgumentID];
                    if (ctrlname == "DOWNLOAD")
                    {
                        PrintVoucher(args);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }


        /// <summary>
        /// Binding the DataSet itself makes the grid use its first table. When no rows come back,
        /// only the label changes; PaymentHistory is not rebound, so it keeps whatever it last
        /// displayed.
        /// </summary>
        private void LoadRequests()
        {
            DataSet ds = new DataSet();

            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "@p_Mode", "GetForUser" },
                { "@p_UserAccountId",AuthenticationHelper.CurrentUser().UserAccountId }
            };

            DataAccess da = new DataAccess();
            ds = da.ExecuteSP("pr_WithdrawPayment", param);
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                PaymentHistory.DataSource = ds;
                PaymentHistory.DataBind();
                uxDataLabel.Visible = false;

            }
            else
            {
                uxDataLabel.Text = "Record Does Not Exists.";
                uxDataLabel.Visible = true;
                uxDataLabel.Attributes["style"] = "color: red; font-weight: bold;";
            }


        }

        private void LoadRequest(string id)
        {
        }

        private void DeleteRequest(string id)
        {
        }

        private void PrintVoucher(string id)
        {

        }

        private void Clear()
        {
            Amount.Text = string.Empty;
            Remark.Text = string.Empty;

        }

        /// <summary>
        /// Status text is trimmed and upper-cased before matching, so " complete " counts as
        /// COMPLETE. That row gets the completed badge and a visible btnPrintVoucher. CANCEL gets
        /// the cancelled badge. Any other value, including an empty one, is shown as Pending.
        /// </summary>
        protected void PaymentHistory_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            try
            {
                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                    // Get Status Label and Action Controls
                    System.Web.UI.WebControls.Label statusLabel = (System.Web.UI.WebControls.Label)e.Row.FindControl("Status");
                    Control btnPrintVoucher = e.Row.FindControl("btnPrintVoucher");

                    if (statusLabel != null)
                    {
                        string status = statusLabel.Text.Trim().ToUpper();
                        switch (status)
                        {
                            case "COMPLETE":
                                statusLabel.CssClass = "status-badge completed";
                                statusLabel.Text = "Complete";
                                // FindControl returns null when the row has no btnPrintVoucher.
                                // The resulting exception is caught below and shown as an error
                                // message.
                                btnPrintVoucher.Visible = true;
                                break;
                            case "CANCEL":
                                statusLabel.CssClass = "status-badge cancelled";
                                statusLabel.Text = "Cancel";
                                break;
                            default: // PENDING
                                statusLabel.CssClass = "status-badge pending";
                                statusLabel.Text = "Pending";
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

    }

}
