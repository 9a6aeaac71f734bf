/*
 * User control that shows a link to swap between the mobile and desktop views of FriendlyUrls. It
 * detects the current view, names the other one, and builds a link to the switch-view route that
 * carries the current URL as ReturnUrl.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Routing;
using Microsoft.AspNet.FriendlyUrls.Resolvers;

namespace RenneLin
{
    public partial class ViewSwitcher : System.Web.UI.UserControl
    {
        // Read-only properties used in the markup.
        protected string CurrentView { get; private set; }
        protected string AlternateView { get; private set; }
        protected string SwitchUrl { get; private set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Figure out which view we are in and what the alternate view is.
            bool isMobile = WebFormsFriendlyUrlResolver.IsMobileView(new HttpContextWrapper(Context));
            CurrentView = isMobile ? "Mobile" : "Desktop";
            AlternateView = isMobile ? "Desktop" : "Mobile";

            var switchViewRoute = "AspNet.FriendlyUrls.SwitchView";
            RouteBase switchView = RouteTable.Routes[switchViewRoute];
            // Without that route registered there is nothing to link to, so the control hides
            // itself.
            if (switchView == null)
            {
                Visible = false;
                return;
            }

            string switchUrl = GetRouteUrl(switchViewRoute, new { view = AlternateView, __redirectlocation = true });
            // For example a raw URL of /About?x=1 is appended as ?ReturnUrl=%2fAbout%3fx%3d1.
            switchUrl = switchUrl + "?ReturnUrl=" + HttpUtility.UrlEncode(this.Request.RawUrl);
            SwitchUrl = switchUrl;

        }
    }
}
