namespace RenneLin.User
{
    public partial class ShowDetails
    {
        protected global::System.Web.UI.WebControls.GridView List1;

        protected global::System.Web.UI.WebControls.GridView List2;
    }
}
