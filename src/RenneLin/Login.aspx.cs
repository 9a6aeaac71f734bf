/*
 * Signs users in. A page load with reason logout shows a confirmation. A valid login click sends
 * the login id and encrypted password to pr_UserAccount, then compares the decrypted stored
 * password from the first result table with the typed one. It then builds the user from the second
 * table, marks the login, expires two cookies and redirects to the dashboard. Feedback reaches the
 * browser through ShowMessage.
 */
using RenneLin.GARNEZOServices;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenneLin
{
    public partial class Login : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Lower-casing lets Logout or LOGOUT match as well.
                if (Request["reason"] != null && Request["reason"].ToLower() == "logout")
                {
                    ShowMessage("success", "Session logout successfully!");
                }
            }
            catch (Exception ex)
            {
                ShowMessage("danger", ex.Message.Replace("'", @"\'"));
            }
        }
        protected void btnLogin_Click(object sender, EventArgs e)
        {
            try
            {
                // False when a required field validator fails; the click then does nothing.
                if (Page.IsValid)
                {
                    Dictionary<string, object> dict = new Dictionary<string, object>()
                        {
                            { "@p_Source", "LOGIN" },
                            { "@p_EmailOrPhone", LoginId.Text },
                            { "@p_Password", PasswordHelper.encrypt(LoginPassword.Text)}
                        };
                    DataAccess data = new DataAccess();
                    DataSet ds = data.ExecuteSP("pr_UserAccount", dict);

                    // The stored password check is skipped when the first table has no row.
                    if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        string DatabasePassword = PasswordHelper.decrypt(ds.Tables[0].Rows[0]["PASSWORD"].ToString());
                        // Returning here leaves no user stored and no redirect.
                        if (DatabasePassword != LoginPassword.Text)
                        {
                            ShowMessage("danger", "Password Is Incorrect.");
                            return;
                        }
                    }
                    // A row in the second table is what signs the user in; without one the click
                    // ends with no message.
                    if (ds.Tables.Count > 0 && ds.Tables[1].Rows.Count>0)
                    {
                        UserdetailsSet(ds);
                        AuthenticationHelper.UpdateLoginStatus(isLoggedIn: true);

                        // An expiry in the past makes the browser delete these cookies.
                        Response.Cookies["UserAccountId"].Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies["Password"].Expires = DateTime.Now.AddDays(-1);

                        // Passing false avoids ending the response, so no ThreadAbortException
                        // reaches the catch below.
                        Response.Redirect("/User/Dashboard.aspx", false);

                    }
                }
            }
            catch (Exception ex)
            {
                ShowMessage("danger", HttpUtility.JavaScriptStringEncode(ex.Message));
            }
        }

        /// <summary>
        /// Copies the first row of the second table into a UserDetails and registers it as the
        /// current user; a missing column throws.
        /// </summary>
        private void UserdetailsSet(DataSet ds)
        {
            try
            {
                int userId = Convert.ToInt32(ds.Tables[1].Rows[0]["UserAccountId"]);
                string userIdm = ds.Tables[1].Rows[0]["UserId"].ToString();
                string firstName = ds.Tables[1].Rows[0]["FirstName"].ToString();
                string lastName = ds.Tables[1].Rows[0]["LastName"].ToString();
                string email = ds.Tables[1].Rows[0]["Email"].ToString();
                string phoneNo = ds.Tables[1].Rows[0]["PhoneNo"].ToString();
                string userId2 = ds.Tables[1].Rows[0]["UserId"].ToString();
                DateTime registrationDate = Convert.ToDateTime(ds.Tables[1].Rows[0]["RegistrationDate"]);
                int userAccountId = Convert.ToInt32(ds.Tables[1].Rows[0]["UserAccountId"].ToString());
                string refBy = ds.Tables[1].Rows[0]["RefBy"].ToString();
                string role = ds.Tables[1].Rows[0]["Role"].ToString();
                // True only for the exact text 1; anything else, including empty, gives false.
                bool isAccountActivationProcessDone = (ds.Tables[1].Rows[0]["IsAccountActivationProcessDone"].ToString() == "1");

                UserDetails loginUser = new UserDetails(userId, userIdm, firstName, lastName, userId2, phoneNo, registrationDate, email, userAccountId, refBy, role, isAccountActivationProcessDone);
                AuthenticationHelper.AssignLoginUser(loginUser);
            }
            catch (Exception ex)
            {
                ShowMessage("danger", ex.Message.Replace("'", @"\'"));
                // Rethrowing stops the login in the caller, whose own message is ignored because
                // the first script registered under the key alert wins.
                throw;
            }
        }

        private void ShowMessage(string type, string msg)
        {
            // The message sits inside single quotes, so callers escape apostrophes first.
            string script = $"showMessage('{type}', '{msg}');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", script, true);
        }
    }
}
