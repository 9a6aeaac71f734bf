/*
 * Registers friendly URL routing on the given route collection with automatic redirects turned
 * off.
 */
using Microsoft.AspNet.FriendlyUrls;
using System.Web;
using System.Web.Routing;

namespace RenneLin
{
    public static class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            var settings = new FriendlyUrlSettings();
            settings.AutoRedirectMode = RedirectMode.Off;
            routes.EnableFriendlyUrls(settings);
        }
    }
}
