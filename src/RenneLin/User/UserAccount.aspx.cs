/*
 * Code-behind for the user account page; its load handler does nothing.
 */
namespace RenneLin.User
{
    using System;
    using System.Web;
    using System.Web.UI;

    public partial class UserAccount : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
