namespace RenneLin.User
{
    public partial class UsersDetails
    {
        protected global::System.Web.UI.WebControls.Label uxCustomerName;

        protected global::System.Web.UI.WebControls.DropDownList uxcriteria;

        protected global::System.Web.UI.WebControls.MultiView ViewCriteria;

        protected global::System.Web.UI.WebControls.View ViewRefBy;

        protected global::System.Web.UI.WebControls.Label uxSecondLabel;

        protected global::System.Web.UI.WebControls.DropDownList drpRefBy;

        protected global::System.Web.UI.WebControls.View ViewStates;

        protected global::System.Web.UI.WebControls.Label Label4;

        protected global::System.Web.UI.WebControls.DropDownList drpState;

        protected global::System.Web.UI.WebControls.View uxCoursevw;

        protected global::System.Web.UI.WebControls.Label Label6;

        protected global::System.Web.UI.WebControls.DropDownList uxCourse;

        protected global::System.Web.UI.WebControls.View ViewCity;

        protected global::System.Web.UI.WebControls.Label Label5;

        protected global::System.Web.UI.WebControls.DropDownList drpCity;

        protected global::System.Web.UI.WebControls.View ViewTextbox;

        protected global::System.Web.UI.WebControls.Label Label2;

        protected global::System.Web.UI.WebControls.TextBox uxSerachCriteriatxt;

        protected global::System.Web.UI.WebControls.Button uSearch;

        protected global::System.Web.UI.WebControls.Button uxClear;

        protected global::System.Web.UI.WebControls.Label Label3;

        protected global::System.Web.UI.WebControls.DropDownList drpStatus;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.TextBox FromDate;

        protected global::System.Web.UI.WebControls.Label Label22;

        protected global::System.Web.UI.WebControls.TextBox ToDate;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl UsersList;
    }
}
