/*
 * Lets the signed-in user request a course upgrade, with the course id taken from the id request
 * value. The first load checks the user's status for that course and fills in the plan name and
 * price. If the course is already purchased or a request is pending, a status badge appears and
 * the Activate button is hidden. Activate_Click sends the UTR number and the uploaded payment
 * screenshot to pr_AccountUpgradation with mode 1.
 */
using RenneLin.GARNEZOServices;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;

namespace RenneLin.User
{
    public partial class upgradePlan : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // Without an id, nothing is checked or filled.
                    if (Request["id"] != null && !string.IsNullOrEmpty(Request["id"]))
                    {
                        ValidateId(Request["id"]);
                        LoadDetails(Request["id"]);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
        private void ShowMessage(string type, string msg)
        {
            string script = $"showMessage('{type}', '{msg}');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }
        /// <summary>
        /// A non-numeric id returns silently and leaves the form as is. A purchase is checked
        /// before a pending request, so when both exist the badge shows Activate; with neither, the
        /// button stays visible.
        /// </summary>
        private void ValidateId(string id)
        {
            long courseId;
            if (!long.TryParse(id, out courseId))
            {
                return;
            }
            DataAccess da = new DataAccess();
            DataSet ds = new DataSet();
            // Any row in tbl_PurchasedCourses for this course and user counts as activated.
            ds = da.Execute(string.Format("SELECT PurchasedCoursId FROM tbl_PurchasedCourses WHERE CourseId = {0} AND UserAccountId = {1}", courseId, AuthenticationHelper.CurrentUser().UserAccountId));
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                Status.InnerText = "Activate";
                Status.Attributes.Add("class", "status-badge completed");
                Remarks.InnerText = "This course is activated.";
                ShowMessage("error", "Selected course already activated");
                Activate.Visible = false;
                StatusWrapper.Visible = true;
            }
            else
            {
                // Only rows with Status PENDING count; any other request state leaves the form
                // open.
                ds = da.Execute(string.Format("SELECT AccountUpgradationRequestId FROM tbl_AccountUpgradationRequest WHERE CourseId = {0} AND UserAccountId = {1} AND Status = 'PENDING'", courseId, AuthenticationHelper.CurrentUser().UserAccountId));
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    Status.InnerText = "Processing";
                    Status.Attributes.Add("class", "status-badge processing");
                    Remarks.InnerText = "Your request to purchase this course is under process.";
                    ShowMessage("error", "You already send the request to activate this course.");
                    Activate.Visible = false;
                    StatusWrapper.Visible = true;
                }
            }
        }
        /// <summary>
        /// Fills Plan and Amount from tbl_Courses, and an unknown id leaves both empty. Price is
        /// formatted to two decimals, e.g. 1500 becomes 1500.00 and 99.5 becomes 99.50.
        /// </summary>
        private void LoadDetails(string id)
        {
            long courseId;
            if (!long.TryParse(id, out courseId))
            {
                return;
            }
            DataAccess da = new DataAccess();
            DataSet ds = new DataSet();
            ds = da.Execute("SELECT Course, Price FROM tbl_Courses WHERE CourseId = " + courseId);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                Plan.Value = ds.Tables[0].Rows[0]["Course"].ToString();
                Amount.Value = Convert.ToDecimal(ds.Tables[0].Rows[0]["Price"]).ToString("0.00");
            }
        }

        protected void Activate_Click(object sender, EventArgs e)
        {
            try
            {
                // IsValid reflects the required-field validators on the UTR number and the
                // screenshot.
                if (IsValid)
                {
                    if (Request["id"] != null && !string.IsNullOrEmpty(Request["id"]))
                    {
                        byte[] bytes = null;
                        if (PaymentSS.HasFile)
                        {
                            // Reads the whole upload, ContentLength bytes, into memory for the
                            // procedure's byte parameter.
                            using (BinaryReader br = new BinaryReader(PaymentSS.PostedFile.InputStream))
                            {
                                bytes = br.ReadBytes(PaymentSS.PostedFile.ContentLength);
                            }
                        }
                        else
                        {
                            ShowMessage("error", "Select Payment Screenshot.");
                            return;
                        }
                        Dictionary<string, object> param = new Dictionary<string, object>()
                        {
                            {"@p_Mode",1},
                            {"@p_UserAccountId", AuthenticationHelper.CurrentUser().UserAccountId},
                            {"@p_CourseId", Request["id"]},
                            {"@p_UTRNumber", UTRNumber.Value},
                            {"@p_PaymentSS", bytes != null ? (object)bytes : DBNull.Value }
                        };
                        DataAccess da = new DataAccess();
                        da.ExecuteSP("pr_AccountUpgradation", param);
                        // Reached only if the procedure call threw nothing; the form and the
                        // button stay as they were.
                        ShowMessage("success", "Plan upgradation request sent successfully, wait to approved by administration.");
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
