namespace RenneLin
{
    public partial class Login
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdateProgress updProgress;
        protected global::System.Web.UI.WebControls.TextBox LoginId;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator LoginIdV;
        protected global::System.Web.UI.WebControls.TextBox LoginPassword;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator LoginPasswordV;
        protected global::System.Web.UI.UpdatePanel updSignup;
        protected global::System.Web.UI.WebControls.Button btnLogin;
    }
}
