/*
 * Lets an admin look up one customer by user name or email and edit their details, or create a new
 * customer with a referrer and a course, all through one form. Page_Load fills the state and
 * course lists on the first request. CustomerDetailsLoad copies the found row into paired
 * textboxes and labels, and calls the state handler so the city list matches before a city is
 * selected. btnSubmit_Click sends the form to pr_customerload in update mode 1 or add mode 2 and
 * stores that mode in ViewState["Save"]. It then calls uxclear_Click, which empties the form and
 * turns the stored mode into a success message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using static ClosedXML.Excel.XLPredefinedFormat;
using System.Net.Mail;

namespace RenneLin.User
{
    public partial class UserSearch : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Non-admins are sent to the dashboard; Response.Redirect with only a URL ends the
            // response, so the list loading below does not run for them.
            if (GARNEZOServices.AuthenticationHelper.CurrentUser().Role != "ADMIN")
            {
                Response.Redirect("/User/Dashboard");
            }

            // Lists are bound only on the first request; on postbacks they keep the posted items
            // and selection, and rebinding here would reset the admin's choice.
            if (!IsPostBack)
            {
                BindState();
                loadCourses();
                uxMV.SetActiveView(uxSearchUser);
            }
        }

        private void loadCourses()
        {
            GARNEZOServices.DataAccess objDataAccess = new GARNEZOServices.DataAccess();
            // Each course item shows the product name followed by its description in parentheses,
            // so a name "Basic" with description "Online" displays as "Basic(Online)", and carries
            // ProductID as its value.
            DataSet ds = objDataAccess.Execute("select ProductID,ProductName+'('+Description+')' ProductName from tbl_products");
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                uxCourse.DataSource = ds.Tables[0];
                uxCourse.DataTextField = "ProductName";
                uxCourse.DataValueField = "ProductID";
                uxCourse.DataBind();
                // The placeholder has an empty value and is added only when at least one product
                // exists, so with no products the list stays empty.
                uxCourse.Items.Insert(0, new ListItem("-- Select --", ""));
            }
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            CustomerDetailsLoad();
        }
        private void CustomerDetailsLoad()
        {
            try
            {
                // Mode 0 asks pr_customerload for a lookup; the same search text is passed whether
                // the admin typed a user name or an email.
                Dictionary<string, object> dictionary = new Dictionary<string, object>
                {
                    { "@p_mode", 0 },
                    { "@p_UserNameorEmail", uxSearchtxt.Value }
                };

                GARNEZOServices.DataAccess objDataAccess = new GARNEZOServices.DataAccess();
                DataSet ds = objDataAccess.ExecuteSP("pr_customerload", dictionary);
                // Only the first returned row is used; with no rows the form is left as it was and
                // no message is shown.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // The account id goes into a hidden field so that a later update in
                    // btnSubmit_Click can send it as @p_UserId.
                    uxuseraccountidhidden.Value = ds.Tables[0].Rows[0]["UserAccountId"].ToString();
                    // Each value is written twice: into the editable textbox and into its label,
                    // which displays the current value.
                    txtFirstName.Text = ds.Tables[0].Rows[0]["FirstName"].ToString();
                    txtFirstNamelbl.InnerText = ds.Tables[0].Rows[0]["FirstName"].ToString();

                    txtLastName.Text = ds.Tables[0].Rows[0]["LastName"].ToString();
                    txtLastNamelbl.InnerText = ds.Tables[0].Rows[0]["LastName"].ToString();

                    txtEmail.Text = ds.Tables[0].Rows[0]["Email"].ToString();
                    txtEmaillbl.InnerText = ds.Tables[0].Rows[0]["Email"].ToString();

                    txtPhone.Text = ds.Tables[0].Rows[0]["PhoneNo"].ToString();
                    txtPhonelbl.InnerText = ds.Tables[0].Rows[0]["PhoneNo"].ToString();

                    uxstate.SelectedValue = ds.Tables[0].Rows[0]["Stateid"].ToString();
                    // Calling the state handler directly fills uxCity with the chosen state's
                    // cities. It must run before the CityId is selected below, because the city
                    // list has to contain that value. The null arguments do no harm because the
                    // handler does not use them.
                    uxstate_SelectedIndexChanged(null, null);
                    uxstatelbl.InnerText = ds.Tables[0].Rows[0]["StateName"].ToString();

                    uxCity.SelectedValue = ds.Tables[0].Rows[0]["CityId"].ToString();
                    uxcitylbl.InnerText = ds.Tables[0].Rows[0]["cityName"].ToString();

                    txtPincode.Text = ds.Tables[0].Rows[0]["Pincode"].ToString();
                    txtPincodelbl.InnerText = ds.Tables[0].Rows[0]["Pincode"].ToString();

                    // The stored password is decrypted with PasswordHelper so the textbox holds
                    // plain text; on submit it is encrypted again with PasswordHelper.encrypt.
                    string pass = GARNEZOServices.PasswordHelper.decrypt(ds.Tables[0].Rows[0]["Password"].ToString());
                    txtPassword.Text = pass;
                    txtPasswordlbl.InnerText = pass;

                    txtRefBy.Text = ds.Tables[0].Rows[0]["RefBy"].ToString();
                    txtRefBylbl.InnerText = ds.Tables[0].Rows[0]["RefBy"].ToString();
                    // The referrer's id is kept in a hidden field while the textbox and label show
                    // the RefBy value.
                    uxrefidhidden.Value = ds.Tables[0].Rows[0]["RefByid"].ToString();
                    txtRefBylbl.InnerText = ds.Tables[0].Rows[0]["RefBy"].ToString();
                }
            }
            catch (Exception ex)
            {
                // Single quotes are escaped because ShowMessage places the text inside a
                // single-quoted JavaScript string; a message like can't becomes can\'t.
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        private void BindState()
        {
            try
            {
                GARNEZOServices.DataAccess objDataAccess = new GARNEZOServices.DataAccess();
                string Qry = "SELECT StateId, Name FROM tbl_State WHERE IsActive = 1";
                DataSet ds = objDataAccess.Execute(Qry);
                // Unlike the course list, states are bound whenever a table comes back, even an
                // empty one, so the placeholder is still added.
                if (ds != null && ds.Tables.Count > 0)
                {
                    uxstate.Items.Clear();
                    uxstate.DataSource = ds.Tables[0];
                    uxstate.DataTextField = "Name";
                    uxstate.DataValueField = "StateId";
                    uxstate.DataBind();
                    // The placeholder's empty value is what uxstate_SelectedIndexChanged and
                    // uxclear_Click treat as no state selected.
                    uxstate.Items.Insert(0, new ListItem("Select state", ""));
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        protected void uxstate_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // An empty value means the placeholder is selected, so the city list is reduced to
                // its own placeholder instead of being queried.
                if (uxstate.SelectedValue != "")
                {
                    GARNEZOServices.DataAccess objDataAccess = new GARNEZOServices.DataAccess();
                    // The selected value comes from a StateId bound in BindState, so int.Parse
                    // expects a number; StateId 4 gives WHERE StateId = 4, and a non-numeric value
                    // throws into the catch below.
                    string Qry = "SELECT CityId, Name FROM tbl_City WHERE StateId = " + int.Parse(uxstate.SelectedValue);
                    DataSet ds = objDataAccess.Execute(Qry);
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        uxCity.DataSource = ds.Tables[0];
                        uxCity.DataTextField = "Name";
                        uxCity.DataValueField = "CityId";
                        uxCity.DataBind();
                        // The placeholder is inserted after DataBind so it sits at index 0 with an
                        // empty value, which lets uxclear_Click select it through an empty
                        // SelectedValue.
                        uxCity.Items.Insert(0, new ListItem("Select city", ""));
                    }
                }
                else
                {
                    uxCity.Items.Clear();
                    uxCity.Items.Insert(0, new ListItem("Select city", ""));
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        private void ShowMessage(string type, string msg)
        {
            // For type "error" and msg "Not found" the script is showMessage('error', 'Not
            // found'); callers escape quotes in msg beforehand.
            string script = "showMessage('" + type + "', '" + msg + "');";
            // Every message uses the same key "alert" on the page type, and a second registration
            // with the same type and key in one request is not added. The final true wraps the
            // code in script tags.
            ScriptManager.RegisterStartupScript(this, GetType(), "alert", script, true);
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            // Page.IsValid reflects the required field validators on the form; when any of them
            // fails, nothing is saved.
            if (Page.IsValid)
            {
                int mode = 1;
                try
                {
                    // Spaces are removed before counting, so "ab cd ef" counts 6 and passes while
                    // "a b c" counts 3 and is rejected. The error goes into the password label and
                    // the method returns before any database call.
                    if(txtPassword.Text.Replace(" ", "").Length < 6)
                    {
                        txtPasswordlbl.InnerHtml = "Password should be at least 6 characters long.";
                        txtPasswordlbl.Style["color"] = "red";
                        return;
                    }

                    // The add radio button decides the mode: 1 updates the account found by the
                    // last lookup, 2 creates a new one.
                    if (uxUserAdd.Checked)
                    {
                        mode = 2;
                    }

                    // One parameter set serves both modes. @p_UserId is the hidden id from the
                    // last lookup, @p_RefUserId is the UserId left in txtRefBy by
                    // txtRefBy_TextChanged, and @p_Updateby is the admin making the change.
                    Dictionary<string, object> dictionary = new Dictionary<string, object>
                    {
                        { "@p_mode", mode },
                        { "@p_FirstName", txtFirstName.Text },
                        { "@p_LastName", txtLastName.Text },
                        { "@p_Email", txtEmail.Text },
                        { "@p_PhoneNo", txtPhone.Text },
                        { "@p_StateId", uxstate.SelectedValue },
                        { "@p_CityId", uxCity.SelectedValue },
                        { "@p_Pincode", txtPincode.Text },
                        { "@p_UserId", uxuseraccountidhidden.Value },
                        { "@p_Password", GARNEZOServices.PasswordHelper.encrypt(txtPassword.Text) },
                        { "@p_RefUserId", txtRefBy.Text },
                        { "@p_Updateby", GARNEZOServices.AuthenticationHelper.CurrentUser().UserAccountId.ToString() }
                    };

                    GARNEZOServices.DataAccess objDataAccess = new GARNEZOServices.DataAccess();

                    // Only the add mode sends a course, under the key @Courseid.
                    if (uxUserAdd.Checked)
                    {
                        ViewState["Save"] = 2;
                        dictionary.Add("@Courseid", uxCourse.SelectedValue);
                    }

                    objDataAccess.ExecuteSP("pr_customerload", dictionary);
                    // This line is reached only when ExecuteSP did not throw. uxclear_Click reads
                    // this value to choose the success message, so it must be set before that
                    // call.
                    ViewState["Save"] = mode;

                    // Clearing also resets uxSearchtxt, so a further update needs a new search
                    // first.
                    uxclear_Click(null, null);
                }
                catch (Exception ex)
                {
                    ShowMessage("error", ex.Message.Replace("'", "\\'"));
                }
            }

        }


        protected void uxclear_Click(object sender, EventArgs e)
        {
            txtFirstName.Text = string.Empty;
            txtFirstNamelbl.InnerText = string.Empty;

            txtLastName.Text = string.Empty;
            txtLastNamelbl.InnerText = string.Empty;

            txtEmail.Text = string.Empty;
            txtEmaillbl.InnerText = string.Empty;

            txtPhone.Text = string.Empty;
            txtPhonelbl.InnerText = string.Empty;

            // An empty SelectedValue selects the placeholder item, whose value is empty.
            uxstate.SelectedValue = string.Empty;
            uxstatelbl.InnerText = string.Empty;

            uxCity.SelectedValue = string.Empty;
            uxcitylbl.InnerText = string.Empty;

            txtPincode.Text = string.Empty;
            txtPincodelbl.InnerText = string.Empty;

            txtRefBy.Text = string.Empty;
            txtRefBylbl.InnerText = string.Empty;

            txtPassword.Text = string.Empty;
            txtPasswordlbl.InnerText = string.Empty;

            uxSearchtxt.Value = string.Empty;

            // ViewState["Save"] holds the int mode, so it is compared through ToString: 1 reports
            // an update and 2 an addition. It is reset to null below so the message appears once.
            if (ViewState["Save"] != null && ViewState["Save"].ToString() == "1")
            {
                ShowMessage("success", "User Details Updated Successfully.");
            }

            if (ViewState["Save"] != null && ViewState["Save"].ToString() == "2")
            {
                ShowMessage("success", "User Added Successfully.");
            }
            ViewState["Save"] = null;
        }

        protected void uxUserDetails_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Switches to the search view with an Update button, locks the referrer textbox
                // and hides the course selector, because btnSubmit_Click sends a course only in
                // add mode.
                uxMV.SetActiveView(uxSearchUser);
                btnSubmit.Text = "Update";
                txtRefBy.Enabled = false;
                uxCoursediv.Visible = false;
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        protected void uxUserAdd_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Switches to the add view with a Generate button, unlocks the referrer and shows
                // the course selector; btnSubmit_Click reads uxUserAdd.Checked to choose mode 2.
                uxMV.SetActiveView(uxAddUser);
                btnSubmit.Text = "Generate";
                txtRefBy.Enabled = true;
                uxCoursediv.Visible = true;
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }

        protected void txtRefBy_TextChanged(object sender, EventArgs e)
        {
            try
            {
                string Qry = "";
                GARNEZOServices.DataAccess objDataAccess = new GARNEZOServices.DataAccess();
                // The typed ID is compared to UserId as a quoted SQL literal, with single quotes
                // doubled so they stay inside it; the Name column joins first and last name with a
                // space.
                Qry = "SELECT CONCAT(FirstName, ' ', LastName) Name,UserId FROM tbl_UserAccount WHERE UserId = '" + txtRefBy.Text.Replace("'", "''") + "'";
                DataSet ds = objDataAccess.Execute(Qry);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // On a match the label shows the referrer's name, and the textbox is
                    // overwritten with the UserId as stored, which btnSubmit_Click then sends as
                    // @p_RefUserId.
                    txtRefBylbl.InnerText = ds.Tables[0].Rows[0]["Name"].ToString();
                    txtRefBy.Text = ds.Tables[0].Rows[0]["UserId"].ToString();
                    txtRefBylbl.Visible = true;
                }
                else
                {
                    // An unknown ID clears both the textbox and the label and hides the label, so
                    // no unmatched referrer is left in the form.
                    txtRefBylbl.InnerText = string.Empty;
                    txtRefBy.Text = string.Empty;
                    txtRefBylbl.Visible = false;
                    ShowMessage("error", "Oops! Invalid referral ID. Please ensure it is entered correctly.");
                }
            }
            catch (Exception ex)
            {
                ShowMessage("error", ex.Message.Replace("'", "\\'"));
            }
        }
    }
}
