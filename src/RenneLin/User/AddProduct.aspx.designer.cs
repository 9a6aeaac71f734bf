namespace RenneLin.User
{
    public partial class AddProduct
    {
        protected global::System.Web.UI.WebControls.TextBox ProductName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator ProductNameV;
        protected global::System.Web.UI.WebControls.TextBox Description;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator DescriptionV;
        protected global::System.Web.UI.WebControls.TextBox Quantity;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator QuantityV;
        protected global::System.Web.UI.WebControls.TextBox Price;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator PriceV;
        protected global::System.Web.UI.WebControls.DropDownList uxPaymentScanner;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.TextBox SrNo;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected global::System.Web.UI.WebControls.Label ProductImageV;
        protected global::System.Web.UI.WebControls.HiddenField SelectedProductImage;
        protected global::System.Web.UI.WebControls.CheckBox IsComboProduct;
        protected global::System.Web.UI.WebControls.HiddenField hdnAboutProduct;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.WebControls.Button btnModify;
        protected global::System.Web.UI.WebControls.Button btnCancel;
        protected global::System.Web.UI.WebControls.GridView ProductList;
    }
}
