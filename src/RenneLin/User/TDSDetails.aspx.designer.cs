namespace RenneLin.User
{
    public partial class TDSDetails
    {
        protected global::System.Web.UI.WebControls.Button Download;

        protected global::System.Web.UI.WebControls.GridView lstTDSDetails;
    }
}
