namespace RenneLin.User
{
    public partial class AccountActivationRequest
    {
        protected global::System.Web.UI.WebControls.Label uxCustomerName;

        protected global::System.Web.UI.WebControls.DropDownList uxcriteria;

        protected global::System.Web.UI.WebControls.MultiView ViewCriteria;

        protected global::System.Web.UI.WebControls.View ViewTextbox;

        protected global::System.Web.UI.WebControls.Label uxSerachCriteriaLbl;

        protected global::System.Web.UI.WebControls.TextBox uxSerachCriteria;

        protected global::System.Web.UI.WebControls.Button uSearch;

        protected global::System.Web.UI.WebControls.Button uxClear;

        protected global::System.Web.UI.WebControls.View ViewStates;

        protected global::System.Web.UI.WebControls.Label Label4;

        protected global::System.Web.UI.WebControls.DropDownList drpState;

        protected global::System.Web.UI.WebControls.View ViewCity;

        protected global::System.Web.UI.WebControls.Label Label5;

        protected global::System.Web.UI.WebControls.DropDownList drpCity;

        protected global::System.Web.UI.WebControls.View ViewCourses;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.DropDownList drpCourses;

        protected global::System.Web.UI.WebControls.DropDownList Status;

        protected global::System.Web.UI.WebControls.TextBox FromDate;

        protected global::System.Web.UI.WebControls.TextBox ToDate;

        protected global::System.Web.UI.WebControls.Button Download;

        protected global::System.Web.UI.WebControls.GridView Requests;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl RemarkView;

        protected global::System.Web.UI.WebControls.TextBox Remark;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RemarkV;

        protected global::System.Web.UI.WebControls.Button Button1;
    }
}
