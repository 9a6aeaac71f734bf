namespace RenneLin.User
{
    public partial class SupportAdmin
    {
        protected global::System.Web.UI.WebControls.Label uxCustomerName;

        protected global::System.Web.UI.WebControls.DropDownList uxcriteria;

        protected global::System.Web.UI.WebControls.MultiView ViewCriteria;

        protected global::System.Web.UI.WebControls.View uxCoursevw;

        protected global::System.Web.UI.WebControls.Label Label6;

        protected global::System.Web.UI.WebControls.DropDownList uxCourse;

        protected global::System.Web.UI.WebControls.View ViewTextbox;

        protected global::System.Web.UI.WebControls.Label Label2;

        protected global::System.Web.UI.WebControls.TextBox uxSerachCriteriatxt;

        protected global::System.Web.UI.WebControls.Button uSearch;

        protected global::System.Web.UI.WebControls.Button uxClear;

        protected global::System.Web.UI.WebControls.TextBox FromDate;

        protected global::System.Web.UI.WebControls.TextBox ToDate;

        protected global::System.Web.UI.WebControls.Label dslable;

        protected global::System.Web.UI.WebControls.GridView uxComplaitnReqestGrid;

        protected global::System.Web.UI.WebControls.HiddenField uxhidden;

        protected global::System.Web.UI.HtmlControls.HtmlInputText Remark;
    }
}
