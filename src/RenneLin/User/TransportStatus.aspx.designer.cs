namespace RenneLin.User
{
    public partial class TransportStatus
    {
        protected global::System.Web.UI.WebControls.DropDownList Status;

        protected global::System.Web.UI.WebControls.TextBox FromDate;

        protected global::System.Web.UI.WebControls.TextBox ToDate;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl RequestList;
    }
}
