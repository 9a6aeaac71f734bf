/*
 * Logs the user out: marks them logged out, empties the session and redirects to the login page,
 * where reason=logout shows a confirmation.
 */
using RenneLin.GARNEZOServices;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenneLin
{
    public partial class Logout : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            AuthenticationHelper.UpdateLoginStatus(isLoggedIn: false);
            Session.Clear();
            Response.Redirect("/Login?reason=logout");
        }
    }
}
