namespace RenneLin.User
{
    public partial class WithdrawalRequest
    {
        protected global::System.Web.UI.WebControls.Label uxCustomerName;

        protected global::System.Web.UI.WebControls.DropDownList uxcriteria;

        protected global::System.Web.UI.WebControls.MultiView ViewCriteria;

        protected global::System.Web.UI.WebControls.View ViewTextbox;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl uxtextcriteria;

        protected global::System.Web.UI.WebControls.Label Label2;

        protected global::System.Web.UI.WebControls.TextBox uxSerachCriteriatxt;

        protected global::System.Web.UI.WebControls.Button uSearch;

        protected global::System.Web.UI.WebControls.Button uxClear;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.DropDownList uxstatus;

        protected global::System.Web.UI.WebControls.TextBox FromDate;

        protected global::System.Web.UI.WebControls.TextBox ToDate;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl RequestList;

        protected global::System.Web.UI.HtmlControls.HtmlInputText Remark;
    }
}
