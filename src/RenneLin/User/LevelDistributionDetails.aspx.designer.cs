namespace RenneLin.User
{
    public partial class LevelDistributionDetails
    {
        protected global::System.Web.UI.WebControls.Label uxCustomerName;
        protected global::System.Web.UI.WebControls.DropDownList uxcriteria;
        protected global::System.Web.UI.WebControls.MultiView ViewCriteria;
        protected global::System.Web.UI.WebControls.View ViewCourses;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.DropDownList drpCourses;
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
        protected global::System.Web.UI.WebControls.TextBox FromDate;
        protected global::System.Web.UI.WebControls.TextBox ToDate;
        protected global::System.Web.UI.WebControls.GridView Details;
    }
}
