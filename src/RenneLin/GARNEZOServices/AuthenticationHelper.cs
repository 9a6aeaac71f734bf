using System.Web;

namespace RenneLin.GARNEZOServices
{
    public static class AuthenticationHelper
    {
        private const string LoginUserKey = "LoginUser";
        private const string LoggedInKey = "IsLoggedIn";

        public static void AssignLoginUser(UserDetails user)
        {
            HttpContext.Current.Session[LoginUserKey] = user;
        }

        public static void UpdateLoginStatus(bool isLoggedIn)
        {
            HttpContext.Current.Session[LoggedInKey] = isLoggedIn;
        }

        public static UserDetails CurrentUser()
        {
            var session = HttpContext.Current.Session;
            if (session == null || !(session[LoggedInKey] is bool loggedIn) || !loggedIn)
                return null;
            return session[LoginUserKey] as UserDetails;
        }
    }
}
