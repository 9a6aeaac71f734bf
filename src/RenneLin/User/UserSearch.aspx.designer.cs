namespace RenneLin.User
{
    public partial class UserSearch
    {
        protected global::System.Web.UI.WebControls.RadioButton uxUserDetails;
        protected global::System.Web.UI.WebControls.RadioButton uxUserAdd;
        protected global::System.Web.UI.WebControls.MultiView uxMV;
        protected global::System.Web.UI.WebControls.View uxSearchUser;
        protected global::System.Web.UI.HtmlControls.HtmlInputText uxSearchtxt;
        protected global::System.Web.UI.WebControls.LinkButton btnSearch;
        protected global::System.Web.UI.WebControls.View uxAddUser;
        protected global::System.Web.UI.WebControls.TextBox txtFirstName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator txtFirstNameV;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl txtFirstNamelbl;
        protected global::System.Web.UI.WebControls.TextBox txtLastName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator txtLastNameV;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl txtLastNamelbl;
        protected global::System.Web.UI.WebControls.TextBox txtEmail;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator txtEmailV;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl txtEmaillbl;
        protected global::System.Web.UI.WebControls.TextBox txtPhone;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator txtPhoneV;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl txtPhonelbl;
        protected global::System.Web.UI.WebControls.DropDownList uxstate;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator uxstateV;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl uxstatelbl;
        protected global::System.Web.UI.WebControls.DropDownList uxCity;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator uxCityV;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl uxcitylbl;
        protected global::System.Web.UI.WebControls.TextBox txtPincode;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator txtPincodeV;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl txtPincodelbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl uxCoursediv;
        protected global::System.Web.UI.WebControls.DropDownList uxCourse;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator uxCourseV;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Label1;
        protected global::System.Web.UI.WebControls.TextBox txtRefBy;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl txtRefBylbl;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator txtRefByV;
        protected global::System.Web.UI.WebControls.TextBox txtPassword;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl txtPasswordlbl;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator txtPasswordV;
        protected global::System.Web.UI.WebControls.HiddenField uxuseraccountidhidden;
        protected global::System.Web.UI.WebControls.HiddenField uxrefidhidden;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        protected global::System.Web.UI.WebControls.Button uxclear;
    }
}
