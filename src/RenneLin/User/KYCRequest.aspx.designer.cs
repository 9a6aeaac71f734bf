namespace RenneLin.User
{
    public partial class KYCRequest
    {
        protected global::System.Web.UI.WebControls.DropDownList Status;
        protected global::System.Web.UI.WebControls.TextBox FromDate;
        protected global::System.Web.UI.WebControls.TextBox ToDate;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl IncomeList;
        protected global::System.Web.UI.HtmlControls.HtmlInputText Remark;
    }
}
