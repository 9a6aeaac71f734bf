<%@ Page Title="Franchise panel" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="FranchisePanel.aspx.cs" Inherits="RenneLin.User.FranchisePanel" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Franchise panel</h2>
    <p>
        <asp:Button ID="btnInvoice" runat="server" Text="Invoice" OnClick="btnInvoice_Click" />
        <asp:Button ID="btnTurnover" runat="server" Text="Turnover" OnClick="btnTurnover_Click" />
        <asp:Button ID="btnStock" runat="server" Text="Stock" OnClick="btnStock_Click" />
        <asp:Button ID="btnHistory" runat="server" Text="History" OnClick="btnHistory_Click" />
        <asp:Button ID="btnTransfer" runat="server" Text="Stock transfer" OnClick="btnTransfer_Click" />
        <asp:Button ID="btnNewOrder" runat="server" Text="New order" OnClick="btnNewOrder_Click" />
        <asp:Button ID="btnCommission" runat="server" Text="Commission" OnClick="btnCommission_Click" />
    </p>
    <asp:MultiView ID="mvFranchise" runat="server">
        <asp:View ID="vwDefault" runat="server">
            <p>Choose a section above.</p>
        </asp:View>
        <asp:View ID="vwInvoice" runat="server">
            <h3>Invoice</h3>
            <p>Franchise <asp:TextBox ID="txtFranchise" runat="server" /> Date <asp:TextBox ID="txtDate" runat="server" /></p>
            <p>Product <asp:DropDownList ID="ddlProducts" runat="server" /> Quantity <asp:TextBox ID="txtQty" runat="server" />
                Unit price <asp:TextBox ID="txtUnitPrice" runat="server" /> <asp:Button ID="btnAddItem" runat="server" Text="Add item" /></p>
            <asp:GridView ID="gvInvoiceItems" runat="server" />
            <p>Subtotal <asp:Label ID="lblSubtotal" runat="server" /> GST <asp:Label ID="lblGST" runat="server" /> Total <asp:Label ID="lblTotal" runat="server" /></p>
            <asp:Button ID="btnSaveInvoice" runat="server" Text="Save invoice" />
        </asp:View>
        <asp:View ID="vwTurnover" runat="server">
            <h3>Turnover</h3>
        </asp:View>
        <asp:View ID="vwStock" runat="server">
            <h3>Stock</h3>
            <asp:GridView ID="gvStock" runat="server" AutoGenerateColumns="false" OnRowCommand="gvStock_RowCommand" OnRowDataBound="gvStock_RowDataBound" EmptyDataText="No stock.">
                <Columns>
                    <asp:BoundField DataField="ProductName" HeaderText="Product" />
                    <asp:BoundField DataField="Price" HeaderText="Price" />
                    <asp:BoundField DataField="StockAvailable" HeaderText="Stock" />
                    <asp:TemplateField HeaderText="Quantity">
                        <ItemTemplate>
                            <asp:Button ID="btnDecrease" runat="server" Text="-" CommandName="DecreaseQty" CommandArgument='<%# Container.DataItemIndex %>' />
                            <asp:Label ID="lblQty" runat="server" Text='<%# Eval("Quantity") %>' />
                            <asp:Button ID="btnIncrease" runat="server" Text="+" CommandName="IncreaseQty" CommandArgument='<%# Container.DataItemIndex %>' />
                        </ItemTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField>
                        <ItemTemplate>
                            <asp:Button ID="btnBuyNow" runat="server" Text="Buy Now" CommandName="BuyNow" CommandArgument='<%# Container.DataItemIndex %>' />
                        </ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
            <asp:HiddenField ID="hfSelectedProductId" runat="server" />
            <asp:HiddenField ID="hfSelectedQuantity" runat="server" />
            <div id="orderDetailsModal" style="display:none">
                <div id="orderDetailsContent"></div>
                <asp:Button ID="btnConfirmBuy" runat="server" Text="Confirm" OnClick="btnConfirmBuy_Click" />
                <button type="button" onclick="document.getElementById('orderDetailsModal').style.display = 'none'">Close</button>
            </div>
            <p>Items <asp:Label ID="lblTotalItems" runat="server" /> Inventory value <asp:Label ID="lblInventoryValue" runat="server" /></p>
        </asp:View>
        <asp:View ID="vwHistory" runat="server">
            <h3>Billing history</h3>
            <asp:GridView ID="gvBillingHistory" runat="server" />
        </asp:View>
        <asp:View ID="vwTransfer" runat="server">
            <h3>Stock transfer</h3>
            <p>From <asp:DropDownList ID="ddlFromFranchise" runat="server" /> To <asp:DropDownList ID="ddlToFranchise" runat="server" /></p>
            <p>Product <asp:DropDownList ID="ddlTransferProduct" runat="server" /> Quantity <asp:TextBox ID="txtTransferQty" runat="server" />
                <asp:Button ID="btnAddTransferItem" runat="server" Text="Add item" /></p>
            <asp:GridView ID="gvTransferItems" runat="server" />
            <asp:Button ID="btnSubmitTransfer" runat="server" Text="Transfer" OnClick="btnSubmitTransfer_Click" />
        </asp:View>
        <asp:View ID="vwNewOrder" runat="server">
            <h3>New order</h3>
            <p>Franchise <asp:TextBox ID="txtFranchiseOrder" runat="server" /> Date <asp:TextBox ID="txtOrderDate" runat="server" /></p>
            <p>Product <asp:DropDownList ID="ddlOrderProducts" runat="server" /> Quantity <asp:TextBox ID="txtOrderQty" runat="server" />
                <asp:Button ID="btnAddOrderItem" runat="server" Text="Add item" /></p>
            <asp:GridView ID="gvOrderItems" runat="server" />
            <asp:Button ID="btnSubmitOrder" runat="server" Text="Submit order" />
        </asp:View>
    </asp:MultiView>
</asp:Content>
