<%@ Page Title="Products" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="AddProduct.aspx.cs" Inherits="RenneLin.User.AddProduct" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Products</h2>
    <p>Name <asp:TextBox ID="ProductName" runat="server" />
        <asp:RequiredFieldValidator ID="ProductNameV" runat="server" ControlToValidate="ProductName" ErrorMessage="Enter the product name." Display="Dynamic" /></p>
    <p>Description <asp:TextBox ID="Description" runat="server" TextMode="MultiLine" />
        <asp:RequiredFieldValidator ID="DescriptionV" runat="server" ControlToValidate="Description" ErrorMessage="Enter a description." Display="Dynamic" /></p>
    <p>Quantity <asp:TextBox ID="Quantity" runat="server" />
        <asp:RequiredFieldValidator ID="QuantityV" runat="server" ControlToValidate="Quantity" ErrorMessage="Enter the quantity." Display="Dynamic" /></p>
    <p>Price <asp:TextBox ID="Price" runat="server" />
        <asp:RequiredFieldValidator ID="PriceV" runat="server" ControlToValidate="Price" ErrorMessage="Enter the price." Display="Dynamic" /></p>
    <p>Payment scanner <asp:DropDownList ID="uxPaymentScanner" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="uxPaymentScanner" ErrorMessage="Select a payment scanner." Display="Dynamic" /></p>
    <p>Sr. No. <asp:TextBox ID="SrNo" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="SrNo" ErrorMessage="Enter the serial number." Display="Dynamic" /></p>
    <p>Image <input type="file" accept="image/*" onchange="readImage(this, 'SelectedProductImage')" />
        <asp:Label ID="ProductImageV" runat="server" Visible="false" Text="Select a product image." /></p>
    <asp:HiddenField ID="SelectedProductImage" runat="server" ClientIDMode="Static" />
    <p><asp:CheckBox ID="IsComboProduct" runat="server" Text="Combo product" OnCheckedChanged="IsComboProduct_CheckedChanged" /></p>
    <p>About the product<br /><textarea id="aboutProduct" rows="4" cols="60" onchange="document.getElementById('hdnAboutProduct').value = this.value"></textarea></p>
    <asp:HiddenField ID="hdnAboutProduct" runat="server" ClientIDMode="Static" />
    <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
    <asp:Button ID="btnModify" runat="server" Text="Modify" Visible="false" OnClick="btnModify_Click" />
    <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btnCancel_Click" />

    <asp:GridView ID="ProductList" runat="server" AutoGenerateColumns="false" OnRowCommand="ProductList_RowCommand" EmptyDataText="No products.">
        <Columns>
            <asp:BoundField DataField="ProductName" HeaderText="Product" />
            <asp:BoundField DataField="Price" HeaderText="Price" />
            <asp:BoundField DataField="Quantity" HeaderText="Quantity" />
            <asp:BoundField DataField="Description" HeaderText="Description" />
            <asp:BoundField DataField="Name" HeaderText="Scanner" />
            <asp:BoundField DataField="IsComboProduct" HeaderText="Combo" />
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:Button ID="btnView" runat="server" Text="View image" CommandName="ViewImage" CommandArgument='<%# Eval("ImagePath") %>' CausesValidation="false" />
                    <asp:Button ID="btnEdit" runat="server" Text="Edit" CommandName="EditProduct" CommandArgument='<%# Eval("ProductID") %>' CausesValidation="false" />
                    <asp:Button ID="btnDelete" runat="server" Text="Delete" CommandName="DeleteProduct" CommandArgument='<%# Eval("ProductID") %>' CausesValidation="false" OnClientClick="return confirm('Delete this product?');" />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <script>
        function readImage(input, id) {
            var reader = new FileReader();
            reader.onload = function () { document.getElementById(id).value = reader.result.split(',')[1]; };
            if (input.files.length) reader.readAsDataURL(input.files[0]);
        }
        document.getElementById('aboutProduct').value = document.getElementById('hdnAboutProduct').value;
    </script>
</asp:Content>
