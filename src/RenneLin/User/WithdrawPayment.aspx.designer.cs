namespace RenneLin.User
{
    public partial class WithdrawPayment
    {
        protected global::System.Web.UI.WebControls.TextBox Amount;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator AmountV;

        protected global::System.Web.UI.WebControls.TextBox Remark;

        protected global::System.Web.UI.WebControls.Button btnWithdraw;

        protected global::System.Web.UI.WebControls.Label uxDataLabel;

        protected global::System.Web.UI.WebControls.GridView PaymentHistory;
    }
}
