namespace RenneLin.User
{
    public partial class PendingOrder
    {
        protected global::System.Web.UI.WebControls.DropDownList Status;
        protected global::System.Web.UI.WebControls.TextBox FromDate;
        protected global::System.Web.UI.WebControls.TextBox ToDate;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl RequestList;
    }
}
