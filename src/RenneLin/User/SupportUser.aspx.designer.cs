namespace RenneLin.User
{
    public partial class SupportUser
    {
        protected global::System.Web.UI.WebControls.TextBox uxFullName;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator fullnamereq;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl uxFullNamelbl;

        protected global::System.Web.UI.WebControls.TextBox uxUserID;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator useridreq;

        protected global::System.Web.UI.WebControls.Label userid;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl uxUserIDlbl;

        protected global::System.Web.UI.WebControls.TextBox txtEmail;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl txtEmaillbl;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator txtEmailreq;

        protected global::System.Web.UI.WebControls.RegularExpressionValidator revEmail;

        protected global::System.Web.UI.WebControls.TextBox txtPhone;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator uxidtxtPhonereq;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl txtPhonelbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl uxCoursediv;

        protected global::System.Web.UI.WebControls.DropDownList uxCourse;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator uxCoursereq;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Label1;

        protected global::System.Web.UI.WebControls.TextBox txtIssue;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl txtDescribelbllbl;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator txtissuelbl2req;

        protected global::System.Web.UI.WebControls.Button btnSubmit;

        protected global::System.Web.UI.WebControls.Button uxclear;

        protected global::System.Web.UI.WebControls.Label dslable;

        protected global::System.Web.UI.WebControls.GridView uxComplaitnReqestGrid;
    }
}
