namespace RenneLin.User
{
    public partial class SiteContent
    {
        protected global::System.Web.UI.WebControls.TextBox PhoneNo;

        protected global::System.Web.UI.WebControls.TextBox WhatsappNo;

        protected global::System.Web.UI.WebControls.TextBox Email;

        protected global::System.Web.UI.WebControls.TextBox FacebookURL;

        protected global::System.Web.UI.WebControls.TextBox InstagramURL;

        protected global::System.Web.UI.WebControls.TextBox YoutubeURL;

        protected global::System.Web.UI.WebControls.TextBox Address;
    }
}
