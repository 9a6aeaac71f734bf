<%@ Page Title="Transport status" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="TransportStatus.aspx.cs" Inherits="RenneLin.User.TransportStatus" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Transport status</h2>
    <p>
        Delivery
        <asp:DropDownList ID="Status" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Status_SelectedIndexChanged">
            <asp:ListItem Value="">All</asp:ListItem>
            <asp:ListItem>Pending</asp:ListItem>
            <asp:ListItem>Dispatched</asp:ListItem>
            <asp:ListItem Value="InTransit">In Transit</asp:ListItem>
            <asp:ListItem>Delivered</asp:ListItem>
            <asp:ListItem>Cancelled</asp:ListItem>
            <asp:ListItem>Returned</asp:ListItem>
        </asp:DropDownList>
        From <asp:TextBox ID="FromDate" runat="server" CssClass="date" ClientIDMode="Static" AutoPostBack="true" OnTextChanged="FromDate_TextChanged" />
        To <asp:TextBox ID="ToDate" runat="server" CssClass="date" ClientIDMode="Static" AutoPostBack="true" OnTextChanged="ToDate_TextChanged" />
    </p>
    <table id="orders">
        <thead><tr><th>#</th><th>Date</th><th>Name</th><th>Email</th><th>Phone</th><th>Pincode</th><th>Address</th><th>Amount</th><th>UTR</th><th>Delivery</th><th>View Order</th><th>Status</th></tr></thead>
        <tbody id="RequestList" runat="server"></tbody>
    </table>
    <div id="orderDetailsModal" class="modal">
        <div id="orderDetailsContent"></div>
        <button type="button" onclick="this.parentNode.classList.remove('active')">Close</button>
    </div>
</asp:Content>
