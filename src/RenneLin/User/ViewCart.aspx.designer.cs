namespace RenneLin.User
{
    public partial class ViewCart
    {
        protected global::System.Web.UI.WebControls.HiddenField hfCartData;

        protected global::System.Web.UI.WebControls.Button btnBuyNow;

        protected global::System.Web.UI.WebControls.MultiView MViewPaymentCart;

        protected global::System.Web.UI.WebControls.View ViewPaymentCart;

        protected global::System.Web.UI.HtmlControls.HtmlInputText Plan;

        protected global::System.Web.UI.HtmlControls.HtmlInputText Amount;

        protected global::System.Web.UI.HtmlControls.HtmlInputText UTRNumber;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator UTRNumberV;

        protected global::System.Web.UI.WebControls.FileUpload PaymentSS;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator PaymentSSV;

        protected global::System.Web.UI.WebControls.Button Back;

        protected global::System.Web.UI.WebControls.Button Activate;
    }
}
