// Stand-in for the Microsoft.AspNet.FriendlyUrls package, which no package registry serves here.
// Only the members that the site calls: extensionless URLs such as /User/Dashboard or /Login are
// served by the .aspx page of the same path; no mobile views exist, so no request is a mobile view.
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.Routing;

namespace Microsoft.AspNet.FriendlyUrls
{
    public enum RedirectMode
    {
        Off
    }

    public class FriendlyUrlSettings
    {
        public RedirectMode AutoRedirectMode { get; set; }
    }

    public static class RouteCollectionExtensions
    {
        public static void EnableFriendlyUrls(this RouteCollection routes, FriendlyUrlSettings settings)
        {
            routes.Add(new FriendlyUrlRoute());
        }
    }

    internal class FriendlyUrlRoute : RouteBase
    {
        public override RouteData GetRouteData(HttpContextBase httpContext)
        {
            string path = httpContext.Request.AppRelativeCurrentExecutionFilePath.TrimEnd('/');
            if (path.Length < 3 || Path.HasExtension(path))
                return null;

            string page = path + ".aspx";
            if (!HostingEnvironment.VirtualPathProvider.FileExists(page))
                return null;

            return new RouteData(this, new PageRouteHandler(page, false));
        }

        public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
        {
            return null;
        }
    }
}

namespace Microsoft.AspNet.FriendlyUrls.Resolvers
{
    public static class WebFormsFriendlyUrlResolver
    {
        public static bool IsMobileView(HttpContextBase httpContext)
        {
            return false;
        }
    }
}
