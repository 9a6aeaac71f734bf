<%@ Page Title="Pending Orders" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="PendingOrder.aspx.cs" Inherits="RenneLin.User.PendingOrder" %>

<asp:Content ContentPlaceHolderID="Body" runat="server">
    <asp:ScriptManager ID="PageScripts" runat="server" EnablePartialRendering="false" />
    <h2>Pending orders</h2>
    <p>Status
        <asp:DropDownList ID="Status" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Status_SelectedIndexChanged">
            <asp:ListItem Value="">All</asp:ListItem>
            <asp:ListItem Value="PENDING">Pending</asp:ListItem>
            <asp:ListItem Value="APPROVED">Approved</asp:ListItem>
            <asp:ListItem Value="REJECTED">Rejected</asp:ListItem>
        </asp:DropDownList>
        From <asp:TextBox ID="FromDate" runat="server" CssClass="date" AutoPostBack="true" OnTextChanged="FromDate_TextChanged" />
        To <asp:TextBox ID="ToDate" runat="server" CssClass="date" AutoPostBack="true" OnTextChanged="ToDate_TextChanged" />
        <button type="button" onclick="__doPostBack('DOWNLOAD', ''); setTimeout(function () { theForm.__EVENTTARGET.value = ''; }, 0);">Download</button>
    </p>
    <table id="orders" border="1">
        <thead>
            <tr><th>#</th><th>Date</th><th>Name</th><th>Email</th><th>Phone</th><th>State</th><th>City</th><th>Pincode</th>
                <th>Amount</th><th>Address</th><th>UTR</th><th>Payment</th><th>View Order</th><th>Status</th><th>Actions</th></tr>
        </thead>
        <tbody id="RequestList" runat="server"></tbody>
    </table>
    <div id="orderDetailsModal" class="modal">
        <div id="orderDetailsContent"></div>
        <button type="button" onclick="this.parentNode.classList.remove('active')">Close</button>
    </div>
    <script>
        // Approve or reject an order through the API, then load the list anew.
        function ProcessAccActivationRequest(status, remark, id) {
            if (window.event) window.event.preventDefault();
            fetch('/api/AccountActivation/' + id, {
                method: 'PUT', headers: { 'Content-Type': 'application/json' },
                body: JSON.stringify({ Status: status, Remark: remark })
            }).then(function (r) {
                if (!r.ok) throw new Error('The order could not be updated.');
                alert('Order ' + status.toLowerCase() + '.');
                location.href = location.pathname;
            }).catch(function (e) { showMessage('error', e.message); });
        }
        function AskRejectionRemark(status, id) {
            if (window.event) window.event.preventDefault();
            var remark = prompt('Reason for rejection');
            if (remark) ProcessAccActivationRequest(status, remark, id);
        }
    </script>
</asp:Content>
