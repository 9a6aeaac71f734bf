namespace RenneLin.User
{
    public partial class AddPaymentScanner
    {
        protected global::System.Web.UI.WebControls.TextBox ScannerName;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator ScannerNameV;

        protected global::System.Web.UI.WebControls.TextBox uxIPIID;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;

        protected global::System.Web.UI.WebControls.Label ProductImageV;

        protected global::System.Web.UI.WebControls.HiddenField SelectedScanner;

        protected global::System.Web.UI.WebControls.Button btnAdd;

        protected global::System.Web.UI.WebControls.Button btnModify;

        protected global::System.Web.UI.WebControls.Button btnCancel;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ViewClassesList;

        protected global::System.Web.UI.WebControls.GridView ScannerList;
    }
}
