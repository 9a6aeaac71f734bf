/*
 * Lets a signed-in user request account activation. First load shows the plan view and the status
 * of the user's existing request. Choosing a plan switches the MultiView to the payment view with
 * plan name and amount filled in. Activate sends user id, amount and UTR number to
 * pr_AccountActivation and returns to the plan view, while Back returns without sending. Errors
 * surface as browser alerts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RenneLin.GARNEZOServices;

namespace RenneLin.User
{
    public partial class AccountActivation : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // The view is set before the status query, so the plan view still shows if
                    // that query fails.
                    ViewAccActivation.SetActiveView(ViewPlan);
                    DisplayStatus();
                }
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", @"\'"));
            }
        }

        /// <summary>
        /// The text goes inside single quotes, hence the apostrophe escaping in the catch blocks;
        /// the fixed key alert allows one alert per response.
        /// </summary>
        private void Alert(string msg)
        {
            string script = $"alert('{msg}');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }

        protected void BasicPlan_Click(object sender, EventArgs e)
        {
            try
            {
                ViewAccActivation.SetActiveView(ViewPayment);
                ViewState["SelectedPlan"] = "BasicPlan";
                Plan.Value = "Basic Plan";
                // Amount is a form input, so Activate later sends whatever value is posted back
                // with it.
                Amount.Value = "700";
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", @"\'"));
            }
        }

        protected void ProPlan_Click(object sender, EventArgs e)
        {
            try
            {
                ViewAccActivation.SetActiveView(ViewPayment);
                ViewState["SelectedPlan"] = "ProPlan";
                Plan.Value = "Pro Plan";
                Amount.Value = "1200";
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", @"\'"));
            }
        }

        protected void Activate_Click(object sender, EventArgs e)
        {
            try
            {
                DataSet ds = new DataSet();
                // Amount and UTR number go as the raw input text.
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "@p_Mode", 1 },
                    { "@p_UserAccountId", AuthenticationHelper.CurrentUser().UserAccountId },
                    { "@p_Amount", Amount.Value },
                    { "@p_UTRNumber", UTRNumber.Value }
                };
                DataAccess data = new DataAccess();
                ds = data.ExecuteSP("pr_AccountActivation", parameters);
                // Reached only when the stored procedure call returns without an exception;
                // otherwise the error is alerted and the payment view stays.
                Alert("Account Activation Request Send Successfully!");
                // The status labels are not reloaded here and keep the values set on first load.
                ViewAccActivation.SetActiveView(ViewPlan);
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", @"\'"));
            }

        }

        protected void Back_Click(object sender, EventArgs e)
        {
            try
            {
                ViewAccActivation.SetActiveView(ViewPlan);
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", @"\'"));
            }
        }

        /// <summary>
        /// Reads the user's activation request and shows its status as a badge with its remark;
        /// with no request row the labels keep their markup values.
        /// </summary>
        private void DisplayStatus()
        {
            try
            {
                DataSet ds = new DataSet();
                DataAccess data = new DataAccess();
                ds = data.Execute($"SELECT Status, Remark FROM tbl_AccountActivationRequest WHERE UserAccountId = {AuthenticationHelper.CurrentUser().UserAccountId}");
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // Only the first row is used if several requests exist.
                    string status = ds.Tables[0].Rows[0]["Status"].ToString();
                    string remark = ds.Tables[0].Rows[0]["Remark"].ToString();
                    // Case-sensitive: APPROVED maps to completed, REJECTED to cancelled, PENDING
                    // to processing; any other status is shown without a badge class.
                    if (status == "APPROVED")
                    {
                        Status.CssClass += "status-badge completed";
                    }
                    else if (status == "REJECTED")
                    {
                        Status.CssClass += "status-badge cancelled";
                    }
                    else if(status == "PENDING")
                    {
                        Status.CssClass += "status-badge processing";
                    }
                    Status.Text = status;
                    StatusMessage.Text = remark;
                }
            }
            catch (Exception ex)
            {
                Alert(ex.Message.Replace("'", @"\'"));
            }
        }

    }
}
