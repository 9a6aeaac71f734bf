namespace RenneLin.User
{
    public partial class AccountActivation
    {
        protected global::System.Web.UI.WebControls.Label Status;
        protected global::System.Web.UI.WebControls.Label StatusMessage;
        protected global::System.Web.UI.WebControls.MultiView ViewAccActivation;
        protected global::System.Web.UI.WebControls.View ViewPayment;
        protected global::System.Web.UI.HtmlControls.HtmlInputText Plan;
        protected global::System.Web.UI.HtmlControls.HtmlInputText Amount;
        protected global::System.Web.UI.HtmlControls.HtmlInputText UTRNumber;
        protected global::System.Web.UI.WebControls.Button Back;
        protected global::System.Web.UI.WebControls.Button Activate;
        protected global::System.Web.UI.WebControls.View ViewPlan;
        protected global::System.Web.UI.WebControls.Button BasicPlan;
        protected global::System.Web.UI.WebControls.Button ProPlan;
    }
}
