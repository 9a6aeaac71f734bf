using RenneLin.App_Start;
using RenneLin.GARNEZOServices;
using System;
using System.Web;
using System.Web.Http;
using System.Web.Http.WebHost;
using System.Web.Optimization;
using System.Web.Routing;

namespace RenneLin
{
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            GlobalConfiguration.Configure(WebApiConfig.Register);
            BundleConfig.RegisterBundles(BundleTable.Bundles);
        }

        // Web API requests carry the session too, so that a controller sees who is signed in.
        protected void Application_PostMapRequestHandler(object sender, EventArgs e)
        {
            if (Context.Handler is HttpControllerHandler)
                Context.Handler = new WebApiConfig.SessionControllerHandler(Request.RequestContext.RouteData);
        }

        // The member pages under /User are for signed-in visitors only.
        protected void Application_PostAcquireRequestState(object sender, EventArgs e)
        {
            if (Context.Session != null
                && Request.AppRelativeCurrentExecutionFilePath.StartsWith("~/User/", StringComparison.OrdinalIgnoreCase)
                && AuthenticationHelper.CurrentUser() == null)
            {
                Response.Redirect("/Login", false);
                CompleteRequest();
            }
        }
    }
}
