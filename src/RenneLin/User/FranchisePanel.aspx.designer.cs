namespace RenneLin.User
{
    public partial class FranchisePanel
    {
        protected global::System.Web.UI.WebControls.Button btnInvoice;
        protected global::System.Web.UI.WebControls.Button btnTurnover;
        protected global::System.Web.UI.WebControls.Button btnStock;
        protected global::System.Web.UI.WebControls.Button btnHistory;
        protected global::System.Web.UI.WebControls.Button btnTransfer;
        protected global::System.Web.UI.WebControls.Button btnNewOrder;
        protected global::System.Web.UI.WebControls.Button btnCommission;
        protected global::System.Web.UI.WebControls.MultiView mvFranchise;
        protected global::System.Web.UI.WebControls.View vwDefault;
        protected global::System.Web.UI.WebControls.View vwInvoice;
        protected global::System.Web.UI.WebControls.TextBox txtFranchise;
        protected global::System.Web.UI.WebControls.TextBox txtDate;
        protected global::System.Web.UI.WebControls.DropDownList ddlProducts;
        protected global::System.Web.UI.WebControls.TextBox txtQty;
        protected global::System.Web.UI.WebControls.TextBox txtUnitPrice;
        protected global::System.Web.UI.WebControls.Button btnAddItem;
        protected global::System.Web.UI.WebControls.GridView gvInvoiceItems;
        protected global::System.Web.UI.WebControls.Label lblSubtotal;
        protected global::System.Web.UI.WebControls.Label lblGST;
        protected global::System.Web.UI.WebControls.Label lblTotal;
        protected global::System.Web.UI.WebControls.Button btnSaveInvoice;
        protected global::System.Web.UI.WebControls.View vwTurnover;
        protected global::System.Web.UI.WebControls.View vwStock;
        protected global::System.Web.UI.WebControls.GridView gvStock;
        protected global::System.Web.UI.WebControls.HiddenField hfSelectedProductId;
        protected global::System.Web.UI.WebControls.HiddenField hfSelectedQuantity;
        protected global::System.Web.UI.WebControls.Button btnConfirmBuy;
        protected global::System.Web.UI.WebControls.Label lblTotalItems;
        protected global::System.Web.UI.WebControls.Label lblInventoryValue;
        protected global::System.Web.UI.WebControls.View vwHistory;
        protected global::System.Web.UI.WebControls.GridView gvBillingHistory;
        protected global::System.Web.UI.WebControls.View vwTransfer;
        protected global::System.Web.UI.WebControls.DropDownList ddlFromFranchise;
        protected global::System.Web.UI.WebControls.DropDownList ddlToFranchise;
        protected global::System.Web.UI.WebControls.DropDownList ddlTransferProduct;
        protected global::System.Web.UI.WebControls.TextBox txtTransferQty;
        protected global::System.Web.UI.WebControls.Button btnAddTransferItem;
        protected global::System.Web.UI.WebControls.GridView gvTransferItems;
        protected global::System.Web.UI.WebControls.Button btnSubmitTransfer;
        protected global::System.Web.UI.WebControls.View vwNewOrder;
        protected global::System.Web.UI.WebControls.TextBox txtFranchiseOrder;
        protected global::System.Web.UI.WebControls.TextBox txtOrderDate;
        protected global::System.Web.UI.WebControls.DropDownList ddlOrderProducts;
        protected global::System.Web.UI.WebControls.TextBox txtOrderQty;
        protected global::System.Web.UI.WebControls.Button btnAddOrderItem;
        protected global::System.Web.UI.WebControls.GridView gvOrderItems;
        protected global::System.Web.UI.WebControls.Button btnSubmitOrder;
    }
}
