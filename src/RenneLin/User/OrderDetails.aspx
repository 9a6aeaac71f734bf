<%@ Page Title="My orders" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="OrderDetails.aspx.cs" Inherits="RenneLin.User.OrderDetails" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>My orders</h2>
    <p>
        Status
        <asp:DropDownList ID="Status" runat="server" ClientIDMode="Static" onchange="filterOrders()">
            <asp:ListItem Value="">All</asp:ListItem>
            <asp:ListItem>Pending</asp:ListItem>
            <asp:ListItem>Dispatched</asp:ListItem>
            <asp:ListItem Value="InTransit">In Transit</asp:ListItem>
            <asp:ListItem>Delivered</asp:ListItem>
            <asp:ListItem>Cancelled</asp:ListItem>
            <asp:ListItem>Returned</asp:ListItem>
        </asp:DropDownList>
        From <asp:TextBox ID="FromDate" runat="server" CssClass="date" ClientIDMode="Static" onchange="filterOrders()" />
        To <asp:TextBox ID="ToDate" runat="server" CssClass="date" ClientIDMode="Static" onchange="filterOrders()" />
    </p>
    <table id="orders">
        <thead><tr><th>#</th><th>Date</th><th>Name</th><th>Email</th><th>Phone</th><th>Pincode</th><th>Address</th><th>Amount</th><th>View Order</th><th>Status</th></tr></thead>
        <tbody id="RequestList" runat="server"></tbody>
    </table>
    <div id="orderDetailsModal" class="modal">
        <div id="orderDetailsContent"></div>
        <button type="button" onclick="this.parentNode.classList.remove('active')">Close</button>
    </div>
    <script>
        // The list holds the orders of the dates loaded; the filters narrow it in the page.
        function filterOrders() {
            var status = document.getElementById('Status').value, from = document.getElementById('FromDate').value, to = document.getElementById('ToDate').value;
            document.querySelectorAll('#orders tbody tr').forEach(function (row) {
                if (row.cells.length < 10) return;
                var d = new Date(row.cells[1].textContent), day = isNaN(d) ? '' : d.getFullYear() + '-' + ('0' + (d.getMonth() + 1)).slice(-2) + '-' + ('0' + d.getDate()).slice(-2);
                var show = (!status || row.cells[9].textContent.trim().toLowerCase() === status.toLowerCase()) && (!day || ((!from || day >= from) && (!to || day <= to)));
                row.style.display = show ? '' : 'none';
            });
        }
    </script>
</asp:Content>
