<%@ Page Title="Payment scanners" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="AddPaymentScanner.aspx.cs" Inherits="RenneLin.User.AddPaymentScanner" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Payment scanners</h2>
    <p>Name <asp:TextBox ID="ScannerName" runat="server" />
        <asp:RequiredFieldValidator ID="ScannerNameV" runat="server" ControlToValidate="ScannerName" ErrorMessage="Enter the scanner name." Display="Dynamic" /></p>
    <p>UPI ID <asp:TextBox ID="uxIPIID" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="uxIPIID" ErrorMessage="Enter the UPI ID." Display="Dynamic" /></p>
    <p>Scanner image <input type="file" accept="image/*" onchange="readImage(this)" />
        <asp:Label ID="ProductImageV" runat="server" Visible="false" Text="Select the scanner image." /></p>
    <p><img id="scannerPreview" alt="" style="max-height:120px" /></p>
    <asp:HiddenField ID="SelectedScanner" runat="server" ClientIDMode="Static" />
    <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
    <asp:Button ID="btnModify" runat="server" Text="Modify" Visible="false" OnClick="btnModify_Click" />
    <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btnCancel_Click" />

    <div id="ViewClassesList" runat="server">
        <asp:GridView ID="ScannerList" runat="server" AutoGenerateColumns="false" OnRowCommand="ScannerList_RowCommand" EmptyDataText="No scanners.">
            <Columns>
                <asp:BoundField DataField="Name" HeaderText="Name" />
                <asp:BoundField DataField="UPIID" HeaderText="UPI ID" />
                <asp:TemplateField HeaderText="Scanner">
                    <ItemTemplate><img src='/User/GetImage?source=PaymentScanner&amp;id=<%# Eval("PaymentScannerId") %>' alt="" style="max-height:80px" /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:Button ID="btnEdit" runat="server" Text="Edit" CommandName="EditScanner" CommandArgument='<%# Eval("PaymentScannerId") %>' CausesValidation="false" />
                        <asp:Button ID="btnDelete" runat="server" Text="Delete" CommandName="DeleteScanner" CommandArgument='<%# Eval("PaymentScannerId") %>' CausesValidation="false" OnClientClick="return confirm('Delete this scanner?');" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </div>
    <script>
        function showPreview() {
            var value = document.getElementById('SelectedScanner').value;
            document.getElementById('scannerPreview').src = value ? 'data:image/png;base64,' + value : '';
        }
        function readImage(input) {
            var reader = new FileReader();
            reader.onload = function () { document.getElementById('SelectedScanner').value = reader.result.split(',')[1]; showPreview(); };
            if (input.files.length) reader.readAsDataURL(input.files[0]);
        }
        showPreview();
    </script>
</asp:Content>
