namespace RenneLin.User
{
    public partial class Network
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl uxTotalNetworklbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl uxActiveMemberslbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl uxDirectMemberslbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl uxGrowthRatelbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl networkTree;
    }
}
