<%@ Page Title="Upgrade Plan" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="upgradePlan.aspx.cs" Inherits="RenneLin.User.upgradePlan" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Course upgrade</h2>
    <div id="StatusWrapper" runat="server" visible="false">
        <span id="Status" runat="server"></span>
        <p id="Remarks" runat="server"></p>
    </div>
    <p>Course <input type="text" id="Plan" runat="server" readonly="readonly" /></p>
    <p>Price <input type="text" id="Amount" runat="server" readonly="readonly" /></p>
    <p>UTR number <input type="text" id="UTRNumber" runat="server" />
        <asp:RequiredFieldValidator ID="UTRNumberV" runat="server" ControlToValidate="UTRNumber" ErrorMessage="Enter the UTR number." Display="Dynamic" /></p>
    <p>Payment screenshot <asp:FileUpload ID="PaymentSS" runat="server" accept="image/*" />
        <asp:RequiredFieldValidator ID="PaymentSSV" runat="server" ControlToValidate="PaymentSS" ErrorMessage="Select the payment screenshot." Display="Dynamic" /></p>
    <asp:Button ID="Activate" runat="server" Text="Send request" OnClick="Activate_Click" />
</asp:Content>
