namespace RenneLin.User
{
    public partial class upgradePlan
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl StatusWrapper;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Status;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Remarks;

        protected global::System.Web.UI.HtmlControls.HtmlInputText Plan;

        protected global::System.Web.UI.HtmlControls.HtmlInputText Amount;

        protected global::System.Web.UI.HtmlControls.HtmlInputText UTRNumber;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator UTRNumberV;

        protected global::System.Web.UI.WebControls.FileUpload PaymentSS;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator PaymentSSV;

        protected global::System.Web.UI.WebControls.Button Activate;
    }
}
